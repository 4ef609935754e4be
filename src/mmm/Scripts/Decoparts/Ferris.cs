/*
 * Runs a Ferris wheel: characters queue through QueueSystem, board in batches, and ride gondolas
 * that FerrisView places around the ring. The Routine coroutine loops over several steps. It picks
 * a weighted wait layout and opens acceptance. It waits until the layout is full or the wait
 * deadline passes. It then closes acceptance, waits for an empty gondola in the boarding angle
 * window, and boards everyone. Update turns the wheel, and each gondola's angle, set by
 * FerrisView, decides boarding, alighting and exit choice.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class Ferris : DecopartsManager {
	[Serializable]
	public class WaitInfo {
		public int ratio;
		public Vector3[] points;
	}

	public enum ActionType {
		Glad,
		Turn,
		Move,
		Sit
	}
	[Serializable]
	public class Action {
		public int ratio;
		public ActionType type;
	}
	[Serializable]
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public int index;
	}

	QueueSystem queue;
	public WaitInfo[] waitInfos;

	[SerializeField] public Vector3[] pointsOnGondora;
	[SerializeField] public Character.DIRECTION[] sitDirection;
	[SerializeField] public Vector3 sitdownOffset;

	[SerializeField] public Action[] actions;
	/// <summary>
	/// True while any gondola carries a character. IsAnimationEnable returns its inverse.
	/// </summary>
	bool onChara;

	public float waitActionInterval = 1.5f;
    
	public int minWaitTime = 3;
	public int maxWaitTime = 5;

	public float actionIntervalOnGondola = 1f;

	[SerializeField] float angularSpeed = 30f;
	float angle;

	[SerializeField] public float minSitTime = 10f;
	[SerializeField] public float maxSitTime = 20f;

    [Serializable]
    public class ExitInfo {
        public bool front;
        public bool left;
        public int minAngle;
        public int maxAngle;
        public Vector3[] exitPoints;
    }
    [SerializeField] public ExitInfo[] exitInfos;

    [SerializeField] public int[]   lapRatio;
    
	/// <summary>
	/// Characters accepted for the current batch. Their order picks their wait point.
	/// </summary>
	List<CharacterState_Decoparts_Ferris> waitChara = new List<CharacterState_Decoparts_Ferris>();
    WaitInfo currentWaitInfo;
	/// <summary>
	/// Deadline for the batch. Every Accept pushes it later.
	/// </summary>
	long waitLimitTime;

	[SerializeField] float minGetOnAngle = -100f;
	[SerializeField] float maxGetOnAngle = -90f;
	[SerializeField] float minGetOffAngle = 260f;
	[SerializeField] float maxGetOffAngle = 265f;

	FerrisView ferrisView;
	FerrisGondola[] gondolas;
	
	public Vector3[] returnPath;
	public bool acceptable;

	public override Vector3[] GetEntryPoints() {
		return this.queue.GetEntryPoints ();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return this.queue.IsBusyByEntryPoint (entryPointIndex);
	}
	
	public override bool UsedQueueSystem() {
		return true;
	}

	protected override Param IsUsable(Character chara) {
		return queue.IsUsable (chara);
	}

	public override bool AcceptableFromQueue() {
		return this.acceptable;
	}

	public override bool IsBusy() {
		return false;
	}

	public override bool IsAllBusy() {
		return false;
	}

	public override bool IsPlayingAnimation() {
		return false;
	}

    public override bool IsAnimationEnable()
    {
        return !onChara;
    }

	public Vector3[] GetReturnPath() {
		return TransformPoint (this.returnPath);
	}

	protected override void Awake() {
		base.Awake();
		this.queue = GetComponent<QueueSystem>();
        this.ferrisView = GetComponent<FerrisView>();
	}
    void Start() {
        gondolas = ferrisView.GetGondolas();
		StartCoroutine(Routine());
    }
    /// <summary>
    /// Refuses when no layout is chosen yet or every wait point is taken. Otherwise the character
    /// gets the next free point by count. Random.Range with ints excludes the upper bound, so the
    /// defaults give 3 or 4.
    /// </summary>
    public bool Accept(CharacterState_Decoparts_Ferris chara, out Vector3 waitPosition)
    {
        if (currentWaitInfo == null || waitChara.Count >= currentWaitInfo.points.Length)
        {
			waitPosition = Vector3.zero;
			return false;
		}
		waitPosition = TransformPoint(currentWaitInfo.points[waitChara.Count]);
		this.waitChara.Add(chara);
		this.waitLimitTime = GameController.GetAfterTime(UnityEngine.Random.Range(minWaitTime, maxWaitTime));
		return true;
	}
	public void CancelGetOn(CharacterState_Decoparts_Ferris chara) {
		this.waitChara.Remove (chara);
	}
	public CharacterState_Decoparts_Ferris[] GetOtherWaitChara(CharacterState_Decoparts_Ferris chara) {
		return this.waitChara.Where (c => c != chara).ToArray ();
	}
	/// <summary>
	/// A null gondola counts as able to get off. Otherwise the angle must lie in the inclusive
	/// window, 260 to 265 by default.
	/// </summary>
	public bool EnabledGetOff(FerrisGondola gondola) {
		if (gondola == null) {
			return true;
		}
		float angle = gondola.Angle;
		return this.minGetOffAngle <= angle && angle <= this.maxGetOffAngle;
	}
	/// <summary>
	/// Returns the first gondola in array order that is empty and inside the boarding window, or
	/// null.
	/// </summary>
	FerrisGondola _GetEmptyGondola() {
		foreach (var gondola in this.gondolas) {
			if (!gondola.IsEmpty()) {
				continue;
			}
			float angle = gondola.Angle;
			if (angle < this.minGetOnAngle || this.maxGetOnAngle < angle) {
				continue;
			}
			return gondola;
		}
		return null;
	}
	IEnumerator Routine() {
		while(true) {
			int total = 0;
			foreach (var info in this.waitInfos) {
				total += info.ratio;
			}
			// Weighted pick. Example: ratios 1 and 3 give a total of 4. A roll of 0 picks the
			// first layout, and 1 to 3 pick the second. If every ratio is 0, no layout is picked
			// and the previous one stays.
			int random = UnityEngine.Random.Range(0, total);
			for (int i = 0; i < this.waitInfos.Length; i++) {
                if (random < this.waitInfos [i].ratio) {
                    this.currentWaitInfo = waitInfos[i];
					break;
                }
				random -= this.waitInfos [i].ratio;
			}
			this.acceptable = true;
			// Keeps waiting while nobody is queued, or while the layout is not full and the
			// deadline has not passed.
			while (this.waitChara.Count == 0 || (this.waitChara.Count < this.currentWaitInfo.points.Length && GameController.GetNowTime () < this.waitLimitTime)) {
				yield return null;
			}
			// Closes acceptance before boarding, so the batch cannot grow while it gets on.
			this.acceptable = false;
			FerrisGondola gondola = null;
			// Also ends if every waiting character cancelled. The check below then skips boarding
			// and a new round begins.
			while ((gondola = _GetEmptyGondola()) == null && this.waitChara.Count > 0) {
				yield return null;
			}
			if (this.waitChara.Count > 0) {
				int finishedGetOn = 0;
                gondola.SetGetOffLaps(_GetRandomLaps());
				foreach (var chara in this.waitChara) {
					chara.GetOn(gondola, () => {
						finishedGetOn++;
                    });
                }
				// Each character's GetOn callback bumps the counter. The list is cleared only
				// after all have reported.
				while (finishedGetOn < this.waitChara.Count) {
                    yield return null;
                }
                this.waitChara.Clear();
            }
        }
    }

	public bool ExistGladChara {
		get; private set;
	}

    protected override void Update()
    {
        base.Update();
        // While the wheel is not fixed in place, the angle does not advance. The view is still
        // redrawn at the current angle.
        if(!this.objManager.IsFixed())
        {
            ExistGladChara = false;
            onChara = false;
            ferrisView.SetRotate(angle);
            return;
        }
        bool existGladChara = false;
        foreach (var gondola in gondolas )
        {
            existGladChara |= gondola.ExistGladChara;
            if (existGladChara)
            {
                break;
            }
        }
        ExistGladChara = existGladChara;
        bool tmpOnChara = false;
        foreach (var gondola in gondolas)
        {
            tmpOnChara |= gondola.OnChara;
            if(tmpOnChara)
            {
                break;
            }
        }
        onChara = tmpOnChara;
        // With the default 30 degrees per second, one turn takes 12 seconds. The modulo keeps the
        // angle in 0 to 360.
        angle += angularSpeed * Time.deltaTime;
        angle %= 360f;
        ferrisView.SetRotate(angle);
    }

    public ExitInfo GetExitPoints(FerrisGondola gondola) {
        // The angle is truncated to an int. C#'s % keeps the sign, so a negative angle only
        // matches ranges with negative bounds. The first exit range containing it wins, and null
        // means none.
        int gondolaAngle = (int)gondola.Angle;
		gondolaAngle %= 360;
        foreach (var ex in exitInfos) {
            if (ex.minAngle <= gondolaAngle && gondolaAngle <= ex.maxAngle) {
                return ex;
            }
        }
		return null;
	}

    /// <summary>
    /// Example: lapRatio {2,1} gives a total of 3. Rolls 0 and 1 return 1 lap, and roll 2 returns 2
    /// laps. An empty array returns 1.
    /// </summary>
    private int _GetRandomLaps()
    {
        int totalRatio = 0;
        foreach (var ratio in lapRatio)
        {
            totalRatio += ratio;
        }
        int rand = UnityEngine.Random.Range(0, totalRatio);
        int i = 0;
        for(; i < lapRatio.Length; ++i)
        {
            if (rand < lapRatio[i]) break;
            rand -= lapRatio[i];
        }
        return i+1;
    }
}
