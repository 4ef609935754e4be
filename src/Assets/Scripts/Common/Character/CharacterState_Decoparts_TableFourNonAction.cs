/*
 * Runs a plain sit at a four-seat table decoration: the character walks to the seat's start point,
 * faces along the approach and sits for a random time between m_Table.minSitTime and maxSitTime.
 * It then stands and leaves for the entry point. The table and param fields are cached by
 * DecopartsRoutine and released through m_Table.Finish when the state ends or the decoration is
 * moved.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// House表面座る
/// </summary>
public class CharacterState_Decoparts_TableFourNonAction : CharacterState_DecopartsBase
{
    const int SEATCOUNT = 4;

    private TableFourNonAction m_Table;
    private TableFourNonAction.RoutineParam m_Param;

    public CharacterState_Decoparts_TableFourNonAction(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_TableFourNonAction)
    {
    }

    public override void OnFinished()
    {
        // m_Table is null until DecopartsRoutine has run, so the seat is released only if the
        // routine started.
        if (m_Table != null)
        {
            m_Table.Finish(m_Param);
        }

        base.OnFinished();
    }

    //外部で移動を行うことになっても、不自然にならないよう調整
    protected override IEnumerator OnDecopartsMoving()
    {
        // OnDecopartsMoving has no yield, so this Finish call runs as soon as the method is
        // called, and m_Table must already be set.
        m_Table.Finish(m_Param);

        return base.OnDecopartsMoving();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Param = (TableFourNonAction.RoutineParam)param_;
        m_Table = (TableFourNonAction)decoparts;

        //移動位置に移動して、アニメーションに入る
        KeepGotoNoNormalize(m_Param.sitStartPoint);
        yield return null;

        //参加者に対して向きを調整
        character.Direction = character.GetDirectionByVector(m_Param.sitStartPoint - m_Param.sitPoint);

        PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_Param.sitPoint, m_Table.sittingTime);
        yield return null;

        SetLookDirection(m_Param.lookPoint);
        //座っている時間
        PlayLoop(CharaAnime.Sit2);
        float sitTime = UnityEngine.Random.Range(m_Table.minSitTime, m_Table.maxSitTime);
        WaitForSecondWithRequestingAbort(sitTime);
        yield return null;

        //座った位置に向けて帰る
        SetLookDirection(m_Param.sitStartPoint);
        PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_Param.sitStartPoint, m_Table.sittingTime);
        yield return null;

        GotoRunningOrWalkNoNormalizeIfAbort(m_Param.entryPoint);
        yield return null;
    }
}
