/*
 * A crab, normal or big, fades in while sliding 5 units right, then alternates between waiting and
 * short random walks until it decides to leave, slides back to its start, fades out and is
 * destroyed. Update dispatches on m_AnimState. TouchAnimal plays a flip-jump through the TOUCH
 * state. A normal crab reacts to its first touch only, while a big crab counts taps during a
 * 5-second window that starts at the first tap. On END, a touched crab may release flower seeds
 * once the SearchSeed tutorial is done, and WaitDestroy records achievements before destroying the
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrabAnimationManager : MonoBehaviour
{
	private void Start()
	{
		// Home position. The entrance moves 5 units right of it, walks stay within ±3 of that
		// point, and END slides back to it.
		this.m_StartPos = base.transform.localPosition;
		this.m_CrabSprite.color = Color.clear;
		this.m_CrabShadow.color = Color.clear;
		this.m_BigCrabTimer = 0f;
		if (this.m_Counter != null)
		{
			this.m_Counter.gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		// The big-crab window only runs after the first touch and stops once the crab is leaving.
		if (this.m_IsBigAnimal && this.m_IsTouched && this.m_AnimState != CrabAnimationManager.AnimState.END && this.m_AnimState != CrabAnimationManager.AnimState.WAIT_DESTROY)
		{
			this.m_BigCrabTimer += Time.deltaTime;
		}
		switch (this.m_AnimState)
		{
		case CrabAnimationManager.AnimState.START:
			this.StartAnimation();
			break;
		case CrabAnimationManager.AnimState.MOVE:
			this.MoveAnimation();
			break;
		case CrabAnimationManager.AnimState.WAIT:
			this.WaitAnimation();
			break;
		case CrabAnimationManager.AnimState.TOUCH:
			this.TouchAnimation();
			break;
		case CrabAnimationManager.AnimState.END:
			this.EndAnimation();
			break;
		}
	}

	private void StartAnimation()
	{
		// A rate of 0.2 per second makes the entrance take 5 seconds, and the fade-in takes the
		// first 2.5 of them.
		this.m_DeltaTime += Time.deltaTime * 0.2f;
		base.transform.localPosition = Vector3.Lerp(this.m_StartPos, new Vector3(this.m_StartPos.x + 5f, this.m_StartPos.y, this.m_StartPos.z), this.m_DeltaTime);
		if (this.m_DeltaTime <= 0.5f)
		{
			this.m_CrabSprite.color = Color.Lerp(Color.clear, Color.white, this.m_DeltaTime * 2f);
			this.m_CrabShadow.color = Color.Lerp(Color.clear, Color.white, this.m_DeltaTime * 2f);
		}
		if (this.m_DeltaTime >= 1f)
		{
			this.m_DeltaTime = 0f;
			this.m_LastPos = base.transform.localPosition;
			this.m_AnimState = CrabAnimationManager.AnimState.WAIT;
		}
	}

	private void WaitAnimation()
	{
		this.m_DeltaTime += Time.deltaTime;
		// Once per second the crab has a 10% chance to leave. Otherwise a second independent roll
		// gives a 20% chance to walk, so about 18% overall.
		if (this.m_DeltaTime >= 1f)
		{
			this.m_DeltaTime = 0f;
			this.m_LastPos = base.transform.localPosition;
			if (UnityEngine.Random.value < 0.1f)
			{
				this.m_AnimState = CrabAnimationManager.AnimState.END;
				return;
			}
			if (UnityEngine.Random.value < 0.2f)
			{
				this.m_TargetPos = new Vector3(this.m_StartPos.x + 5f + UnityEngine.Random.Range(-3f, 3f), this.m_LastPos.y, this.m_LastPos.z);
				this.m_AnimState = CrabAnimationManager.AnimState.MOVE;
			}
		}
	}

	private void MoveAnimation()
	{
		// A rate of 0.3 makes each walk take about 3.3 seconds.
		this.m_DeltaTime += Time.deltaTime * 0.3f;
		base.transform.localPosition = Vector3.Lerp(this.m_LastPos, this.m_TargetPos, this.m_DeltaTime);
		if (this.m_DeltaTime >= 1f)
		{
			this.m_DeltaTime = 0f;
			this.m_AnimState = CrabAnimationManager.AnimState.WAIT;
		}
	}

	private void TouchAnimation()
	{
		this.m_DeltaTime += Time.deltaTime;
		// The jump rises from 0.25 to 3 in the first 0.1 seconds and falls to a resting height by
		// 0.3, while spinning to 180 degrees by 0.2. At 3 seconds the crab is set upright. A big
		// crab goes back to WAIT while its window is still open.
		if (this.m_DeltaTime >= 3f)
		{
			this.m_DeltaTime = 0f;
			this.m_CrabSprite.transform.localPosition = new Vector3(0f, (!this.m_IsBigAnimal) ? 0.27f : 1.1f, 0f);
			this.m_CrabSprite.transform.localEulerAngles = Vector3.zero;
			this.m_AnimState = ((!this.m_IsBigAnimal || this.m_BigCrabTimer > this.m_BigCrabLimit) ? CrabAnimationManager.AnimState.END : CrabAnimationManager.AnimState.WAIT);
		}
		else
		{
			if (this.m_DeltaTime <= 0.1f)
			{
				this.m_CrabSprite.transform.localPosition = Vector3.Lerp(new Vector3(0f, 0.25f, 0f), new Vector3(0f, 3f, 0f), this.m_DeltaTime * 5f);
			}
			else
			{
				this.m_CrabSprite.transform.localPosition = Vector3.Lerp(new Vector3(0f, 3f, 0f), new Vector3(0f, (!this.m_IsBigAnimal) ? 0.2f : 0.85f, 0f), (this.m_DeltaTime - 0.1f) * 5f);
			}
			this.m_CrabSprite.transform.localEulerAngles = Vector3.Lerp(Vector3.zero, new Vector3(0f, 0f, 180f), this.m_DeltaTime * 5f);
		}
	}

	private void EndAnimation()
	{
		// Every entry into END resets m_DeltaTime to 0, so the seed rolls run only on the first
		// END frame.
		if (this.m_DeltaTime == 0f)
		{
			if (this.m_IsBigAnimal)
			{
				if (this.m_IsTouched && TutorialController.IsTutorialEnd("SearchSeed"))
				{
					// Integer division by the ratio means leftover taps count for nothing, and the
					// result is clamped to the maximum number of draws.
					int num = Mathf.Clamp(this.m_TouchCount / FlowerBedSettings.BIG_CRAB_SEED_RATIO, 0, FlowerBedSettings.BIG_CRAB_MAX_COUNT);
					List<Pair<ItemList, int>> list = new List<Pair<ItemList, int>>();
					for (int i = 0; i < num; i++)
					{
						list.Add(FlowerBedSettingsUtil.I.LotBigCrab());
					}
					base.StartCoroutine(this._AnySeeds(list));
				}
			}
			else if (this.m_IsTouched && TutorialController.IsTutorialEnd("SearchSeed") && UnityEngine.Random.value < FlowerBedSettings.NORMAL_CRAB_SEED_RATE)
			{
				Pair<ItemList, int> seed = FlowerBedSettingsUtil.I.LotNormalCrab();
				base.StartCoroutine(this._AutoGetSeedAnimation(seed));
			}
		}
		this.m_DeltaTime += Time.deltaTime;
		// The crab slides from its last position to its start over one second and fades out
		// between 0.5 and 1.
		base.transform.localPosition = Vector3.Lerp(this.m_LastPos, this.m_StartPos, this.m_DeltaTime);
		if (this.m_DeltaTime >= 0.5f)
		{
			this.m_CrabSprite.color = Color.Lerp(Color.white, Color.clear, (this.m_DeltaTime - 0.5f) * 2f);
			this.m_CrabShadow.color = Color.Lerp(Color.white, Color.clear, (this.m_DeltaTime - 0.5f) * 2f);
		}
		if (this.m_DeltaTime >= 1f)
		{
			// A big crab lowers the crab count here, while a normal crab lowers it on its first
			// touch.
			if (this.m_IsBigAnimal)
			{
				AnimalController.sInstance.DecrementCrabCount();
			}
			base.StartCoroutine(this.WaitDestroy());
			// WAIT_DESTROY has no case in Update, so the state machine idles until WaitDestroy
			// destroys the object.
			this.m_AnimState = CrabAnimationManager.AnimState.WAIT_DESTROY;
		}
	}

	public void TouchAnimal()
	{
		if (this.m_IsBigAnimal)
		{
			// Taps are ignored after the window closes or once the crab is leaving.
			if (this.m_BigCrabTimer > this.m_BigCrabLimit || this.m_AnimState == CrabAnimationManager.AnimState.END)
			{
				return;
			}
			this.m_TouchCount++;
			if (this.m_TouchCount > 0)
			{
				// Counter tiers: fewer than 10 taps gives white at size 0.2, 10 to 19 gives yellow
				// at 0.3, and 20 or more gives the custom colour at 0.4.
				this.m_Counter.GetComponent<TextMesh>().characterSize = ((this.m_TouchCount < 20) ? ((this.m_TouchCount < 10) ? 0.2f : 0.3f) : 0.4f);
				this.m_Counter.Color = ((this.m_TouchCount < 20) ? ((this.m_TouchCount < 10) ? Color.white : Color.yellow) : new Color(0.976f, 0.275f, 0.435f));
				this.m_Counter.SetText(this.m_TouchCount.ToString());
				this.m_Counter.animation.Play("Counter");
				this.m_Counter.gameObject.SetActive(true);
			}
		}
		else
		{
			// A normal crab reacts to its first touch only.
			if (this.m_IsTouched)
			{
				return;
			}
			AnimalController.sInstance.DecrementCrabCount();
		}
		// The crab is made fully opaque in case it is touched mid-fade. Each accepted touch
		// restarts the jump from the current position.
		if (!this.m_IsTouched)
		{
			this.m_CrabSprite.color = Color.white;
			this.m_CrabShadow.color = Color.white;
		}
		this.m_IsTouched = true;
		GameController.CreateExpStar(base.gameObject, ItemList.WHEAT);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter2, -1);
		this.m_DeltaTime = 0f;
		this.m_LastPos = base.transform.localPosition;
		this.m_AnimState = CrabAnimationManager.AnimState.TOUCH;
	}

	/// <summary>
	/// Each pass counts the ExpStar(Clone) children and yields one frame per child found. The loop
	/// repeats until a pass finds none. After 5 seconds of accumulated time the scan is skipped, so
	/// the count is 0 and the object is destroyed.
	/// </summary>
	private IEnumerator WaitDestroy()
	{
		float deltatime = 0f;
		if (this.m_IsTouched)
		{
			if (this.m_IsBigAnimal)
			{
				AchievementController.sInstance.Overwrite("MAX_TAP_BIG_CRAB", this.m_TouchCount);
			}
			else
			{
				AchievementController.sInstance.CountUp("DESTROY_CRAB", 1);
			}
		}
		int count;
		do
		{
			count = 0;
			deltatime += Time.deltaTime;
			if (deltatime < 5f)
			{
				foreach (Transform child in base.transform)
				{
					if (child.name == "ExpStar(Clone)")
					{
						count++;
						yield return null;
					}
				}
			}
		}
		while (count != 0);
		UnityEngine.Object.Destroy(base.gameObject);
		yield break;
	}

	/// <summary>
	/// Starts one seed coroutine per drawn pair, spacing them 0.3 seconds apart.
	/// </summary>
	private IEnumerator _AnySeeds(System.Collections.Generic.List<Pair<ItemList, int>> seeds)
	{
		foreach (Pair<ItemList, int> seed in seeds)
		{
			base.StartCoroutine(this._AutoGetSeedAnimation(seed));
			yield return new WaitForSeconds(0.3f);
		}
		yield break;
	}

	/// <summary>
	/// Spawns seed.Value seed objects at the crab's world position, each holding one item, parented
	/// under the flower seed box and 0.2 seconds apart.
	/// </summary>
	private IEnumerator _AutoGetSeedAnimation(Pair<ItemList, int> seed)
	{
		int index = 0;
		while (index < seed.Value)
		{
			FlowerSeed instObj = (FlowerSeed)UnityEngine.Object.Instantiate(this.m_FlowerSeedPrefab);
			instObj.transform.parent = GameController.sInstance.m_FlowerSeedBox.transform;
			instObj.transform.position = base.transform.position;
			instObj.transform.localScale = Vector3.one;
			instObj.gameObject.SetActive(true);
			instObj.SetItem(seed.Key, 1);
			instObj.StartToShutterAnimation(seed);
			yield return new WaitForSeconds(0.2f);
			index++;
		}
		yield break;
	}

	public exSprite m_CrabSprite;

	public exSprite m_CrabShadow;

	public bool m_IsBigAnimal;

	public FlowerSeed m_FlowerSeedPrefab;

	private Vector3 m_StartPos;

	private Vector3 m_LastPos;

	private Vector3 m_TargetPos;

	private float m_DeltaTime;

	private CrabAnimationManager.AnimState m_AnimState;

	private float m_RandomWait;

	private bool m_IsTouched;

	private float m_BigCrabTimer;

	/// <summary>
	/// Length in seconds of the big-crab tap window.
	/// </summary>
	private float m_BigCrabLimit = 5f;

	public TextMeshHelper m_Counter;

	private int m_TouchCount;

	public enum AnimState
	{
		NONE = -1,
		START,
		MOVE,
		WAIT,
		TOUCH,
		END,
		WAIT_DESTROY
	}
}
