/*
 * Runs a timed, paid area extension. StartExtend charges the price, records the start time and
 * spawns worker cats, Update finishes the job once elapsed time passes the build time, and
 * SetSaveData restores the same state from saved values. m_ExtendStartTime is the shared key: zero
 * means idle or done, and any other value means an extension is running. Finishing plays particles
 * over six fixed map cells, clears the timer, sets HasExtended and unlocks exploring for an object
 * named BrokenCave or fishing for any other object. SkipTime runs the same finish at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExtendBuildingObject : MonoBehaviour
{
	private void Start()
	{
		// A nonzero start time means an extension is under way.
		if (this.m_ExtendStartTime != 0L)
		{
			this.m_IsExtending = true;
		}
	}

	private void Update()
	{
		// Neither progress nor completion is checked while FriendIslandController.In() is true.
		if (FriendIslandController.In())
		{
			return;
		}
		// The comparison is strict, so with a build time of 600 an elapsed value of exactly 600
		// still counts as running.
		if (this.m_IsExtending && GameController.GetDiffTime(this.m_ExtendStartTime) > (long)this.GetExtendTime())
		{
		    string bodyName = base.transform.name;
			// The object's name picks the finish: BrokenCave unlocks exploring, and any other name
			// unlocks fishing.
			if (bodyName == "BrokenCave") 
			{
				this.FinishExtendExplorerCave();
			} 
			else 
			{
				this.FinishExtend();
	        }
		}
	}

	private void OnEnable()
	{
		// Re-enabling the object during an extension restarts the worker cats, spawning them all
		// without delay.
		if (this.m_IsExtending && base.transform.gameObject.activeSelf)
		{
			this.CreateCatRoutine(true);
		}
	}

	public bool StartExtend()
	{
		// The price is taken from both the real and dummy balances with no balance check here, so
		// callers such as the dialog compare money first.
		PlayerController.AddMoney(-this.m_Price, false);
		PlayerController.AddDummyMoney(-this.m_Price, true);
		this.SendLog((long)this.m_Price);
		this.m_ExtendStartTime = GameController.GetNowTime();
		this.m_IsExtending = true;
		this.m_HasExtended = false;
		this.CreateCatRoutine(false);
		// Always reports success.
		return true;
	}

	public void SetSaveData(long startTime, bool hasExtended)
	{
		this.m_ExtendStartTime = startTime;
		this.m_HasExtended = hasExtended;
		// A zero start time restores an idle or finished area, and any other value resumes the
		// timer from that saved moment.
		if (startTime == 0L)
		{
			this.m_IsExtending = false;
		}
		else
		{
			this.m_IsExtending = true;
		}
		if (this.m_IsExtending && base.transform.gameObject.activeSelf)
		{
			this.CreateCatRoutine(true);
		}
	}

	private void SendLog(long price)
	{
		// The same spend is reported to three sinks, all tagged ExtendField.
		LogController.I.SendCoinLogData(0, (int)price, "ExtendField", null);
		WebRequest.sInstance.sendUseMoneyActionLog((int)price, "ExtendField");
		Native.TrackPageView("/USECOIN/ExtendField");
	}

	private void CreateCatRoutine(bool resume)
	{
		int gateNyanCount = this.m_GateNyanCount;
		// Coroutines run only on active objects, so nothing spawns while inactive, and OnEnable
		// handles later activation.
		if (base.transform.gameObject.activeSelf)
		{
			base.StartCoroutine(this._CreateCatRoutine(gateNyanCount, this.m_ToCheckPoints, this.m_WorkPoints, this.m_BackCheckPoints, resume));
		}
	}

	private IEnumerator _CreateCatRoutine(int catCount, Vector3[] toCheckPoints, Vector3[] workPoints, Vector3[] backCheckPoints, bool resume)
	{
		int charaId = 0;
		while (charaId < catCount)
		{
			// A fresh start spawns cats one second apart, while a resume spawns them all in the
			// same frame.
			if (!resume)
			{
				yield return new WaitForSeconds(1f);
			}
			CharacterState_GateNyan.l param = new CharacterState_GateNyan.l();
			param.extendCharacterId = charaId;
			param.extendBuildingObject = this;
			param.toCheckPoints = toCheckPoints;
			param.workPoints = workPoints;
			// Even ids face left and odd ids face right, so four cats face left, right, left,
			// right.
			param.lookDirection = ((charaId % 2 != 0) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT);
			param.backCheckPoints = backCheckPoints;
			param.charaAnime = CharaAnime.Hammer;
			GameObject GateNyanObj = UnityEngine.Object.Instantiate(this.m_GateNyan_Prefab) as GameObject;
			Character chara = GateNyanObj.GetComponent<Character>();
			if (chara != null)
			{
				// Cats are parented to the game root, not to this object, and their start position
				// is set in that parent's local space.
				chara.transform.parent = GameController.sInstance.m_Game.transform;
				chara.RandomMoveSpped = false;
				chara.transform.localPosition = this.m_GateNyanCreatePoint;
				exSprite sprite = chara.GetComponent<exSprite>();
				if (sprite != null)
				{
					// Random.Range with int bounds excludes the upper bound, so the index always
					// falls inside m_CatColor.
					int catColorIndex = UnityEngine.Random.Range(0, this.m_CatColor.Length);
					sprite.color = this.m_CatColor[catColorIndex];
				}
				if (!resume)
				{
					chara.SetStartState(CharacterState.GateNyan, param);
				}
				else
				{
					chara.Resume(CharacterState.GateNyan, param);
				}
			}
			charaId++;
		}
		yield break;
	}

	public bool IsExtending()
	{
		return this.m_IsExtending;
	}

	public bool HasExtended()
	{
		return this.m_HasExtended;
	}

	public int GetExtendTime()
	{
		return this.m_BuildTime;
	}

	public long GetExtendStartTime()
	{
		return this.m_ExtendStartTime;
	}

	public int GetExtendLimit()
	{
		// A start time later than now gives a negative elapsed time, so the start time is reset to
		// now before the remaining time is computed. For example, a build time of 600 with 250
		// elapsed returns 350.
		if (GameController.GetDiffTime(this.m_ExtendStartTime) < 0L)
		{
			this.m_ExtendStartTime = GameController.GetNowTime();
		}
		return (int)((long)this.GetExtendTime() - GameController.GetDiffTime(this.m_ExtendStartTime));
	}

	public int GetDiffTime()
	{
		// This gives the same remaining time as GetExtendLimit but does not correct the start
		// time. It returns -1 when idle and goes negative once the time has passed but Update has
		// not yet finished the job.
		if (this.m_IsExtending)
		{
			return (int)((long)this.GetExtendTime() - GameController.GetDiffTime(this.m_ExtendStartTime));
		}
		return -1;
	}

	public void SkipTime()
	{
	    string bodyName = base.transform.name;
		if (bodyName == "BrokenCave")
		{
			this.FinishExtendExplorerCave();
		} 
		else 
		{
			this.FinishExtend();
		}
	}

	public void FinishExtend()
	{
		int[] particleArray = new int[]
		{
			270,
			271,
			272,
			300,
			301,
			302
		};
		// This offset shifts each particle from its cell's map position, while the cave version
		// uses no shift.
		Vector3 offset = new Vector3(-7f, 5f, 6f);
		for (int i = 0; i < particleArray.Length; i++)
		{
			GameObject particleObj = UnityEngine.Object.Instantiate(this.m_ExtendParticle_Prefab) as GameObject;
			particleObj.transform.position = MapController.GetPositionByMapID(particleArray[i]) + offset;
			OneShot oneShot = particleObj.GetComponent<OneShot>();
			if (oneShot != null)
			{
				// Each particle gets 1.8 through OneShot, but only when it has that component.
				oneShot.SetOneShot(1.8f);
			}
		}
		// Clearing the start time stops Update from finishing the extension a second time.
		this.m_ExtendStartTime = 0L;
		this.m_IsExtending = false;
		this.m_HasExtended = true;
		FishingController.sInstance.UnlockFishing();
	}

	public void FinishExtendExplorerCave()
	{
		int[] particleArray = new int[]
		{
			880,
			881,
			882,
			910,
			911,
			912
		};
		Vector3 offset = new Vector3(0f, 0f, 0f);
		for (int i = 0; i < particleArray.Length; i++)
		{
			GameObject particleObj = UnityEngine.Object.Instantiate(this.m_ExtendParticle_Prefab) as GameObject;
			particleObj.transform.position = MapController.GetPositionByMapID(particleArray[i]) + offset;
			OneShot oneShot = particleObj.GetComponent<OneShot>();
			if (oneShot != null)
			{
				oneShot.SetOneShot(1.8f);
			}
		}
		this.m_ExtendStartTime = 0L;
		this.m_IsExtending = false;
		this.m_HasExtended = true;
		ExplorerController.sInstance.UnlockExploring();
	}

	public string UseRubyTextKey
	{
		get
		{
			return this.m_UseRubyTextKey;
		}
	}

	public int Price
	{
		get
		{
			return this.m_Price;
		}
	}

	public int BuildTime
	{
		get
		{
			return this.m_BuildTime;
		}
	}

	[SerializeField]
	private GameObject m_GateNyan_Prefab;

	[SerializeField]
	private GameObject m_ExtendParticle_Prefab;

	[SerializeField]
	private Vector3[] m_ToCheckPoints;

	[SerializeField]
	private Vector3[] m_WorkPoints;

	[SerializeField]
	private Vector3[] m_BackCheckPoints;

	[SerializeField]
	private Vector3 m_GateNyanCreatePoint = new Vector3(-67f, -3f, -3f);

	[SerializeField]
	private Vector3 m_GateNyanDestroyPoint = new Vector3(5f, -40f, -40f);

	[SerializeField]
	private string m_UseRubyTextKey;

	[SerializeField]
	private int m_Price;

	[SerializeField]
	private int m_BuildTime;

	[SerializeField]
	private int m_GateNyanCount = 4;

	[SerializeField]
	private bool m_ShowOutWard = true;

	private Color[] m_CatColor = new Color[]
	{
		new Color(1f, 0.91f, 0f, 1f),
		new Color(1f, 0.54f, 0.99f, 1f),
		new Color(0f, 0.78f, 1f, 1f),
		new Color(0.62f, 0.53f, 0.3f, 1f),
		new Color(0.9f, 0.82f, 0.24f, 1f),
		new Color(0.96f, 0.83f, 0.47f, 1f),
		new Color(1f, 0.51f, 0.73f, 1f),
		new Color(1f, 0.68f, 0.09f, 1f),
		new Color(0.84f, 1f, 0f, 1f),
		new Color(0.73f, 0.91f, 1f, 1f),
		new Color(0.69f, 0.63f, 0.95f, 1f),
		new Color(1f, 0.68f, 0.8f, 1f),
		new Color(0.95f, 1f, 0.09f, 1f),
		new Color(0.99f, 0.76f, 0.87f, 1f),
		new Color(0.71f, 0.93f, 1f, 1f),
		new Color(0.66f, 0.46f, 0.94f, 1f),
		new Color(1f, 0.92f, 0f, 1f)
	};

	private long m_ExtendStartTime;

	private bool m_IsExtending;

	private bool m_HasExtended;
}
