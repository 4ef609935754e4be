/*
 * Spawns a ripple instance as a child of the pond at one of the configured local positions and
 * plays the ripple sound; nothing happens without a ripple prefab.
 */
using UnityEngine;

public class DecoPond : MonoBehaviour {

	[SerializeField]
	private GameObject Ripple;

	[SerializeField]
	private Vector3[] RipplePosition;

	public void PlayRipple()
	{
		if(Ripple == null)
			return;

		GameObject r = (GameObject)Instantiate(Ripple);
		r.transform.parent = transform;
		int index = Random.Range(0, RipplePosition.Length - 1);
		r.transform.localPosition = RipplePosition[index];

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
	}
}
