/*
 * Seats the character at a piano and plays a looping piano sound effect with the BGM turned down.
 * Playback lasts up to 21 seconds, or less if an abort is requested. The character then stands and
 * walks back to the entry point. defaultPosition records that entry point so OnFinished can send
 * the character there, and playing marks the performance. OnDecopartsMoving clears playing and
 * finishes the piano before handing over to the base handling.
 */
using UnityEngine;

public class CharacterState_Decoparts_Piano : CharacterState_DecopartsBase
{
    /// <summary>
    /// Holds the entry point of the latest routine; it stays zero until DecopartsRoutine sets it.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_Piano(Character chara, CharacterAnimeManager anime) 
        : base(chara, anime, CharacterState.Decoparts_Piano) 
    {
    }
    
    /// <summary>
    /// Sends the character back to the recorded entry point before the base teardown, then releases
    /// the piano if it still exists.
    /// </summary>
    public override void OnFinished() 
    {
        base.GotoWalkLiner(this.defaultPosition);
        RestoreShadow();
        base.OnFinished();
        if(decoparts != null) ((Piano)decoparts).Finish();    
    }
    
    /// <summary>
    /// Runs when the deco part is moved mid-routine: it stops the performance flag and the piano
    /// first, then runs the base move handling through RunAsyncAndBlockedResume.
    /// </summary>
    protected override System.Collections.IEnumerator OnDecopartsMoving() 
    {
        playing = false;   
        if(decoparts != null) ((Piano)decoparts).Finish();    
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }    
    protected override System.Collections.IEnumerator DecopartsRoutine(System.Object param_, bool resumed) {
        var routineParam = (Piano.RoutineParam)param_;
        
        Vector3 basePosition = decoparts.transform.localPosition;
        Piano   piano = (Piano)decoparts;
        
        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 toPosition   = basePosition + routineParam.playPoint;
        this.defaultPosition = fromPosition;
        playing = true;
        
        var objectManager = routineParam.objectManager;
        
        // sitStartTimings is the fraction of the entry-to-play line at which the walk ends and the
        // sit-down slide begins.
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.sitStartTimings);
        KeepGotoNoNormalize(middlePosition);
        yield return null;

        //まずバックを見せる
        UpdateCharacterDivision(true);
            
        // Left is combined with Front when the play point is right of the entry, Right with Front
        // otherwise.
        Character.DIRECTION sitDirection = (     (fromPosition.x < toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right ) 
                                         | Character.DIRECTION.Front;
        character.Direction = sitDirection;

        //座る
        animeManager.Play(CharaAnime.Sitdown);
        float t    = 0;
        float time = routineParam.sitTime;
        while(t < time) {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
            yield return null;
        }
        // Sit plays once for a frame before the Piano loop takes over.
        animeManager.Play(CharaAnime.Sit);
        yield return null;
        
        //ループを流してピアノを邪魔しない
        animeManager.PlayLoop(CharaAnime.Piano);
        SetPosition(toPosition);
        
        //SE再生開始
        SoundManager.GetInstance().Play(SoundManager.SE.Piano , -1);
        //SE再生中はBGMの音をを下げる
        SoundManager.GetInstance().FadeToLowVolumeBGM(1f);
        
        float se_t    = 0;
        // The 21-second limit is fixed and independent of routineParam; an abort request ends the
        // wait on the next frame.
        while(se_t < 21f && RequestingAbort() == false)
        {
            se_t += Time.deltaTime;
            yield return null;
        }
        
        //中断されたらピアノのSEを止める
        if(RequestingAbort())
        {
            SoundManager.GetInstance().StopSE(SoundManager.SE.Piano);
        }
        
        //BGMの音量を下げるをやめる
        SoundManager.GetInstance().FadeToDefaultVolumeBGM(1f);
        
        SetLookDirectionLR(fromPosition, false);
        //立つ
        animeManager.Play(CharaAnime.Situp);
        float t_up    = 0;
        // Standing up reuses sitTime, so it lasts as long as sitting down.
        float time_up = routineParam.sitTime;
        while(t_up < time_up) {
            t_up += Time.deltaTime;
            SetPosition(Vector3.Lerp(toPosition , middlePosition , t_up / time_up));
            yield return null;
        }
        
        SetPosition(middlePosition);
        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
        playing = false;
        
    }
    
    // ピアノを弾くときだけキャラクターの方向を固定するのでそのための処理
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if(IsEnteringRoom)
        {
            character.SetBack();
            if(objManager.TurnFlag)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
        else
        {
            character.SetFront();
            if(objManager.TurnFlag)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
    }
}
