/*
 * Lets characters use an ice pond through several entry slots, tracked as bits of m_Used. IsUsable
 * claims the first free slot near a character. Slot 0 gives a sitting routine, and every later
 * slot gives a skating routine whose points come from the skate arrays at index i - 1. The routine
 * hands useFlag back to Finish to free the slot.
 */
using UnityEngine;

public class IcePond : DecopartsManager {
	[SerializeField] private bool m_DebugShowSitMode;
	[SerializeField] private bool m_DebugShowSkate1Mode;
	[SerializeField] private bool m_DebugShowSkate2Mode;
	[SerializeField] private bool m_DebugShowSkate3Mode;

	[SerializeField] private bool m_DebugShowSlipModeOffset;
	
	//parameter
	[SerializeField] private Vector3[] m_EntryPoint;
	/// <summary>
	/// Indexed by slot, like m_MinActionTimes and m_MaxActionTimes, so each needs at least as many
	/// entries as m_EntryPoint. The skate arrays need one fewer.
	/// </summary>
	[SerializeField] private Vector3[] m_ExitPoint;
	
	[SerializeField] private Vector3 m_SitFromPoint;
	[SerializeField] private Vector3 m_SitToPoint;

	[SerializeField] private Vector3[] m_SkateFromPoints;
	[SerializeField] private Vector3[] m_SkateToPoints;

	[SerializeField] private Vector3 m_TumbleModeOffset;
	[SerializeField] private Vector3 m_SlipModeOffset;

	[SerializeField] private float[] m_MinActionTimes;
	[SerializeField] private float[] m_MaxActionTimes;
	
	public class RoutineParam {
		public int index;
		public int useFlag;
		public bool isSkateMode;
		public Vector3 entryPoint;
		public Vector3 exitPoint;
		public Vector3 sitFromPoint;
		public Vector3 sitToPoint;		
		public Vector3 skateFromPoint;
		public Vector3 skateToPoint;
		public Vector3 tumbleModeOffset;
		public Vector3 slipModeOffset;
		public float minActionTime;
		public float maxActionTime;
	}
	
	private int m_Used;

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_EntryPoint);
	}
	
	public override bool IsBusy() {
		return m_Used != 0;
	}
	
	public override bool IsAllBusy() {
		// Exact comparison with the full mask: with 3 entry points, m_Used must equal 7.
		return m_Used == ((1 << m_EntryPoint.Length) - 1);
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return (((1 << entryPointIndex) & m_Used) != 0);
	}
	
	public override bool IsPlayingAnimation() {
		return this.IsAllBusy();
	}
	
	/// <summary>
	/// Clears only the bits set in useFlag, so other claimed slots stay claimed.
	/// </summary>
	public void Finish(int useFlag)	{ 
		m_Used &= ~useFlag;
	}	

	protected override void Awake() {
		base.Awake();
		m_Used = 0;
	}

	protected override DecopartsManager.Param IsUsable(Character chara) {
		if (this.IsAllBusy()) {
			return null;
		}
		
		Vector3 playerToMe = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < m_EntryPoint.Length; i++) {
			int flag = 1 << i;
			if((flag & m_Used) != 0) {
				continue;
			}
			Vector3 entryPoint = GetEntryPoints()[i];
			if((entryPoint - playerToMe).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			
			// The slot is claimed before the param is built. For example, slot 2 sets bit value 4
			// and reads m_SkateFromPoints[1].
			m_Used |= flag;
	
			RoutineParam changeParams = new RoutineParam();
			changeParams.index = i;
			changeParams.useFlag = flag;
			changeParams.entryPoint = entryPoint;
			changeParams.exitPoint = RevisionTurn(m_ExitPoint[i]);

			// Slot 0 is the only sitting slot. isSkateMode tells the routine which point pair is
			// filled; the other pair keeps Vector3's default zero.
			if (i == 0) {				
				changeParams.isSkateMode = false;
				changeParams.sitFromPoint = RevisionTurn(m_SitFromPoint);
				changeParams.sitToPoint = RevisionTurn(m_SitToPoint);
			} else {
				changeParams.isSkateMode = true;
				changeParams.skateFromPoint = RevisionTurn(m_SkateFromPoints[i-1]);
				changeParams.skateToPoint = RevisionTurn(m_SkateToPoints[i-1]);
				changeParams.tumbleModeOffset = RevisionTurn(m_TumbleModeOffset);
				changeParams.slipModeOffset = RevisionTurn(m_SlipModeOffset);
			}
			
			changeParams.minActionTime = m_MinActionTimes[i];
			changeParams.maxActionTime = m_MaxActionTimes[i];
			
			return this.CreateParam(CharacterState.Decoparts_IcePond, changeParams);
		}
	
		return null;
	}

	public bool IsAnimating() {
		return animation.isPlaying;
	}
}
