/*
 * Walks the character through a list of check points to its own work point, turns it to a set
 * facing, and then repeats a performance forever. The nested class h carries the route, the work
 * points indexed by extendCharacterId, the facing and the animation to repeat.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Funassyi : CharacterStateBase
{
    public class h
    {
        public ExtendBuildingObject extendBuildingObject;

        public int extendCharacterId;

        public Vector3[] toCheckPoints;

        public Vector3[] workPoints;

        public Vector3[] backCheckPoints;

        public Character.DIRECTION lookDirection;

        public CharaAnime charaAnime;
    }

    private h m_Param;

    public CharacterState_Funassyi(Character chara, CharacterAnimeManager anime) : 
        base(chara, anime, CharacterState.Funassyi, CharacterStateType.Free)
    {
    }

    public override IEnumerator Routine(object param_, bool resumed)
    {
        m_Param = (h)param_;
        SetPosition(NormalizePosition(GetPosition()));
        var _tmp = new List<Vector3>();
        _tmp.AddRange(m_Param.toCheckPoints);
        // Only the work point at extendCharacterId is appended, so that id must be a valid index
        // into workPoints.
        _tmp.Add(m_Param.workPoints[m_Param.extendCharacterId]);
        var path = _tmp.ToArray();
        for(int i=0;i<path.Length;i++) path[i] = NormalizePosition(path[i]);
        // On resume the character is placed at the end of the route instead of walking it.
        if (!resumed)
        {
            GotoRunningLiner (path);
            yield return null;
        }
        else 
        {
            SetPosition(path[path.Length-1]);

            // このarmatureの同期のため
            WaitAsync(UnityEngine.Random.value);
            yield return null;
        }
        // Only these four directions are handled; any other value keeps the current facing.
        switch (m_Param.lookDirection)
        {
            case Character.DIRECTION.Back:
                character.SetBack();
                character.SetLeft();
                break;
            case Character.DIRECTION.BackRight:
                character.SetBack();
                character.SetRight();
                break;
            case Character.DIRECTION.Left:
                character.SetFront();
                character.SetLeft();
                break;
            case Character.DIRECTION.Right:
                character.SetFront();
                character.SetRight();
                break;
        }

        while (true)
        {
            // Plays the chosen animation with a random value from 5 to 14 as its second argument
            // (the integer Random.Range excludes 15), then plays one head-banging animation.
            PlayAnimeAsync(m_Param.charaAnime,UnityEngine.Random.Range(5, 15));
            yield return null;
            PlayAnimeAsync(CharaAnime.FunassyiHeadBanging);
            yield return null;
            // 無限ループ
        }
    }
}
