/*
 * Runs a coffin decoration with one entry point and a capacity of m_MaxEnteringCount cats, counted
 * in m_EnteringCount. IsUsable checks capacity and distance and counts the cat in. It passes the
 * entry, jump, sleep, peep and exit points, the ghost, lid and coffin Animation references, the
 * sleep time ranges and the State weights to the Decoparts_HalloweenCoffin state. Awake records
 * the lid and ghost local positions. Finish counts the cat out and puts both back, turning the lid
 * to the world identity rotation and making the ghost sprites transparent.
 */
using System;
using UnityEngine;

public class HalloweenCoffin : DecopartsManager
{
    /**
     *  各状態の重み
     */
    [Serializable]
    public class State
    {
        public int OpenSleep = 30;                        //!< ふたが開いているDefault
        public int CloseSleep = 30;                       //!< ふたが閉じているDefault
        public int Jump = 30;                             //!< ジャンプする確率
        public int Peep = 30;                             //!< 覗き込む確率
        public int Surprise = 30;                         //!< 驚き動作の確率
    };

	public class RoutineParam
	{
        public Vector3 entryPoint;                      //!< 入場座標
		public Vector3 jumpPoint;	                     //!< ジャンプ座標
		public Vector3 sleepPoint;	                    //!< 寝る座標
        public Vector3 peepPoint;                       //!< のぞき込む
        public Vector3 exitPoint;                       //!< 退出座標

		public Animation ghost;			                //!< ゴーストオブジェへの参照
        public Animation coffinLib;                       //!< ふたのオブジェへの参照
        public Animation parent;                     //!< 棺桶のオブジェへの参照

		public float	openSleepMinTime;	             //!< 蓋オープンSleep時間 Min
		public float	openSleepMaxTime;	             //!< 蓋オープンSleep時間 Max
		public float	closeSleepMinTime;	            //!< 蓋クローズSleep時間 Min
		public float	closeSleepMaxTime;	            //!< 蓋クローズSleep時間 Max

		public int	     openSleepStateRate;	         //!< ふたが開いているDefault
		public int	     closeSleepStateRate;	         //!< ふたが閉じているDefault
		public int	     jumpStateRate;		            //!< ジャンプする確率
		public int	     peepStateRate;		            //!< 覗き込む確率
		public int	     surpliseStateRate;	            //!< 驚き動作の確率
	};

	/// <summary>
	/// 使う座標郡
	/// 座標は一か所
	/// </summary>
	[SerializeField]
	private Vector3 m_EntryPoint;

	[SerializeField]
	private Vector3 m_JumpPoint;
    [SerializeField]
    private Vector3 m_SleepPoint;
    [SerializeField]
    private Vector3 m_PeepPoint;
    [SerializeField]
    private Vector3 m_ExitPoint;

    [SerializeField]
	private Animation GhostAnimation;
	[SerializeField]
	private Animation LidAnimation;
	[SerializeField]
	private Animation ParentAnimation;
	
	/// <summary>
	/// Captured in Awake and restored by Finish through LidSetDefault and GhostSetDefault.
	/// </summary>
	private Vector3	LidDefaultLocalPosition;
	private Vector3	GhostDefaultLocalPosition;

	/// <summary>
	/// 最大Entering数
	/// </summary>
	[SerializeField]
	private int	m_MaxEnteringCount = 1;

    [SerializeField]
    private float m_CloseSleepMinTime = 30.0f;
    [SerializeField]
    private float m_CloseSleepMaxTime = 60.0f;
    [SerializeField]
    private float m_OpenSleepMinTime = 10.0f;
    [SerializeField]
    private float m_OpenSleepMaxTime = 20.0f;

    [SerializeField]
    private State m_State = new State();

	private int	m_EnteringCount = 0;
	private int	m_LockRequestCount = 0;
	private float	m_LastExitTime = 0;
    [SerializeField]
    private bool __DebugShowEntryPoint = false;
    [SerializeField]
    private bool __DebugShowJumpPoint	= false;
    [SerializeField]
    private bool __DebugShowSleepPoint	= false;
    [SerializeField]
    private bool __DebugShowPeepPoint = false;
    [SerializeField]
    private bool __DebugShowExitPoint = false;

