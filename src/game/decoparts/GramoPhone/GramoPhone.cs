/*
 * Lets cats use a gramophone, either one cat at a time or, with simultaneousUse, one per entry
 * point, tracked as bits in used. IsUsable reserves a free entry point near the character and
 * sends the shared sleep, crouch and listen points, with their rates, to the Decoparts_GramoPhone
 * state. Finish and OnMoving both clear the caller's bit, stop the wind-up animation and stop the
 * music. The animation helpers choose the normal or mirrored clip and sprite scale from
 * objManager.TurnFlag, and SpeakerAnimation is a coroutine that pulses the speaker sprite.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ねこが蓄音機を使うオブジェクト
/// </summary>
public class GramoPhone : DecopartsManager
{
    /// <summary>
    /// When false, the gramophone takes one cat at a time and any set bit in used blocks every
    /// entry. When true, each entry point has its own bit.
    /// </summary>
    [SerializeField]
    private bool simultaneousUse = false;
	/// <summary>
	/// 使う座標郡
	/// </summary>
	[SerializeField]
	Vector3[] m_EntryPoints;

    [SerializeField]
    Vector3 m_SleepPoint;
    [SerializeField]
    int     m_SleepRate = 30;

    [SerializeField]
    Vector3 m_CrouchPoint;
    [SerializeField]
    int     m_CrouchRate = 30;

    [SerializeField]
    Vector3 m_ListenPoint;
    [SerializeField]
    int     m_ListenRate = 40;

    /// <summary>
    /// スピーカー
    /// </summary>
    [SerializeField]
    exSprite m_GramoPhone;

    int     m_EnteringCount = 0;

    Animation m_GramoPhoneAnimation;

    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_GramoPhone;	// Characterのステート変更対象のステート

    int used = 0;

    public class RoutineParam
    {
        public Vector3      entryPoint;     //!< 入場座標
        public Vector3      sleepPoint;     //!< 眠るところ
        public Vector3      crouchPoint;    //!< ゼンマイ巻き座標
        public Vector3      listenPoint;    //!< 聞く座標
        public int          sleepRate;      //!< 眠る確率
        public int          crouchRate;     //!< ゼンマイ巻きを行う確率
        public int          listenRate;     //!< 音を聞く確率
        public int          useFlag;        //!< 占有フラグ
    };

    public override Vector3[]   GetEntryPoints() { return RevisionTurn(m_EntryPoints); }
	public override bool        IsBusy() { return used != 0; }    
    /// <summary>
    /// Under shared use it counts as full only when every entry bit is set; for example, two entry
    /// points need used == 0b11.
    /// </summary>
    public override bool        IsAllBusy() { return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << m_EntryPoints.Length) - 1); }
    public override bool        IsPlayingAnimation() { return simultaneousUse ? IsAllBusy() : IsBusy(); }
    public override bool        IsBusyByEntryPoint(int entryPointIndex) { if(simultaneousUse) { return (1 << entryPointIndex & used) != 0; } return used != 0; }

    protected override void		Awake()
    {
        base.Awake();

        m_GramoPhoneAnimation = gameObject.GetComponent<Animation>();

        used = 0;
    }
    
    /// <summary>
    /// 終了（入場規制を解除）
    /// </summary>
    public void Finish( int useFlag, bool isReauestingAbort )
	{
        // Releases this cat's bit and stops the wind-up animation and the music, even if another
        // cat still holds a bit under shared use.
        used &= ~useFlag;
        StopGramoPhoneAnimation();
        StopBGM();
	}

    #region ゼンマイ中断関係 20130417
    /// <summary>
    /// 移動して解除
    /// </summary>
    public void OnMoving(int useFlag)
    {
        used &= ~useFlag;
        StopGramoPhoneAnimation();
        StopBGM();
    }
    #endregion ゼンマイ中断関係 20130417
    
    #region 音楽再生に伴い、音楽再生停止とアニメーションの関数（20130219追加）
    /// <summary>
    /// 音楽再生
    /// </summary>
    public void PlayBGM()
    {
        base.PlayBGM();
    }

    /// <summary>
    /// 音楽再生停止
    /// </summary>
    public void StopBGM()
    {
        base.StopBGM();
    }

    protected override Param    IsUsable( Character chara )
	{
        // Exclusive mode refuses while anyone is inside; shared mode falls through to the per-bit
        // check below.
        if (!simultaneousUse && used != 0)
            return null;

        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        for( int i = 0; i < m_EntryPoints.Length; ++i )
		{			
			Vector3 entryPos = RevisionTurn( m_EntryPoints[i] );			
			int maskFlg = ( 1 << i );

            if ((maskFlg & used) != 0) { continue; }

            Vector3 diff = entryPos - pos;
            if (diff.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) { continue; }

            // Reserved before the param is built. The same bit is stored in useFlag so that Finish
            // or OnMoving can clear it.
            used |= maskFlg;

            RoutineParam param = new RoutineParam();
            param.entryPoint = RevisionTurn( m_EntryPoints [i] );
            param.sleepPoint = RevisionTurn( m_SleepPoint );
            param.crouchPoint = RevisionTurn(m_CrouchPoint);
            param.listenPoint = RevisionTurn(m_ListenPoint);
            param.sleepRate = m_SleepRate;
            param.crouchRate = m_CrouchRate;
            param.listenRate = m_ListenRate;
            param.useFlag = maskFlg;

            return CreateParam(changeState, param);
        }
        
        return null;
	}	

    /// <summary>
    /// スピーカーをパタパタさせる
    /// </summary>
    public IEnumerator SpeakerAnimation( float length )
    {
		// Pulses the first child exSprite for length seconds. Scale is 0.03 plus
		// 0.05·sin(2πf/0.33), a 0.33 s period: at f = 0.0825 s both axes reach 0.08, and at f =
		// 0.2475 s they reach -0.02. The last scale stays when the loop ends, and
		// SetGramoPhoneDafaultScale restores it.
		exSprite speaker = GetComponentInChildren<exSprite>();
		Vector2 offset = new Vector2( 0.03f, 0.03f );

		float f = 0.0f;
		float frequency = 0.33f;
		while( length > 0.0f )
		{
			length -= Time.deltaTime;
			f += Time.deltaTime;
			float delta = 0.05f * Mathf.Sin(2 * Mathf.PI * f / frequency);
			speaker.scale = offset + new Vector2(delta, delta);
			yield return null;
		}
    }

    /// <summary>
    /// ゼンマイアニメーション再生
    /// </summary>
    public void PlayGramoPhoneAnimation()
    {
        // TurnFlag picks the mirrored clip; IsPlayingGramoPhoneAnimation checks the flag in the
        // same way.
        if (objManager.TurnFlag)
        {
            m_GramoPhoneAnimation.Play("GramoPhone___turn");
        }
        else
        {
            m_GramoPhoneAnimation.Play("GramoPhone");
        }
    }

    /// <summary>
    /// ゼンマイアニメーション停止
    /// </summary>
    public void StopGramoPhoneAnimation()
    {
        // Stops whichever of the two clips is playing, then resets the scale in every case.
        if (m_GramoPhoneAnimation.IsPlaying("GramoPhone"))
        {
            m_GramoPhoneAnimation.Stop("GramoPhone");
        }
        else if (m_GramoPhoneAnimation.IsPlaying("GramoPhone___turn"))
        {
            m_GramoPhoneAnimation.Stop("GramoPhone___turn");
        }

        SetGramoPhoneDafaultScale();
    }

    public bool IsPlayingGramoPhoneAnimation()
    {
        // Only the clip that matches the current TurnFlag counts as playing.
        if (objManager.TurnFlag)
        {
            if (m_GramoPhoneAnimation.IsPlaying("GramoPhone___turn"))
            {
                return true;
            }
        }
        else
        {
            if (m_GramoPhoneAnimation.IsPlaying("GramoPhone"))
            {
                return true;
            }
        }

        return false;
    }

    public void SetGramoPhoneDafaultScale()
    {
        if (objManager.TurnFlag)
        {
            // Negative x mirrors the sprite while the part is turned.
            m_GramoPhone.scale = new Vector2(-0.03f, 0.03f);
        }
        else
        {
            m_GramoPhone.scale = new Vector2(0.03f, 0.03f);
        }
    }


	#endregion
}
