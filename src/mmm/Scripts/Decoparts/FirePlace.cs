/*
 * Runs a fireplace with several seats tracked as an int bitmask, bit i for seat i. IsUsable
 * reserves the first free seat whose entry point is near the character. It passes the sit point,
 * the mask, the sit time range and sleepPro to changeState. Finish clears the bits it was given.
 */
using UnityEngine;

public class FirePlace : DecopartsManager {
	[SerializeField] Vector3[]              entryPoints;
	[SerializeField] Vector3[]              sitPoints;
	int sits;
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_FirePlace;
	[SerializeField] private float  sideSitTime = 0.8f;
	[SerializeField] private float  sideSitStartTiming = 0.7f;
	[SerializeField] private float minSitTime = 5f;
	[SerializeField] private float maxSitTime = 10f;
    [SerializeField] private int sleepPro = 50;
	
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(this.entryPoints);
	}

	public override bool IsBusy() {
		return this.sits != 0;
	}
	
	public override bool IsAllBusy() {
		// Example: 2 sit points give mask 0b11. The fireplace is full only when both bits are set.
		int mask = (1 << this.sitPoints.Length) - 1;
		return (this.sits & mask) == mask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return (this.sits & (1 << entryPointIndex)) != 0;
	}
	
	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	protected override void Awake() {
		base.Awake();
		this.sits = 0;
	}

	public void Finish(int useMask) {
		this.sits &= ~useMask;
	}

	protected override Param IsUsable(Character chara) {
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		
		// Entry and sit points share index i, so sitPoints must have at least as many entries as
		// entryPoints.
		for(int i = 0; i < this.entryPoints.Length; ++i) {
			Vector3 entryPoint = RevisionTurn(this.entryPoints[i]);
			int testSitValue = 1 << i;
			
			if((this.sits & testSitValue) != 0)                                 continue;
			if((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)    continue;
			
			RoutineParam rp = new RoutineParam();
			rp.entryPoint       = entryPoint;
			rp.sitPoint         = RevisionTurn(this.sitPoints[i]);
			rp.useMask          = testSitValue;
			rp.minActionTime    = this.minSitTime;
			rp.maxActionTime    = this.maxSitTime;
			rp.sleepPro         = this.sleepPro;
			
			// Reserving here stops a second character from being given the same seat before
			// Finish.
			this.sits |= rp.useMask;
			return CreateParam(this.changeState, rp);
		}
		
		return null;
	}
	
	public class RoutineParam {
		public Vector3  entryPoint;
		public Vector3  sitPoint;
		public int      useMask;
		public float minActionTime;
		public float maxActionTime;
        public int sleepPro;
	}
}
