/*
 * Moves a character across a tire decoration. With no running path it jumps to the end point,
 * sometimes stopping at a jump point for a random reaction. With a path it runs through each point
 * in turn and then to the end point. Both ways set ForceTryUseDcopartsFrame to 3 at the end.
 */
using UnityEngine;

public class CharacterState_Decoparts_Tire : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_Tire(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_Tire)
    {
        // nop
    }

    public override void OnFinished()
    {
        base.OnFinished();

        (decoparts as Tire).Finish();

        RestoreShadow();
    }

    protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        Tire.RoutineParam routineParam = (Tire.RoutineParam)param_;
        // A null path picks the jumping branch. An empty array takes the running branch with no
        // intermediate points.
        if (routineParam.runningPath == null)
        {
            SetLookDirection(routineParam.endPoint);

            // ランダムな動作
            if (Random.Range(0, 2) == 0)
            {
                // Half the time the character first jumps to the jump point and reacts there
                // before the final jump.
                PlayJumpMotionAsync(routineParam.jumpPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
                yield return null;

                // Values 0 to 49 play Wait, 50 to 69 Glad twice, and 70 to 99 FarmCare, so 50, 20
                // and 30 percent.
                int random = Random.Range(0, 100);
                if (random < 50)
                {
                    PlayAnimeAsync(CharaAnime.Wait, false);
                    yield return null;
                }
                else if (random < 70)
                {
                    PlayAnimeAsync(CharaAnime.Glad, 2, false);
                    yield return null;
                }
                else
                {
                    PlayAnimeAsync(CharaAnime.FarmCare, false);
                    yield return null;
                }

                PlayJumpMotionAsync(routineParam.endPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
                yield return null;
            }
            else
            {
                PlayJumpMotionAsync(routineParam.endPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
                yield return null;
            }
        }
        else
        {
            Vector3[] path = routineParam.runningPath;

            SetLookDirection(routineParam.endPoint);

            // 通り道での動作
            int runningPointIndex = 0;
            while (runningPointIndex < path.Length)
            {
                float length = (GetPosition() - path[runningPointIndex]).magnitude;
                // Duration is distance over running speed, so each leg keeps a constant pace; 3
                // units at speed 1.5 take 2 seconds. Distance is measured from the current
                // position each time.
                PlayAnimeAndMoveAsync(CharaAnime.Run, path[runningPointIndex], length / character.RunningSpeed);
                yield return null;
                ++runningPointIndex;
            }

            GotoRunningLinerNoNormalize(routineParam.endPoint);
            yield return null;
        }

        character.ForceTryUseDcopartsFrame = 3;
    }
}