    private CharacterState changeState = CharacterState.Decoparts_HalloweenCoffin; // Characterのステート変更対象のステート

    public override Vector3[] GetEntryPoints() { return RevisionTurn(new Vector3[] { m_EntryPoint }); }
    public override bool IsBusy() { return m_EnteringCount > 0; }
	public override bool IsAllBusy() { return m_EnteringCount >= m_MaxEnteringCount; }
	/// <summary>
	/// Only one entry point exists, so the index is ignored.
	/// </summary>
	public override bool IsBusyByEntryPoint( int i ) { return IsAllBusy(); }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	/// <summary>
	/// 終了（入場規制を解除）
	/// </summary>
	public void Finish()
	{
		// Must pair with one successful IsUsable. Lid and ghost are reset right away, even if
		// another cat remains when capacity is above one.
		--m_EnteringCount;
		LidSetDefault();
		GhostSetDefault();
	}
	
	protected override void Awake()
	{
        base.Awake();

		m_EnteringCount = 0;
		LidDefaultLocalPosition = LidAnimation.transform.localPosition;
		GhostDefaultLocalPosition = GhostAnimation.transform.localPosition;
	}

	protected override Param    IsUsable( Character chara )
	{
		if( IsAllBusy() )
			return null;

        Vector3 pos = chara.transform.localPosition - transform.localPosition;
		// Single entry point, turn-adjusted once before the loop.
		Vector3 entryPos = RevisionTurn(m_EntryPoint);
		
		// Both branches of the body return, so at most one slot is taken per call, and a character
		// out of range gets null at once.
		for( int i = 0; i < m_MaxEnteringCount; ++i )
		{
            Vector3 diff = entryPos - pos;
            if (diff.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                return null;

            ++m_EnteringCount;
            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPos;
            param.jumpPoint = RevisionTurn(m_JumpPoint);
            param.sleepPoint = RevisionTurn(m_SleepPoint);
            param.peepPoint = RevisionTurn(m_PeepPoint);
            param.exitPoint = RevisionTurn(m_ExitPoint);

            // The param holds references to the scene's Animation components, not copies of them.
            param.coffinLib = LidAnimation;
            param.parent = ParentAnimation;
            param.ghost = GhostAnimation;

            param.openSleepMinTime = m_CloseSleepMinTime;
            param.openSleepMaxTime = m_CloseSleepMaxTime;
            param.closeSleepMinTime = m_OpenSleepMinTime;
            param.closeSleepMaxTime = m_OpenSleepMaxTime;

            param.openSleepStateRate = m_State.OpenSleep;
            param.closeSleepStateRate = m_State.CloseSleep;
            param.jumpStateRate = m_State.Jump;
            param.peepStateRate = m_State.Peep;
            param.surpliseStateRate = m_State.Surprise;

            return CreateParam(changeState, param);
        }


		return null;
	}
	
	#region ハロウィンコフィン独自
	/// <summary>
	/// アニメーション動作中か
	/// </summary>
	public bool IsAnimating()
	{
		return animation.isPlaying;
	}
	
	/// <summary>
	/// ふた（蓋）のデフォルト設定
	/// </summary>
	private void LidSetDefault()
	{
		LidAnimation.transform.localPosition = LidDefaultLocalPosition;
		// World rotation is reset to identity, while the position is restored in local space.
		LidAnimation.transform.rotation = Quaternion.Euler(Vector3.zero);
	}
	/// <summary>
	/// ゴーストオブジェクトのデフォルト設定
	/// </summary>
	private void GhostSetDefault()
	{
		GhostAnimation.transform.localPosition = GhostDefaultLocalPosition;
		exSprite sprite = GhostAnimation.transform.GetComponent<exSprite>();
		// White with alpha 0 hides the ghost sprite; its child sprite CoffinGhost is hidden the
		// same way.
		sprite.color = new Color(1,1,1,0);
		sprite = GhostAnimation.transform.FindChild("CoffinGhost").transform.GetComponent<exSprite>();
		sprite.color = new Color(1,1,1,0);
	}
	#endregion
}
