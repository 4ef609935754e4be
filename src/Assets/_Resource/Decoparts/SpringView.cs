/*
 * Also runs in the editor; caches the part's `DecopartsManager` and the body's starting local z,
 * and tilts the body about its local z axis.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpringView : MonoBehaviour
{
	[SerializeField] public GameObject	body = default(GameObject);

	private DecopartsManager 			decoparts = default(DecopartsManager);
	private float						bodyZ;


	// Use this for initialization
	void Start ()
	{
		decoparts = GetComponent<DecopartsManager>();
		bodyZ = body.transform.localPosition.z;
	}
	

	public void SetSpringBodyRotate (float angle)
	{
		body.transform.localEulerAngles = new Vector3(0f, 0f, angle);
	}
}
