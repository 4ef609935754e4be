/*
 * Runs the bobber stage of fishing. A start circle finds the nearest fish among fishBox's
 * children, and Setup freezes that fish and starts a five-second lose timer. HitStart stores it in
 * the static FishingController.m_TargetFish, and FightAction marks the fight won and plays the
 * catch. The fightWin flag is shared by FightAction and the lose timer, so only one of them ends a
 * given attempt. A separate set of concentric circles fades out and in through Hit and
 * ResumeCircle, and InFish scores a position against whichever circles are visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FishingCircle2 : MonoBehaviour {

	private const int MAX_MISS_COUNT = 3;

	[SerializeField]
	GameObject circleImageBase;

	[SerializeField]
	Transform circleBox;

	[SerializeField]
	Transform fishBox;

	[SerializeField]
	GameObject startCircle;

	[SerializeField]
	GameObject resultText;

	public Pier pier;

	/// <summary>
	/// Concentric circles in order of radius index; InFish pairs circles[i] with radius[i], so
	/// radius must have at least as many entries.
	/// </summary>
	GameObject[] circles;

	/// <summary>
	/// Doubles the y offset before measuring, making every range an ellipse half as tall as it is
	/// wide.
	/// </summary>
	[SerializeField]
	float radiusAspect = 2f;
	
	[SerializeField]
	FishDifficult[] difficults;
	float[] radius = new float[]{0.6f,1.1f,1.6f};
	float startCircleRadius = 1f;

	int m_MissCounter;

	public GameObject hitPointer;
	public GameObject fishingCollider;
	public GameObject Ripple;
	public GameObject LittleRipple;

	Character charater;
	bool fightWin;

	[System.Serializable]
	class FishDifficult
	{
		public float[] Radius = new float[]{0.6f,1.1f,1.6f};
	}

	public void SetStartCircle(Character character)
	{
		// Also stops a running lose timer or circle drift from an earlier attempt.
		StopAllCoroutines();
		charater = character;
		startCircle.SetActive(true);
		startCircle.transform.Find("uki").gameObject.SetActive(true);
		startCircle.GetComponent<StartCircle>().ResetEnterList();

		if(circles != null)
		{
			foreach(GameObject circle in circles)
			{
				Destroy(circle);
			}
		}
	}

	/// <summary>
	/// 釣りを開始する
	/// </summary>
	public Fish Setup()
	{
		Fish fish = _GetNearestFish();
		// Returns null when no fish is inside the start circle; nothing is changed in that case.
		if(fish == null)
		{
			return null;
		}

		// Disables the fish's wandering mover so it stays in place while on the line.
		fish.GetComponent<FishMover2>().enabled = false;

		startCircle.SetActive(false);

		fightWin = false;
		StartCoroutine(FishingLoseTimer(fish));

		return fish;
	}

	private IEnumerator FishingLoseTimer(Fish fish)
	{
		yield return new WaitForSeconds(5f);

		// Fires only if no win happened in five seconds and the global target is still this fish.
		if(!fightWin)
		{
			if(FishingController.m_TargetFish != null && FishingController.m_TargetFish == fish)
			{
				FishingController.m_TargetFish.GetComponent<FishFightMover>().FishingLose();
				EndFishing();
			}
		}
	}

	public void StartBlinking(float turnTime)
	{
		foreach(CircleFadeout circle in circleBox.GetComponentsInChildren<CircleFadeout>())
		{
			circle.SetBlinking(true, turnTime);
		}
	}

	public void StopBlinking()
	{
		foreach(CircleFadeout circle in circleBox.GetComponentsInChildren<CircleFadeout>())
		{
			circle.SetBlinking(false, 0.5f);
		}
	}

	/// <summary>
	/// 釣り糸を引っ張る
	/// </summary>
	/// <returns>true: No more circle. false: Next circle.</returns>
	public bool Hit()
	{
		// Fades the highest-index active circle; returns true when that circle is index 0, or when
		// none is active.
		for(int i = circles.Length - 1; i >= 0; --i)
		{
			GameObject circle = circles[i];
			if(!circle.activeSelf)
			{
				continue;
			}

			CircleFadeout fadeout = circle.GetComponent<CircleFadeout>();
			if(fadeout)
			{
				fadeout.Fadeout();
			}

			return i == 0;
		}

		return true;
	}

	/// <summary>
	/// 次の円を出す
	/// </summary>
	/// <returns><c>true</c>, if circle was reset, <c>false</c> otherwise.</returns>
	public bool ResumeCircle()
	{
		// Fades in the lowest-index inactive circle; returns false when every circle is already
		// active.
		for(int i = 0; i < circles.Length; ++i)
		{
			GameObject circle = circles[i];
			if(circle.activeSelf)
			{
				continue;
			}

			CircleFadeout fadeout = circle.GetComponent<CircleFadeout>();
			if(fadeout)
			{
				fadeout.Fadein();
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// 見えている円いの内いくつレンジ内にいるかチェックする
	/// </summary>
	/// <returns>円いの内いくつレンジ内にいるか</returns>
	/// <param name="fishPosition">魚の位置</param>
	public int InFish(Vector3 fishPosition)
	{
		float sqrDistance = _GetSqrDistanceToFish(fishPosition);

		// While the start circle is up, only its radius counts, and the result is 1 or 0.
		if(startCircle.activeSelf)
		{
			if(startCircleRadius * startCircleRadius >= sqrDistance)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		if(circles == null || circles.Length <= 0)
		{
			return 0;
		}

		for(int i = 0; i < circles.Length; ++i)
		{
			if(circles[i] == null || !circles[i].activeSelf)
			{
				continue;
			}

			// Squared values are compared to avoid a square root; e.g. with radii 0.6, 1.1, 1.6
			// and three circles, a distance of 1.0 fails 0.36 and passes 1.21 at i = 1, so the
			// result is 3 - 1 = 2.
			if(radius[i] * radius[i] >= sqrDistance)
			{
				return circles.Length - i;
			}
		}

		return 0;
	}

	/// <summary>
	/// 釣りレベルに応じた円いの大きさを設定する
	/// </summary>
	/// <param name="difficult">釣りレベルインデックス</param>
	private void _SetFishDifficult( int difficult )
	{
		FishDifficult difficulty = difficults[ difficult];
		radius = difficulty.Radius;
	}

	private Fish _GetNearestFish()
	{
		Fish nearestFish = null;
		float nearestDistance = 10000f;

		foreach(Transform t in fishBox)
		{
			// A result of 1 limits the search to fish inside the start circle while it is active.
			if(InFish(t.position) == 1)
			{
				float distance = GetDistanceToFish(t.position);
				// The null check takes the first candidate regardless of the 10000 starting
				// distance.
				if(nearestFish == null || nearestDistance > distance)
				{
					nearestFish = t.GetComponent<Fish>();
					nearestDistance = distance;
				}
			}
		}

		return nearestFish;
	}
	
	/// <summary>
	/// 魚と一番深いエリアの円いとの距離を計測する
	/// </summary>
	/// <returns>距離.</returns>
	/// <param name="fishPosition">魚のポジション</param>
	public float GetDistanceToFish(Vector3 fishPosition)
	{
		return Mathf.Sqrt(_GetSqrDistanceToFish(fishPosition));
	}

	private float _GetSqrDistanceToFish(Vector3 fishPosition)
	{
		Vector2 range = (Vector2)(fishPosition - transform.position);
		// e.g. an offset of (0.5, 0.4) becomes (0.5, 0.8), with a squared distance of 0.89.
		range.y *= radiusAspect;

		return range.sqrMagnitude;
	}

	/// <summary>
	/// 魚が掛かる
	/// </summary>
	/// <param name="fish">魚</param>
	public void HitStart(Fish fish)
	{
		// A null fish is ignored; otherwise the win flag and miss counter restart and the float is
		// hidden.
		if(fish != null)
		{
			FishingController.m_TargetFish = fish;

			/// 獲得予定の魚を表示する
			pier.SetTargetFish(FishingController.m_TargetFish.gameObject);

			m_MissCounter = 0;
			fightWin = false;

			transform.Find("StartCircle/uki").gameObject.SetActive(false);

			GameObject r = (GameObject)Instantiate(LittleRipple);
			r.transform.parent = transform;
			// The ripple is parented to the circle at its center, one unit closer on z.
			r.transform.localPosition = new Vector3(0f, 0f, -1f);
		}
	}

	/// <summary>
	/// フェイント
	/// </summary>
	public void HitFeint()
	{
		// A feint keeps the float visible and plays its feint animation without setting a target.
		transform.Find("StartCircle/uki").gameObject.SetActive(true);
		transform.Find("StartCircle/uki").animation.Play("UkiFeintAnimation");

		GameObject r = (GameObject)Instantiate(LittleRipple);
		r.transform.parent = transform;
		r.transform.localPosition = new Vector3(0f, 0f, -1f);
	}

	private void TapCircle()
	{
		if(FishingController.m_TargetFish != null)
		{
			FightAction();
		}
		else {
			// Tapping without a hooked fish makes the character's fishing state let the fish
			// escape.
			charater.GetStateClass<CharacterState_Fishing>().EscapeFish();
			EndFishing();
		}
	}

	private void FightAction()
	{
		// Setting fightWin makes this run once per hook and stops FishingLoseTimer from ending the
		// attempt as a loss.
		if(fightWin)
		{
			return;
		}

		Fish fish = FishingController.m_TargetFish;
		if(fish == null)
		{
			return;
		}

		fightWin = true;

		HitAnimation();
		EndFishing();
	}

	void HitAnimation()
	{
		float time = 1f;
		// Stops the fish and shakes it 90 degrees around z for one second, while the pier shows
		// the hit.
		FishingController.m_TargetFish.GetComponent<FishMover>().Stop();
		iTween.ShakeRotation(FishingController.m_TargetFish.gameObject, iTween.Hash("x", 0f, "y", 0f, "z", 90f, "time", time));

		pier.HitTargetFish(FishingController.m_TargetFish.gameObject);
		StartCoroutine(_FishingWin());
		// 成功処理
		FishingController.m_TargetFish.GetComponent<FishFightMover>().NotifyCatchFish();
	}
	
	private IEnumerator _FishingWin()
	{
		yield return new WaitForSeconds(1f);
		Debug.Log(FishingController.m_TargetFish);
		// Reads the global target again one second later, so FishingWin goes to whatever fish is
		// the target at that moment.
		FishingController.m_TargetFish.GetComponent<FishFightMover>().FishingWin();
	}
	
	void EndFishing()
	{
		fishingCollider.SetActive(false);
		startCircle.SetActive(false);
	}

	public Vector3 m_EndPos = new Vector3(0f, 0f, 0f);
	public void SetFishingPosition(Vector3 firstPos)
	{
		transform.position = firstPos;

		// The drift target is six units along x from the parent's position.
		m_EndPos = transform.parent.position + new Vector3(6, 0, 0);

		StartCoroutine(MoveCircle(firstPos));
	}

	IEnumerator MoveCircle(Vector3 firstPos)
	{
		yield return new WaitForSeconds(2f);
		float timer = 0;
		// Drift stops once a fish is hooked or the circle comes within 0.1 of the end.
		while(Vector3.Distance(transform.position , m_EndPos) > 0.1f && FishingController.m_TargetFish == null){

			// Lerping from the fixed firstPos with t rising by 0.01 per step gives a straight path
			// that takes at most 100 steps, each after a random wait of 0 to 1 seconds.
			timer += 0.01f;

			transform.position =  Vector3.Lerp(firstPos , m_EndPos, timer);

			yield return new WaitForSeconds( 1f * Random.value);
		}
	}
}
