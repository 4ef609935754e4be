/*
 * Turns an object into a fish's head hit area by adding a small sphere collider and a kinematic,
 * gravity-free rigidbody that moves only with its transform.
 */
using UnityEngine;

public class FishHead : MonoBehaviour
{
	public Fish fish;

	public static FishHead Create(Fish fish, GameObject attachObject)
	{
		FishHead fishHead = attachObject.AddComponent<FishHead>();
		fishHead.fish = fish;
		SphereCollider sphereCollider = attachObject.AddComponent<SphereCollider>();
		sphereCollider.radius = 0.1f;
		// The sphere sits 0.15 units below the object's origin with radius 0.1.
		sphereCollider.center = new Vector3(0f, -0.15f, 0f);
		Rigidbody rigidbody = attachObject.AddComponent<Rigidbody>();
		rigidbody.useGravity = false;
		rigidbody.isKinematic = true;
		return fishHead;
	}
}
