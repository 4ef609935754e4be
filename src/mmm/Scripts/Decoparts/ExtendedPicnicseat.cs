/*
 * Runs a picnic seat with several sleep spots, each reached through its own group of entry points,
 * each paired with a middle point. Awake flattens all groups' entry points into one array in group
 * order; IsBusyByEntryPoint maps a flat index back to its group. IsUsable scans free sleep spots
 * in order and reserves the first one with an entry point near the character. It then returns the
 * entry, middle and sleep positions for changeState. Finish(n) frees spot n, where n is
 * RoutineParam.index.
 */
using UnityEngine;

public class ExtendedPicnicseat : DecopartsManager {
	[System.Serializable]
	public class EntryPoints {
		public Vector3[] entryPoints;
		public Vector3[] middlePoints;
	};
	[SerializeField] Vector3[]     sleepPoints;
	[SerializeField] EntryPoints[] entryPointArray;
	Vector3[] allEntries;
	/// <summary>
	/// One flag per sleep point, true while reserved. Group i of entryPointArray belongs to
	/// sleeps[i].
	/// </summary>
	bool[] sleeps;
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_ExtendedPicnicseat;
	
	/// <summary>
	/// 滞在時間下限
	/// </summary>
	[SerializeField] private float minSleepTime = 10f;
	/// <summary>
	/// 滞在時間上限
	/// </summary>
	[SerializeField] private float maxSleepTime = 20f;

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(this.allEntries);
	}

	/// <summary>
	/// With no sleep points this returns false, and IsAllBusy returns true.
	/// </summary>
	public override bool IsBusy() {
		for (int i = 0; i < this.sleepPoints.Length; ++i) {
			if (this.sleeps [i] == true) {
				return true;
			}
		}
		return false;
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy ();
	}

	public override bool IsAllBusy () {
		for (int i = 0; i < this.sleepPoints.Length; ++i) {
			if (this.sleeps [i] == false) {
				return false;
			}
		}
		return true;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		/// entryPointIndex から sleepPointsArray の index を得る
		int[] entryPointsLength = new int[entryPointArray.Length];
		for (int i = 0; i < entryPointsLength.Length; ++i) {
			entryPointsLength [i] = entryPointArray [i].entryPoints.Length;
		}

		// Example: groups of 2 and 3 entries, flat index 3. 3 is not below 2, so subtract 2 to get
		// 1, which is below 3, giving sleeps[1]. An index past all groups returns false.
		for (int i = 0; i < entryPointsLength.Length; ++i) {
			if (entryPointIndex < entryPointsLength [i]) {
				return this.sleeps [i];
			}
			entryPointIndex -= entryPointsLength[i];
		}
		return false;
	}

	protected override void Awake() {
		base.Awake();
		// Sizing sleeps here means IsBusy and IsUsable need Awake to have run first.
		this.sleeps = new bool[sleepPoints.Length];

		// Two passes: count the entries, then copy them, so the flat order matches
		// IsBusyByEntryPoint's walk.
		int allEntryLength = 0;
		for (int i = 0; i < this.entryPointArray.Length; ++i) {
			allEntryLength += this.entryPointArray [i].entryPoints.Length;
		}

		this.allEntries = new Vector3[allEntryLength];
		int index = 0;
		for (int i = 0; i < this.entryPointArray.Length; ++i) {
			for (int j = 0; j < this.entryPointArray [i].entryPoints.Length; ++j) {
				this.allEntries [index++] = this.entryPointArray [i].entryPoints [j];
			}
		}
	}

	public void Finish(int n) {
		this.sleeps[n] = false;
	}

	private EntryPoints _GetOffsets(int index) {
		return this.entryPointArray [index];
	}

	protected override Param IsUsable(Character chara) {
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		
		// entryPointArray needs at least as many groups as sleepPoints has entries, since group i
		// is read for spot i.
		for(int i = 0; i < this.sleepPoints.Length; ++i) {
			if(this.sleeps[i])                                          continue;
			
			EntryPoints seats = _GetOffsets (i);
			
			for (int j = 0; j < seats.entryPoints.Length; j++) {
				Vector3 entryPoint = RevisionTurn(seats.entryPoints[j]);
				
				if((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)    continue;
				
				this.sleeps[i] = true;
				
				RoutineParam rp = new RoutineParam();
				rp.sleepPoint = RevisionTurn(sleepPoints[i]);
				rp.entryPoint = entryPoint;
				// middlePoints is read with the entry index j, so each group needs as many middle
				// points as entry points.
				rp.middlePoint = RevisionTurn(seats.middlePoints[j]);
				rp.index = i;
				rp.minSleepTime = this.minSleepTime;
				rp.maxSleepTime = this.maxSleepTime;
				
				return CreateParam(this.changeState, rp);
			}
		}
		
		return null;
	}
	
	public class RoutineParam {
		public Vector3  entryPoint;
		public Vector3  middlePoint;
		public Vector3  sleepPoint;
		public int index;
		public float minSleepTime;
		public float maxSleepTime;
	}
}
