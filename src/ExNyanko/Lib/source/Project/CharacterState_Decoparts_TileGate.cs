/*
 * Walks a character through a tile gate: to the wait point, pausing until the gate is idle, then
 * onward while the gate opens and closes. Points are the gate's local position plus the parameter
 * offsets. The gate and parameter are cached for OnFinished and OnDecopartsMoving.
 */
using UnityEngine;

public class CharacterState_Decoparts_TileGate : CharacterState_DecopartsBase
{

    public CharacterState_Decoparts_TileGate(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_TileGate)
    {
        // nop
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (m_Decoparts != null)
        {
            m_Decoparts.Finish();
        }
    }

    protected override System.Collections.IEnumerator OnDecopartsMoving()
    {
        if (m_Decoparts != null)
        {
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            m_Decoparts.ResetDoor();
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        yield return null;
    }

    TileGate m_Decoparts;
    TileGate.RoutineParam m_Param;
    protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (TileGate)decoparts;
        m_Param     = (TileGate.RoutineParam)param_;

        var basePosition = decoparts.transform.localPosition;
        var fromPosition = basePosition + m_Param.entryPoint;
        var waitPosition = basePosition + m_Param.waitPoint;
        var toPosition   = basePosition + m_Param.exitPoint;

        // Faces RIGHT when the wait point is at a larger x than the entry point. The entry point
        // only drives this choice, since the walk starts from the current position.
        character.Direction = fromPosition.x < waitPosition.x ?
                              Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;

        GotoWalkLinerNoNormalize(waitPosition);
        yield return null;


        animeManager.Play(CharaAnime.Wait);
        // Holds the wait animation until the gate's current animation has finished.
        while (m_Decoparts.IsPlayingAnimation())
        {
            yield return null;
        }

        RunAsyncAndBlockedResume(m_Decoparts.PlayOpenDoorAnimation(), null, null);
        yield return null;

        // --後ろ足の演出用--  指定パーセントまで向かってポテポテ止まるのでとりあえずループをよくする
        GotoWalkLinerNoNormalize(Vector3.Lerp(waitPosition, toPosition, 0.7f));
        yield return null;

        RunAsyncAndBlockedResume(m_Decoparts.PlayCloseDoorAnimation(), null, null);
        yield return null;

        // --後ろ足の演出用-- 指定座標まで向かってポテポテ止まる
        GotoWalkLinerNoNormalize(toPosition);
        yield return null;
    }
}
