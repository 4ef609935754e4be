/*
 * Drives a character through a drum performance on a DrumSet decoration. It walks to a waiting
 * point, slides onto the seat, plays a random number of passes over the configured drum actions,
 * then gets up and walks to the exit point. DecopartsRoutine stores the param and the four
 * positions in fields because other members read them. The abort coroutine registered in the
 * constructor walks back to m_EntoryPos. OnFinished uses m_Param.useMask and m_Decoparts to finish
 * the set and stop its sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ドラムセットと挨拶
/// </summary>
public class CharacterState_Decoparts_Drum : CharacterState_DecopartsBase {
    /// <summary>
    /// パラメータ
    /// </summary>
    private DrumSet.RoutineParam m_Param;

    /// <summary>
    /// 装飾物
    /// </summary>
    private DrumSet m_Decoparts;

    /// <summary>
    /// 入場座標
    /// </summary>
    private Vector3? m_EntoryPos;

    /// <summary>
    /// 待機座標
    /// </summary>
    private Vector3 m_WayPos = Vector3.zero;

    /// <summary>
    /// 座り座標
    /// </summary>
    private Vector3 m_SitPos = Vector3.zero;

    /// <summary>
    /// 退場座標
    /// </summary>
    private Vector3 m_ExitPos = Vector3.zero;

    /// <summary>
    /// ステートのコンストラクタ
    /// </summary>
    public CharacterState_Decoparts_Drum( Character chara, CharacterAnimeManager anime )
        : base( chara, anime, CharacterState.Decoparts_Drum ) {
        // Registers _Abort to run when RequestingAbort holds; _Abort depends on m_EntoryPos, which
        // only DecopartsRoutine sets.
        RegisterInterrupt( this.RequestingAbort, this._Abort );
    }

    //------------------------------------------------------------------------
    //	中断関数
    //------------------------------------------------------------------------
    private IEnumerator _Abort() {
        // m_EntoryPos is nullable, so an abort that arrives before DecopartsRoutine has computed
        // the positions ends at once instead of walking to a default point.
        if( !m_EntoryPos.HasValue ) {
            yield break;
        }
        GotoWalkLinerNoNormalize( m_EntoryPos.Value );
        yield return null;
        QuitCurrentState();
        yield return null;
    }
    //------------------------------------------------------------------------
    //	終了時の後処理
    //------------------------------------------------------------------------
    public override void OnFinished() {
        base.OnFinished();
        // Runs only once DecopartsRoutine has stored the set. It releases the slot given by
        // m_Param.useMask and stops any drum sound started by PlaySound.
        if( m_Decoparts != null ) {
            m_Decoparts.Finish( m_Param.useMask );
            m_Decoparts.StopSound();
        }
    }

    //------------------------------------------------------------------------
    //	移動先装飾物Rootコルーチン
    //------------------------------------------------------------------------
    protected override IEnumerator OnDecopartsMoving() {
        // Places the character at the set's entry point before the base moving routine runs; this
        // is the same offset DecopartsRoutine stores in m_EntoryPos.
        if( m_Param != null ) {
            var basePosition = decoparts.transform.localPosition;
            SetPosition( basePosition + m_Param.entryPoint );
        }
        if( decoparts != null ) {
            ( (DrumSet)decoparts ).StopSound();
        }

        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
        yield return null;
    }

    //------------------------------------------------------------------------
    // 任意装飾物ステートルーチン
    //------------------------------------------------------------------------
    protected override IEnumerator DecopartsRoutine( object param_, bool resumed ) {
        m_Param    = (DrumSet.RoutineParam)param_;
        m_Decoparts = (DrumSet)decoparts;

        // Every point is an offset from the set's local position, so the path follows the set
        // wherever it stands.
        var basePosition = decoparts.transform.localPosition;
        m_EntoryPos      = basePosition + m_Param.entryPoint;
        m_WayPos         = basePosition + m_Param.wayPoint;
        m_SitPos         = basePosition + m_Param.sitPoint;
        m_ExitPos        = basePosition + m_Param.exitPoint;
        character.SetFront();
        // Facing on the way in is the inverse of the set's IsTurned flag. Once seated it switches
        // to the plain flag, and on standing up it flips back again.
        character.SetLeftOrRight( !decoparts.IsTurned() );

        KeepGotoNoNormalize( m_WayPos );
        yield return null;

        animeManager.Play( CharaAnime.Sitdown );
        {
            // Slides from m_WayPos to m_SitPos over sitDownTime seconds. For example, 0.5 s at 60
            // fps takes about 30 frames, and the last step may push now/time past 1, which
            // Vector3.Lerp clamps so the character ends on m_SitPos. A sitDownTime of 0 skips the
            // slide and leaves the character at m_WayPos.
            float now = 0;
            float time = m_Param.sitDownTime;
            while( now < time ) {
                now += Time.deltaTime;
                SetPosition( Vector3.Lerp( m_WayPos, m_SitPos, now / time ) );
                yield return null;
            }
        }
        character.SetFront();
        character.SetLeftOrRight( decoparts.IsTurned() );
        animeManager.PlayLoop( CharaAnime.DrumSet_Pause );

        {
            float now = 0;
            // The character holds the looping pause pose for waitStartTime seconds before drumming
            // starts.
            float time = m_Param.waitStartTime;
            while( now < time ) {
                now += Time.deltaTime;
                yield return null;
            }
        }

        List<DrumSet.DrumAction> actions = m_Param.m_DrumAction;
        // Integer Random.Range excludes its upper bound, hence the +1: minActionCount 2 and
        // maxActionCount 3 give 2 or 3 passes. The same count is handed to PlaySound.
        int roopCount = UnityEngine.Random.Range( m_Param.minActionCount, m_Param.maxActionCount + 1 );
        m_Decoparts.PlaySound( roopCount );
        // The outer for has the inner for as its only body, so each pass plays every action in
        // list order; for example, 3 passes over 4 actions play 12 actions.
        for( int rc = 0; rc < roopCount; ++rc )
        for( int ac = 0; ac < actions.Count; ++ac ) {
            var anime = CharaAnime.None;
            // Only CloseHighHat, Flam and OpenHighHat strike the bass, and OpenHighHat also fires
            // OpenShot. A state not listed here leaves anime as CharaAnime.None.
            switch( actions[ac].state ) {
            case DrumSet.DrumState.CloseHighHat:
                anime = CharaAnime.DrumSet_HH;
                m_Decoparts.BlowBass();
                break;
            case DrumSet.DrumState.HighHatSnare:
                anime = CharaAnime.DrumSet_HHSN;
                break;
            case DrumSet.DrumState.Move:
                anime = CharaAnime.DrumSet_Move;
                break;
            case DrumSet.DrumState.Fill:
                anime = CharaAnime.DrumSet_Fill;
                break;
            case DrumSet.DrumState.Flam:
                anime = CharaAnime.DrumSet_Flam;
                m_Decoparts.BlowBass();
                break;
            case DrumSet.DrumState.OpenHighHat:
                anime = CharaAnime.DrumSet_HH;
                m_Decoparts.BlowBass();
                m_Decoparts.OpenShot();
                break;
            }
            Debug.Log( "[" + ac + "] " + anime );
            animeManager.PlayLoop( anime );
            float now = 0;
            // Each action loops its animation for its own time value, then waits one extra frame
            // before the next action.
            float limit = actions[ac].time;
            while( now < limit ) {
                now += Time.deltaTime;
                yield return null;
            }
            yield return null;
        }

        // After the last pass the pause pose returns and is held for waitEndTime seconds.
        animeManager.PlayLoop( CharaAnime.DrumSet_Pause );
        yield return null;

        {
            float now = 0;
            float time = m_Param.waitEndTime;
            while( now < time ) {
                now += Time.deltaTime;
                yield return null;
            }
        }

        character.SetFront();
        character.SetLeftOrRight( !decoparts.IsTurned() );
        animeManager.Play( CharaAnime.Situp );
        {
            float now = 0;
            float time = m_Param.sitUpTime;
            // Stand-up mirrors the sit-down slide, moving from m_SitPos back to m_WayPos over
            // sitUpTime seconds.
            while( now < time ) {
                now += Time.deltaTime;
                SetPosition( Vector3.Lerp( m_SitPos, m_WayPos, now / time ) );
                yield return null;
            }
        }

        PlayAnimeAsync( CharaAnime.FarmCare );
        yield return null;

        // The exit point is walked to from the waiting point, after the FarmCare animation.
        GotoWalkLinerNoNormalize( m_ExitPos );
        yield return null;
    }
}
