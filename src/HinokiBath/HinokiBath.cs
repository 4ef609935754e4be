/*
 * Runs a bath decoration that cats can claim. IsUsable hands a nearby character a RoutineParam for
 * a free slot, and Finish releases that slot when the character is done. Slot occupancy lives in
 * the sits bitmask, where bit i stands for entry/sit point i. The number of current users lives
 * separately in catCount, so the two must be updated together. A first arrival may instead get a
 * "lonely" routine that claims every slot at once. Finish closes the lid and hides the smog once
 * catCount returns to zero.
 */
using UnityEngine;

public class HinokiBath : DecopartsManager {
	[SerializeField]
	public UnityEngine.GameObject m_RippleParticle;

	[SerializeField]
	private float
		m_ActionMinTime = 30f,
		m_ActionMaxTime = 60f;

	#region Tweakers
	[SerializeField]
	private float
		m_SitTime = 0.8f,
		m_SitStartTiming = 0.7f,
		m_SideSitTime = 0.8f,
		m_SideSitStartTiming = 0.7f;

	[SerializeField]
	private float
		m_PlayingMinTime = 30f,
		m_PlayingMaxTime = 60f;

	[SerializeField]
	private int
		m_CloseMinTime = 10,
		m_CloseMaxTime = 20,
		m_JumpRate = 50,
		m_TermCountMin = 1,
		m_TermCountMax = 4,
		m_JumpCountMin = 3,
		m_JumpCountMax = 3;
	#endregion

	#region Unityinspector
	[SerializeField]
	private Vector3[] m_EntryPoints;

	[SerializeField]
	private Vector3[] m_JumpPoints;

	[SerializeField]
	private Vector3[] m_SitPoints;

	[SerializeField]
	private Vector3 m_PlayPoint;

	[SerializeField]
	private Vector3[] m_ExitPoints;

	[SerializeField]
	private Vector3 m_ParticlePoint;

	[SerializeField]
	private GameObject m_HinokiLid;

	[SerializeField]
	private GameObject m_HinokiBath;

	[SerializeField]
	private GameObject m_Fire;

	[SerializeField]
	private GameObject m_Smog;
	#endregion

	private CharacterState changeState = CharacterState.Decoparts_HinokiBath;
	/// <summary>
	/// Bit i set means slot i is taken. A lonely claim stores mask -1, which sets every bit.
	/// </summary>
	private int sits;
	/// <summary>
	/// Incremented per admitted cat in IsUsable and decremented in Finish, independently of how
	/// many bits that cat holds.
	/// </summary>
	private int catCount;

	// 蓋
	private string LID_OPEN_ANIM = "HinokiBath_Open";
	private string LID_CLOSE_ANIM = "HinokiBath_Close";
	private Vector3 m_LidDefaultPosition;
	private Animation m_LidAnimation;

