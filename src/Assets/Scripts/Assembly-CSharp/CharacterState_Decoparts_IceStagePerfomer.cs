/*
 * Drives one character through an ice stage performance, from queueing at a wait point to walking
 * off the stage. DecopartsRoutine registers the character with the stage, then runs _Wait and
 * _Performance in turn, repeating while an encore is requested. The stage and the other performers
 * steer this state from outside through StartPerformance, Encore, NotifyLeave and
 * AbortPerformance, and read PerformerState to keep everyone in step. A tumble in _MoveOnStage
 * marks the performer's slot in wipeouted, and from then on that run uses the wipeout action
 * lists, skips the jumps and may drop out. OnDecopartsMoving and OnFinished undo the shared stage
 * effects, music and mic stand when the state is left early.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_IceStagePerfomer:CharacterState_DecopartsBase
{
    private IceStage			IceStage;
    private IceStage.RoutineParam	param;
    private IceStage.Performer		performer;
    private IceStage.Performance	performance;


    /// <summary>
    /// Set by other code to end this performance; the wait loop in _Performance, the action loop
    /// and each animation loop check it every frame.
    /// </summary>
    public bool				AbortPerformance;
    public enum ad{
        Wait				= (1<<0),
        StartPerformance	= (1<<1),
        StandBy				= (1<<2),
        NowPerformance		= (1<<3),
        EndPerformance		= (1<<4),
        Move				= (1<<5),
        Abort				= (1<<6),
        /// <summary>
        /// Done is the union of the StartPerformance, StandBy, NowPerformance and EndPerformance
        /// bits, so one mask test can cover every state after the stage has given the start signal.
        /// </summary>
        Done				= StartPerformance | StandBy | NowPerformance | EndPerformance,
    }
    /// <summary>
    /// Indexed by performer.index, so a stage with more than 10 performer slots would overrun it.
    /// An entry is true once that slot's performer has wiped out on the way in.
    /// </summary>
    private bool[]			wipeouted = new bool[10];
    /// <summary>
    /// Non-null once NotifyLeave has been called; _Performance then plays the sad exit and watches
    /// this character while it leaves.
    /// </summary>
    private Character		leaveChara;
    /// <summary>
    /// Set by Encore while a performance runs, and cleared when the next _Performance starts;
    /// DecopartsRoutine reads it to decide whether to loop again.
    /// </summary>
    private bool			encore;

    public CharacterState_Decoparts_IceStagePerfomer( Character chara,CharacterAnimeManager anime ):
        base( chara , anime , CharacterState.Decoparts_IceStagePerfomer )
    {
    }
    protected override System.Collections.IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        //
        //デバッグしている時に、いつの間にかwipeouted[..]が勝手にTrueになっているバグを発見しました
        //原因不明であるため、応急処置としてここでFalseに戻します。
        //
        for(int i=0;i<wipeouted.Length;i++)
            wipeouted[i]=false;

        // IceStage is only assigned in DecopartsRoutine, so it can still be null if the character
        // is moved before the routine has run.
        if( IceStage!=null )
        {
            IceStage.StopIceStageBGM();
            IceStage.endEffectInterval();
        }

        _InactiveMicstand();
        PlayAngryOrHeartBrokenAnimeAsync();	// 不機嫌になる
        yield return null;

        RunAsyncAndBlockedResume(	base.OnDecopartsMoving()						);	// ビジュアルを集客センサに戻す
        yield return null;
    }

    /// <summary>
    /// Always sets QuitState and releases the performer slot. It can run without OnDecopartsMoving
    /// having run first, so it repeats the shadow and wipeout reset itself.
    /// </summary>
    public override void OnFinished()
    {
        RestoreShadow();

        //強制的に退場しているので、たまにOnDecopartsMovingが起動されないことが有るそうです。
        QuitState=true;
        for(int i=0;i<wipeouted.Length;i++)
            wipeouted[i]=false;

        if( IceStage!=null )
        {
            IceStage.endEffectInterval();
            _Release();
        }

        base.OnFinished();
    }

    public ad				PerformerState{get;private set;}

    // 開始指示
    public void StartPerformance( IceStage.Performance performance )
    {
        this.performance	= performance;
        PerformerState		= ad.StartPerformance;
    }

    //途中で故障や不慮の事故などが生じて、演奏を抜けなければならない状況になった
    public void NotifyLeave(CharacterState_Decoparts_IceStagePerfomer target)
    {
        leaveChara			= target.character;
    }

    public bool QuitState { get; private set; }
    

    /// <summary>
    /// 満員なら退散する
    /// </summary>
    private void _CheckFull()
    {
        if( !IceStage.FullPerformer(performer) )		return;	// 表演可能

        if( !RequestingAbort() )				// 外部から呼ばれていないならば
        {
            ChangeState( CharacterState.GotoDecoparts,new CharacterState_GotoDecoparts.aa(objManager) );
            QuitCurrentState();
        }
    }

    protected override System.Collections.IEnumerator DecopartsRoutine( object param_,bool resumed )
    {
        IceStage				= (IceStage)decoparts;
        param					= (IceStage.RoutineParam)param_;

        PerformerState			= ad.Wait;

        // A null return means the wait area filled up before the character could claim a slot.
        performer				= IceStage.AssignPerformer( character , this );
        if( performer==null )
        {
            //待ち場所が満員になっていたのとすれ違った。立ち去る、
            if( !RequestingAbort() )
            {
                ChangeState( CharacterState.GotoDecoparts,new CharacterState_GotoDecoparts.aa(objManager) );
                yield return null;
            }
            QuitCurrentState();
            yield return null;
        }
        // Each pass waits for the start signal, performs, and on an encore walks the repeat route
        // back to the wait point. The loop only goes on while encore is set and no abort has been
        // requested.
        do{
            RunAsyncAndBlockedResume(	_Wait()									);	// 演奏許可がおりるまで待機。
            yield return null;
            RunAsyncAndBlockedResume(	_Performance()							);	// 演奏許可がおりたら演奏する。

            yield return null;

            if( encore )
            {	///アンコールを受けて、行ったり来たりする。
                GotoRunningLinerNoNormalize( TransformPoint(IceStage.perfomerRepeatRoute) );						yield return null;
                GotoRunningLinerNoNormalize( IceStage.GetPerformerWaitPoint(performer) );							yield return null;
                PlayAnimeAsync(CharaAnime.FarmCare);																	yield return null;
            }
            _CheckFull();																			        			yield return null;
        }while(encore && !RequestingAbort() );
    }

    // アンコールの開始
    // _performceは終了時にEncoreフラグを見て延長する
    public void Encore()
    {
        encore					= true;
    }


    // 演奏の実態。
    private System.Collections.IEnumerator	_Performance()
    {
        encore					= false;
        int						performerIndex	= performer.index;
        wipeouted[performerIndex]=false;

        RunAsyncAndBlockedResume(	_MoveOnStage( IceStage.perfomerInRoute[performerIndex] )					);	// ステージの上を移動する
        yield return null;



        // A performer who wiped out was already put back at its start in _MoveOnStage, so it does
        // not walk to its start point.
        if( !wipeouted[performerIndex] )
        {
            GotoRunningLinerNoNormalize( TransformPoint(performance.startPoint[performerIndex]) );					// 演奏地点に向かう
            yield return null;
        }

        SetLookDirection( IceStage.GetVisitorCenter() );

        bool						visitorIsLeft	= Character.IsLeft(character.Direction);	// 観客から見て右か左か

        PlayLoop(					CharaAnime.Wait );
        PerformerState				= ad.StandBy;																// 自分は演奏開始準備OK状態

        // Set once this performer is on standby.
        IceStage.EntryPerformer		= false;																	// アイススケートステージへの新規参加許可だす
        _ActiveMicstand();

        while( !IceStage.IsAllStandby() && !RequestingAbort() && leaveChara==null && !AbortPerformance)			yield return null;	// 他のキャラの準備完了を待つ

        yield return null;

        // 照明演出
        WaitAsync(					1f );
        yield return null;

        bool						isSinger	= IceStage.IsSinger( performer );
        int							actionIndex	= 0;
        // Starts at -1 so that the first time the first-actions list runs out it becomes 0, and
        // loopCount less than performance.loopCount picks the loop list.
        int							loopCount	= -1;
        List<IceStage.PerformerAction>		actions		= wipeouted[performerIndex]?performance.wipeoutFirstActions:isSinger?performance.singerFirstActions:performance.firstActions;

        //ボーカル参加の場合に、スタートポイントがひとつしかないので、スルー
        if( wipeouted[performerIndex] && 1==performance.startPoint.Length )
        {
            _Release();
            IceStage.NotifyLeave(this);
            QuitCurrentState();
            AbortPerformance	= true;
            yield break;
        }


        if( !wipeouted[performerIndex] || performance.startPoint.Length>1)
        {
            IceStage.PlayIceStageBGM();
            if(performance.isSnowing)	IceStage.startEffectInterval();

        }

        PerformerState				= ad.NowPerformance;
        while(true)
        {
            //離脱許可がおりていると
            if( leaveChara!=null || AbortPerformance || RequestingAbort())
            {
                if(RequestingAbort())	IceStage.NotifyLeave(this);
                IceStage.StopIceStageBGM();
                AbortPerformance			= true;

                //ボーカルと故障してたら、しょんぼり演奏
                if( leaveChara!=null )
                {
                    PlayLoop(	CharaAnime.Heartbroken2	);
                    float	time=0f;
                    while( time<5.0f && !RequestingAbort())
                    {
                        time+=Time.deltaTime;
                        SetLookDirection(	leaveChara.transform.localPosition	);	// 故障したボーカルを見つめる
                    	yield return null;
                    }
                }

                _InactiveMicstand();

                if( !RequestingAbort() )
                {
                    // A normal leave plays the heartbroken animation and walks the exit route.
                    // Each leg lasts distance divided by WalkSpeed, so a 2-unit leg at speed 4
                    // takes 0.5 s. Under an abort request, the else branch runs along the same
                    // points without these animations.
                    PlayAnimeAsync(		CharaAnime.Heartbroken , 5+performerIndex);	// 退場が許可されたので、ハートブロークンアニメになる
                    yield return null;
                    foreach(IceStage.RoutePoint rp in IceStage.perfomerOutRoute[performerIndex].routes )
                    {
                        Vector3 p	= TransformPoint(rp.routePosition);

                        SetLookDirection(	p );
                        PlayLoop(			CharaAnime.HeartbrokenWalk );
                        Vector2 a	= p-GetPosition();
                        float time	= a.magnitude / character.WalkSpeed;

                        if( rp.isjumpMove )
                        {
                            PlayJumpMotionAsync(	p , DEFAULT_JUMP_SPEED , DEFAULT_JUMP_HEIGHT );
                        }
                        else
                        {
                            MoveLinearAsyncWithTime(p,time);
                        }
                        yield return null;
                    }
                }
                else
                    foreach(IceStage.RoutePoint rp in IceStage.perfomerOutRoute[performerIndex].routes )
                    {
                        Vector3 p	= decoparts.TransformPoint(rp.routePosition);

                        SetLookDirection(	p );

                        if( rp.isjumpMove )
                        {
                            PlayJumpMotionAsync(	p , DEFAULT_JUMP_SPEED , DEFAULT_JUMP_HEIGHT );
                        }
                        else
                        {
                            GotoRunningLinerNoNormalize(p);
                        }
                        yield return null;
                    }

                QuitCurrentState();
                yield return null;
                break;
            }

            IceStage.PerformerAction	action		= actions[actionIndex];
            // The XOR mirrors the facing: a left action for a performer whose visitors are on the
            // left comes out as not-left.
            character.SetLeftOrRight(				visitorIsLeft ^ action.left );							// 向きをキャラ視点で設定、観客が左から右の場合はここの設定を逆転させる

            Vector3		basePosition				= character.transform.localPosition;
            float		oneLoopTime					= animeManager.GetAnimeLength( action.anime );
            // Movement and jumps are interpolated over every loop of the action, not over one
            // loop. For example, 3 loops of a 0.5 s animation give totalTime 1.5 s, and timeRatio
            // is about 0.33 after the first loop.
            float		totalTime					= Mathf.Max(1,action.loopCount) * oneLoopTime;
            float		currentTime					= 0.0f;

            if( action.withMove )
            {
                SetLookDirection(	IceStage.TransformPoint(action.moveTo) );								// 先に設定しておくと奥を歩いているように見える
            }
        
            for(int loop =  Mathf.Max(1,action.loopCount);loop>0 && !RequestingAbort() && leaveChara==null && !AbortPerformance; loop-- )
            {
                RestoreShadow();

                // Plain actions only wait for the animation. Moving or jumping actions are driven
                // frame by frame from basePosition.
                if( !(action.withJump) && !(action.withMove) )
                {	// 単純な演奏

                    PlayAnimeAsync(		action.anime );
                    yield return null;

                }
                else
                {
                    animeManager.Play(	action.anime );

                    for(float time=0;time<oneLoopTime && !RequestingAbort() && leaveChara==null && !AbortPerformance; time+=Time.deltaTime )
                    {
                        currentTime						+= Time.deltaTime;
                        float		timeRatio			= Mathf.Clamp01( 
                                                                currentTime/totalTime);	// 一連の行動の移動割合


                        //ジャンプさせるかどうかの時間を調整
                        Vector3		jumpPos				= Vector3.zero;
                        if( action.withJump )
                        {
                            HideShadow();
                            jumpPos.y					= calcHeight( action.a,action.q,timeRatio );
                        }

                        Vector3		movePos				= basePosition;
                        if( action.withMove )
                        {
                            movePos						= Vector3.Lerp(	basePosition , IceStage.TransformPoint(action.moveTo) , timeRatio );
                        }

                        // Position is rebuilt each frame from the fixed basePosition plus the jump
                        // offset, so the height offset does not add up from one frame to the next.
                        character.transform.localPosition	= movePos+jumpPos;
                        yield return null;
                    }

                }

            }

            // Advances to the next action. When a list is used up, loopCount picks the next list
            // by comparing with performance.loopCount: less picks the loop list, equal picks the
            // last list, greater ends the performance.
            if(++actionIndex==actions.Count)
            {
                loopCount++;
                actionIndex					= 0;

                if(loopCount<performance.loopCount)
                    actions					= wipeouted[performerIndex]?performance.wipeoutLoopActions:isSinger?performance.singerLoopActions		:performance.loopActions;
                else if(loopCount==performance.loopCount)
                    actions					= wipeouted[performerIndex]?performance.wipeoutLastActions:isSinger?performance.singerLastActions		:performance.lastActions;
                else
                {	// もうおわり

                    IceStage.StopIceStageBGM();
                    if(performance.isSnowing)	IceStage.endEffectInterval();
                
                    PerformerState			= ad.EndPerformance;

                    PlayAnimeAsync(	CharaAnime.Wait);														yield return null;
                    _InactiveMicstand();

                    // The wait animation length grows with performerIndex, so performers leave one
                    // after another. If no visitors remain, the performer looks at another
                    // performer and plays GladMute2 instead.
                    if(IceStage.GetVisitors()>0){
                        PlayAnimeAsync(	CharaAnime.Wait,2 + (int)performerIndex);
                        yield return null;

                    }else{	// 観客がいなくなっていたら
                        _LookAtherPerformer();
                        PlayAnimeAsync(	CharaAnime.GladMute2,5);
                        yield return null;
                    }

                    foreach(IceStage.RoutePoint rp in IceStage.perfomerOutRoute[performerIndex].routes )
                    {
                        Vector3	p		= decoparts.TransformPoint(rp.routePosition);

                        SetLookDirection(	p );

                        // Performers who wiped out run the jump legs of the exit route instead of
                        // jumping.
                        if( rp.isjumpMove && !wipeouted[performerIndex])
                        {
                            PlayJumpMotionAsync(	p , DEFAULT_JUMP_SPEED , DEFAULT_JUMP_HEIGHT );
                        }
                        else
                        {
                            GotoRunningLinerNoNormalize(p);
                        }
                        yield return null;
                    }
                    
                    GotoRunningLinerNoNormalize(TransformPoint(IceStage.perfomerLastPoint[performerIndex]));	yield return null;


                    if(!encore && IceStage.GetVisitors()>0)
                    {
                        // Random.Range with ints never returns 100, so each reaction has a 50 of
                        // 100 chance.
                        if(UnityEngine.Random.Range(0,100)<50)
                        {
                            PlayAnimeAsync(	CharaAnime.FarmCare);													yield return null;
                        }else {
                            PlayAnimeAsync(	CharaAnime.Glad,3);														yield return null;
                        }
                    }
                    break;
                }
            }
            yield return null;
        }
        PerformerState				= ad.EndPerformance;

    }


    // 演奏開始まで待つ
    private System.Collections.IEnumerator	_Wait()
    {
        PerformerState						= ad.Wait;
        SetLookDirection(						IceStage.GetVisitorCenter() );
        animeManager.PlayLoop(					CharaAnime.Wait );
        float		actionInterval			= 5.0f;
        float		actionTimer				= 0;

        float		waitLimit				= 30.0f;

        while( !RequestingAbort() && PerformerState == ad.Wait && (waitLimit>0f || IceStage.ExistVisitor()) )
        {
            float		dt					= Time.deltaTime;
            actionTimer						+= dt;		// ５秒でアクションをはさみ
            waitLimit						-= dt;
            // PerformerState is set to Move for the length of this pass and set back to Wait only
            // if nothing changed it. A StartPerformance call that comes during a yield overwrites
            // Move, so the loop test sees a state other than Wait and exits.
            PerformerState					= ad.Move;
            if( actionTimer>actionInterval )
            {
                PlayAnimeAsync(	CharaAnime.SurpriseMute );
                yield return null;
                PlayLoop(		CharaAnime.Wait );
                actionTimer					-= actionInterval;
            }

            //自分の所定位置が変わったら再度移動する。
            Vector3				waitPoint	=	IceStage.GetPerformerWaitPoint( performer );
            // The wait point can move while the character waits, so a gap of more than 0.1 units
            // (0.01 squared) makes the character walk there again.
            if( (GetPosition()-waitPoint).sqrMagnitude>0.01f )
            {
                GotoWalkLiner(	 waitPoint );			yield return null;
                PlayLoop(		CharaAnime.Wait );

            }
            if( PerformerState==ad.Move )	PerformerState	= ad.Wait;

            _CheckFull();															// 他に演奏者がいて、満員になったら消えるか待ち場所へ行く。
            SetLookDirection(						IceStage.GetVisitorCenter() );

            yield return null;
        }

        // Reached when the loop exits because of an abort or the timeout. A start signal also ends
        // the loop but does not enter this branch, and _Performance then runs.
        if( RequestingAbort() || (waitLimit<0f && !IceStage.ExistVisitor()) )
        {	// お役御免になったのか、預かり時間がすぎたのか。
            PerformerState						= ad.Abort;
            _Release();
        
            if( RequestingAbort() )
            {
                PlayAngryOrHeartBrokenAnimeAsync();												 yield return null;
                
            }else{
                PlayAnimeAsync(	CharaAnime.Heartbroken ,5 );												 yield return null;
            }

            QuitCurrentState();
            yield return null;
        }
    }

    // ステージ上を動く
    private System.Collections.IEnumerator _MoveOnStage( IceStage.Route perfomerInRoute)
    {
        Vector3		startPos				= character.transform.localPosition;
        // startPos is where the character was before the route, moved by a small fixed offset; a
        // wipeout slides the character back toward this spot.
        startPos += new Vector3(-0.1f,-0.1f,-1.01f);

        foreach(IceStage.RoutePoint rp in perfomerInRoute.routes )
        {
            Vector3	p						= decoparts.TransformPoint(					rp.routePosition );
            SetLookDirection(														p );

            if( rp.isjumpMove )
            {
                PlayJumpMotionAsync( p , DEFAULT_JUMP_SPEED , DEFAULT_JUMP_HEIGHT );	yield return null;

                if(UnityEngine.Random.Range(0,99) < IceStage.tumbleProb ){
                    animeManager.PlayLoop(	CharaAnime.Run );

                    // Keeps the run animation going for one second before deciding on a wipeout.
                    for(float t=0;t<1.0f;t+=Time.deltaTime) yield return null;

                    if(UnityEngine.Random.Range(0,99) < IceStage.wipeoutProb)
                    {    
                        wipeouted[performer.index]=true;

                        animeManager.PlayLoop(	CharaAnime.Tumble );
                        float	maxTime = animeManager.GetAnimeLength( CharaAnime.Tumble );
                        for(float t=0;t<maxTime;t+=Time.deltaTime){
                            character.transform.localPosition = Vector3.Lerp(p, startPos,Mathf.Clamp01(t/maxTime));
                            yield return null;
                        }

                        startPos.z -= -1.02f;
                        SetPosition(startPos);

                        PlayAngryOrHeartBrokenAnimeAsync();												yield return null;
                    }else{
                        PlayAnimeAsync(		CharaAnime.Tumble );											yield return null;
                        PlayAngryOrHeartBrokenAnimeAsync();												yield return null;
                    }

                }

            }
            else
            {
                GotoRunningLinerNoNormalize(	p );																yield return null;
            }
        }
    }

    // 演奏位置から待機場所へ回収される
    private void _Release()
    {
        if( performer!=null && IceStage!=null )
            IceStage.ReleasePerformer( performer );
    }

    private GameObject				micstand;
    private void					_ActiveMicstand()
    {
        micstand			= IceStage.SetActiveMicstand( performer );
    }
    private void					_InactiveMicstand()
    {
        // The null check means a second call does nothing, so the state can hide the mic stand
        // from several exit paths.
        if( micstand==null )		return;

        IceStage.SetInactiveMicstand( micstand );
        micstand			= null;
    }
    // 他の演奏者をみる
    private void	_LookAtherPerformer()
    {
        List<IceStage.Performer>	performers	= IceStage.GetPerformers();
        if( performers.Count<=1 )	return;

        // 何回か試行してみる
        for(int n=0;n<5;n++ )
        {
            IceStage.Performer		other		= performers[UnityEngine.Random.Range(0,performers.Count) ];
            if( other==performer )			continue;									// 自分だった

            if( other!=null && other.chara!=null )
                SetLookDirection(		other.chara.transform.localPosition );

            break;
        }
    }

    private void	_PlaySing()
    {
        SoundManager			soundManager		= EL_Singleton<SoundManager>.GetInstance();
        // Starts the vocal effect only if it is not playing already, so calling this every frame
        // does not stack copies.
        if( !soundManager.IsPlayingSE(SoundManager.SE.Vocal) )
            soundManager.Play(SoundManager.SE.Vocal);
    }


    /// <summary>
    /// 高さ算出
    /// a……重力の大きさ
    /// q……ジャンプ直後の垂直方向速度
    /// </summary>
    private float calcHeight( float a , float q , float t )
    {
        if( a<=0f || q<=0f )	return 0;

        //上方向投射最大到達時刻
        float			time_max	= (float)Mathf.Sqrt( q/a );

        float			time_curve	= 2.0f*time_max*t;
        float			height		= -a * Mathf.Pow(time_curve-time_max, 2) + q;

        return			height;
    }

    private void	_Log( string str )
    {
        Debug.Log( str );
    }
}
