/*
 * Walks the character to the slope param's point and ends the routine.
 */
using System.Collections;
using System.Collections.Generic;
using ex2D;
using UnityEngine;

public class CharacterState_Decoparts_Slope : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_Slope(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_Slope)
    {
        // pass
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        var param = (Slope.RoutineParam)param_;
        GotoWalkLiner(param.point);

        yield return null;
    }
}
