/*
 * Plays the shishiodoshi sound and spawns a ripple effect, each only while the renderer is visible
 * to some camera.
 */
using UnityEngine;

public class Shishiodoshi : MonoBehaviour
{
	[SerializeField]
	private GameObject rippleEffect = null;
	[SerializeField]
	private Vector3 ripplePosition;
	private ObjectManager objManager = null;

	// Use this for initialization
	void Awake()
	{
		// The ObjectManager on the parent supplies the turn flag used when spawning ripples.
		objManager = transform.parent.GetComponent<ObjectManager>();
	}

	void PlayDecopartsSE()
	{
		bool isVisible = renderer.isVisible;
		if(isVisible)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Shishiodoshi, -1);
		}
	}

	private void PlayParticle()
	{
		bool isVisible = renderer.isVisible;
		if(isVisible)
		{
			GameObject effectObj = (GameObject)GameObject.Instantiate(rippleEffect);
			// objManager.TurnFlag==true の時に、true状態でエフェクトを表示するので、左向きとする。
			if(objManager.TurnFlag)
			{
				effectObj.particleEmitter.localVelocity = new Vector3(1.0f, 1.0f, 0.0f);
			}
			// After parenting, the offset is added to this object's own local position.
			effectObj.SetParent(transform);
			effectObj.transform.localPosition = transform.localPosition + ripplePosition;
		}
	}
}
