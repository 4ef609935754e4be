/*
 * Moves a star from the game view into the UI cat icon. SetUp reparents the star, maps its
 * position through both cameras, destroys its old parent and starts _Routine. _Routine slerps
 * toward (0,0,-1), then hides the sprite and spark, plays a sound, shakes the icon and destroys
 * the star after two seconds. Disabling the star also destroys it.
 */
using UnityEngine;
using System.Collections;

public class FishingStarAnimation : MonoBehaviour 
{
	[SerializeField]
	private float speed = 0.01f;

	private GameObject parentGameStar;
	private Vector3 startPos;
	private Vector3 goalPos = new Vector3(0, 0, -1);
	private float positionRate = 0;

	public void SetUp()
	{
		parentGameStar = transform.parent.gameObject;
		gameObject.SetParent(GameObject.Find("UI").transform.FindChild("UIFishingFight/FishGauge/CatIcon"));

		Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(transform.position);
		transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);

		startPos = transform.localPosition;
		gameObject.SetActive(true);

		Destroy(parentGameStar);

		StartCoroutine(_Routine());
	}

	private void OnDisable()
	{
		Destroy(gameObject);
	}
	
	private IEnumerator _Routine()
	{
		// The rate rises by speed each frame, so 0.01 reaches 1 after about 100 frames; the loop
		// ends within 0.1 of the goal.
		while( Vector3.Distance( transform.localPosition, goalPos ) > 0.1f )
		{
			transform.localPosition = Vector3.Slerp(startPos, goalPos, positionRate);

			positionRate += speed;

			yield return null;
		}

		_Hide();
		_PlaySound();

		iTween.ShakePosition(transform.parent.gameObject, iTween.Hash("amount", new Vector3(20.0f, 20f, 0f), "time", 0.3f));

		yield return new WaitForSeconds(2.0f);

		Destroy(gameObject);

	}

	private void _Hide()
	{
		GetComponent<exSprite>().enabled = false;
		transform.FindChild("spark").GetComponent<ParticleEmitter>().emit = false;
	}
	
	private void _PlaySound()
	{
		SoundManager.GetInstance().Play(SoundManager.SE.ExperienceEnter);
	}
}