	#region publicmethod
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_EntryPoints);
	}

	public override bool IsBusy() {
		return sits != 0;
	}

	public override bool IsAllBusy() {
		// With 3 sit points targetFlag is (1<<3)-1 = 7 (binary 111), so all three bits must be
		// set. A lonely claim with mask -1 always satisfies this.
		int targetFlag = (1 << m_SitPoints.Length) - 1;
		return (sits & targetFlag) == targetFlag;
	}

	/// <summary>
	/// The entry point index is used directly as the bit number, so entry points and sit points
	/// share one numbering.
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return (sits & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	/// <summary>
	/// useMask should be the value IsUsable put in RoutineParam. For a lonely claim ~(-1) is 0,
	/// which empties sits entirely.
	/// </summary>
	public void Finish(int useMask) {
		this.catCount--;
		this.sits &= ~useMask;

		if (this.catCount == 0) {
			// Uses the non-forced close, so nothing starts if the lid animation is still playing
			// at this moment.
			PlayLidCloseAnimation();
			m_Smog.SetActive(false);
		}
	}
	#endregion

	protected override void Awake() {
		base.Awake();
		sits = 0;
		catCount = 0;
		//蓋
		m_LidDefaultPosition = m_HinokiLid.transform.localPosition;
		// The lid object must carry an Animation component, or the lid helpers below have nothing
		// to play.
		m_LidAnimation = m_HinokiLid.GetComponent<Animation>();
	}

	protected override Param IsUsable(Character chara) {
		if(IsAllBusy()) {
			return null;
		}
		Vector3 vecPosToPos = chara.transform.localPosition - transform.localPosition;
		// m_ExitPoints, m_JumpPoints and m_SitPoints are read with the same index i, so each needs
		// at least m_EntryPoints.Length entries.
		for(int i = 0; i < this.m_EntryPoints.Length; i++) {
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			Vector3 exitPoint = RevisionTurn(m_ExitPoints[i]);
			int targetFlag = 1 << i;

			if((this.sits & targetFlag) != 0) {
				continue;
			}

			// Compares squared lengths against the squared limit, which avoids a square root.
			if((entryPoint - vecPosToPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			// The cat is counted before the param is built, so param.catCount includes it; the
			// second cat to arrive gets 2.
			this.catCount++;

			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPoint;
			param.exitPoint = exitPoint;

			// 真ん中のネコで、かつ早い者勝ちに判定に勝ったネコには狂喜乱舞の可能性
			if(sits == 0 && Random.Range(0,100) < chara.Param.CenterSleepOnWhiteBench) {
				// Reached only while no slot is held, with a chance of CenterSleepOnWhiteBench
				// percent, since Range(0,100) yields 0 to 99. With 3 sit points the centre index
				// is 3/2 = 1. Entering from slot 1 uses the main timings and other slots use the
				// side timings, but every lonely cat sits at the centre point.
				bool isCenter = m_SitPoints.Length / 2 == i;

				param.sitStartTiming = isCenter ? this.m_SitStartTiming : this.m_SideSitStartTiming;
				param.sitTime = isCenter ? this.m_SitTime : this.m_SideSitTime;
				param.sitPoint = RevisionTurn(m_SitPoints[m_SitPoints.Length / 2]);
				// -1 sets every bit, so the bath reports all busy and refuses other cats until
				// Finish clears the mask.
				param.useMask = -1;

				param.lonely = true;
				param.playPoint = RevisionTurn(m_PlayPoint);
				param.playingMinTime = m_PlayingMinTime;
				param.playingMaxTime = m_PlayingMaxTime;
				param.jumpRate = m_JumpRate;
				param.jumpCountMin = m_JumpCountMin;
				param.jumpCountMax = m_JumpCountMax;
				param.termCountMin = m_TermCountMin;
				param.termCountMax = m_TermCountMax;
				param.closeMinTime = m_CloseMinTime;
				param.closeMaxTime = m_CloseMaxTime;
			} else {
				param.sitStartTiming = this.m_SitStartTiming;
				param.sitTime = this.m_SitTime;
				param.jumpPoint = RevisionTurn(m_JumpPoints[i]);
				param.sitPoint = RevisionTurn(m_SitPoints[i]);
				// Copied as stored, without RevisionTurn, unlike the other points.
				param.particlePoint = this.m_ParticlePoint;
				param.useMask = targetFlag;

				param.lonely = false;
				param.actionMinTime = m_ActionMinTime;
				param.actionMaxTime = m_ActionMaxTime;
				param.closeMinTime = m_CloseMinTime;
				param.closeMaxTime = m_CloseMaxTime;
			}

			param.ripple = this.m_RippleParticle;
			param.fire = m_Fire;
			param.smog = m_Smog;
			param.catCount = catCount;
			param.index = i;

			// Marking the claim before returning makes the next IsUsable call skip this slot.
			sits |= param.useMask;

			return CreateParam(changeState, param);
		}
		// Reached when every free slot is farther than the entry limit.
		return null;
	}

	//蓋アニメーション
	public bool IsAnimating() {
		return animation.isPlaying;
	}

	public bool IsLidAnimation() {
		return m_LidAnimation.isPlaying;
	}

	public void LidSetDefault() {
		m_HinokiLid.transform.localPosition = m_LidDefaultPosition;
		// Position is restored in local space, but rotation is set to identity in world space.
		m_HinokiLid.transform.rotation = Quaternion.Euler(Vector3.zero);
	}

	public void PlayLidOpenAnimation() {
		if(! m_LidAnimation.isPlaying) {
			m_LidAnimation.Play(LID_OPEN_ANIM);
		}
	}

	/// <summary>
	/// Without force, close only starts if the lid is idle. With force, close only runs if an
	/// animation is already playing: that one is stopped and close restarts. A forced call on an
	/// idle lid does nothing.
	/// </summary>
	public void PlayLidCloseAnimation(bool forceToPlay = false) {
		if(! m_LidAnimation.isPlaying && ! forceToPlay) {
			m_LidAnimation.Play(LID_CLOSE_ANIM);
		}
		// スタックして開封されると起動して見栄えが悪いので強制的に終了させる
		if (m_LidAnimation.isPlaying && forceToPlay) {
			m_LidAnimation.Stop();
			m_LidAnimation.Play(LID_CLOSE_ANIM);
		}
	}

	public void CreateParticle(GameObject particle, Vector3 pos) {
		// While the bath is not rendered, no instance is created and no sound plays.
		if (!m_HinokiBath.renderer.isVisible) {
			return;
		}
		GameObject instance = (GameObject)Instantiate(particle);
		instance.SetParent(transform);
		instance.transform.position = pos;
		Vector3 localPos = instance.transform.localPosition;
		// Keeps the x and y from the world placement and fixes local z at -0.01.
		instance.transform.localPosition = new Vector3(localPos.x, localPos.y, -0.01f);
		instance.SetActive(true);
		SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
	}

	public void ResetParam() {
		// Clears only the user count; bits in sits are left as they are.
		this.catCount = 0;
	}

	/// <summary>
	/// Which fields are filled depends on lonely. Lonely sets the play, jump-count, term-count and
	/// playing-time fields. Otherwise jumpPoint, particlePoint and the action times are set. Fields
	/// not set keep their defaults.
	/// </summary>
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 sitPoint;
		public Vector3 playPoint;
		public Vector3 exitPoint;
		public Vector3 particlePoint;

		public bool lonely;
		public float sitStartTiming;
		public float sitTime;
		public float actionMinTime;
		public float actionMaxTime;
		public float playingMinTime;
		public float playingMaxTime;
		public float closeMinTime;
		public float closeMaxTime;
		public int termCountMin;
		public int termCountMax;
		public int jumpCountMin;
		public int jumpCountMax;
		public int jumpRate;
		public int catCount;
		public int index;
		public int useMask;
		public GameObject ripple;
		public GameObject fire;
		public GameObject smog;
	}
}
