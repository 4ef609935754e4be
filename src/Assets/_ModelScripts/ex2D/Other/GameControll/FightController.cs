/*
 * After Setup the gauge starts at startGauge. It drains every frame and changes with each tap that
 * fishingCollider routes to TapFight. A tap outside the circle takes off the bad-tap penalty at
 * once. A hit adds its star-graded amount only when the circle's hit action calls back, and it
 * clears circle, so further taps are ignored until _CreateCircle sets a new one. The fight is won
 * at 1 and lost at 0. _EndFight destroys the child circles, unhooks the tap callback and closes
 * the gauge UI.
 */
using UnityEngine;

// 魚とのファイト: 円の中にいる魚をタップしてゲージを満たせば釣れ、ゲージが空になれば逃げられる
public class FightController : MonoBehaviour
{
	[SerializeField] private float startGauge = 0.5f;

	private Fish fish;
	private FishingRod rod;
	private ButtonManager fishingCollider;
	private FishingCircleController circleTemplate;
	private FishingCircleController circle;
	private Vector3 circlePosition;
	private exSpriteBorder gaugeSprite;
	private float gauge;
	private bool fighting;
	private bool win;

	public void Setup(Fish fish, Character cat, CharacterState_Fishing2 fishingCat, ButtonManager fishingCollider, FishingCircleController fishingCircle, FishingRod rod)
	{
		this.fish = fish;
		this.rod = rod;
		this.fishingCollider = fishingCollider;
		circleTemplate = fishingCircle;
		circlePosition = fish.transform.position;
		fish.Cat = cat;
		fish.m_MissCount = 0;
		gauge = startGauge;
		win = false;
		fighting = true;

		UIController.OpenFishingFightGauge();
		gaugeSprite = FishingFightUI.sInstance.transform.Find("FishGauge/MeterInner").GetComponent<exSpriteBorder>();
		fishingCollider.CallBackClass = gameObject;
		fishingCollider.MethodToInvoke = "TapFight";
		fishingCat.StartFight();
		_CreateCircle(1);
		_UpdateGauge();
	}

	public bool IsFighting()
	{
		return fighting;
	}

	public bool IsWin()
	{
		return win;
	}

	// 円を出し直し、魚をその円の周りで暴れさせる
	public void _CreateCircle(int starCount)
	{
		if (!fighting)
		{
			return;
		}
		circleTemplate.Init(this, transform, circlePosition, starCount);
		circle = transform.GetChild(transform.childCount - 1).GetComponent<FishingCircleController>();
		fish.Behave(circle, rod);
	}

	void Update()
	{
		if (!fighting)
		{
			return;
		}
		// For example, a fish drain of 0.05 plus a rod drain of 0.02 gives 0.07 per second. With a
		// limit of 0.1, the gauge drains 0.1 per second and empties from 0.5 in 5 seconds without
		// taps.
		float gaugeDec = Mathf.Max(fish.m_FishInfo.GaugeDec + rod.param.GaugeDec, FishingController.sInstance.LimitGaugeDec);
		_AddGauge(-gaugeDec * Time.deltaTime);
	}

	// タップ: 円の中心に近いほどゲージが増え、外せば減る
	void TapFight()
	{
		if (!fighting || circle == null)
		{
			return;
		}
		var fishInfo = fish.m_FishInfo;
		// A star count of 0 is a miss and also counts toward m_MissCount; 3 or more falls to the
		// default branch and uses TapA.
		switch (circle.GetStarCount(fish.transform))
		{
			case 0:
				fish.m_MissCount++;
						_AddGauge(-(fishInfo.TapBad + rod.param.TapBad));
				return;
			case 1:
				_HitCircle(fishInfo.TapC + rod.param.TapC);
				break;
			case 2:
				_HitCircle(fishInfo.TapB + rod.param.TapB);
				break;
			default:
				_HitCircle(fishInfo.TapA + rod.param.TapA);
				break;
		}
	}

	private void _HitCircle(float add)
	{
		circle.HitCircleAction(() => _AddGauge(add));
		circle = null;
	}

	private void _AddGauge(float add)
	{
		if (!fighting)
		{
			return;
		}
		// Clamp01 pins any overshoot to exactly 0 or 1, so the end check below still fires.
		gauge = Mathf.Clamp01(gauge + add);
		_UpdateGauge();
		if (gauge >= 1f || gauge <= 0f)
		{
			_EndFight(gauge >= 1f);
		}
	}

	private void _UpdateGauge()
	{
		// The gauge fraction sets the width of the inner meter, e.g. 0.25 shows a quarter bar.
		gaugeSprite.scale = new Vector2(gauge, 1f);
	}

	private void _EndFight(bool win)
	{
		this.win = win;
		fighting = false;
		fish.StopMove();
		foreach (Transform child in transform)
		{
			Destroy(child.gameObject);
		}
		circle = null;
		fishingCollider.CallBackClass = null;
		fishingCollider.MethodToInvoke = string.Empty;
		UIController.CloseFishingFightGauge();
	}
}
