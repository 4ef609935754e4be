/*
 * Trigger that passes hits from a fish head collider on to that fish's CollideBlock; other
 * colliders are ignored.
 */
using UnityEngine;

public class FishBlock : MonoBehaviour
{
	void OnTriggerEnter(Collider collider)
	{
		var head = collider.gameObject.GetComponent<FishHead>();
		if (head == null) return;
		head.fish.CollideBlock();
	}
}
