/*
 * Plays a character's visit to a Fountain2 decoration as a coroutine. The character jumps to a
 * starting move point, and at each non-exit point performs a weighted random sit, glad or touch
 * action. It then picks the next point by that point's weights, repeating until an exit point is
 * reached. Animation callbacks ask the fountain to spawn ripples at the character. The fountain
 * and routine param are stored in fields so OnFinished can hand the param back through
 * fountain.Finish.
 */
using System.Collections;
using System.Collections.Generic;
using ex2D;
using UnityEngine;

public class CharacterState_Decoparts_Fountain2 : CharacterState_DecopartsBase
{
	/// <summary>
	/// Kept so OnFinished can pass the same param back to the fountain.
	/// </summary>
	private Fountain2.RoutineParam param;

    /// <summary>
    /// Stays null until DecopartsRoutine runs, which is why OnFinished and the ripple callbacks
    /// check it.
    /// </summary>
    private Fountain2 fountain;

    public CharacterState_Decoparts_Fountain2(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_Fountain2)
    {
    }

    /// <summary>
    /// Move points are stored relative to the fountain and converted here before each jump.
    /// </summary>
    private Vector3 _TransformPoint(Vector3 p)
    {
        return fountain.TransformPoint(p);
    }

    public override void OnFinished()
    {
        if (fountain != null)
        {
            fountain.Finish(param);
        }

        base.OnFinished();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // The casts throw if the decoration or param is of another type.
        fountain = (Fountain2) decoparts;
        param = (Fountain2.RoutineParam) param_;
        Fountain2.MovePoint[] movePoints = fountain.movePoints;
        Fountain2.MovePoint movePoint = movePoints[param.movePointIndex];
        // The lambdas capture this state object and check fountain for null each time they fire.
        CharacterAnimeManager.CALLBACK_INFO[] touchCallback = new[]
        {
            new CharacterAnimeManager.CALLBACK_INFO(0, () => {
                if (fountain != null)
                {
                    fountain.CreateTouchRipple(character);
                }
            })
        };
        CharacterAnimeManager.CALLBACK_INFO[] frolicCallback = new[]
        {
            new CharacterAnimeManager.CALLBACK_INFO(0, () => {
                if (fountain != null)
                {
                    fountain.CreateFrolicRipple(character);
                }
            })
        };

        while (true)
        {
            Vector3 p = _TransformPoint(movePoint.point);
            SetLookDirection(p);
            PlayJumpMotionAsync(p, DEFAULT_JUMP_SPEED, 2f);
            yield return null;
            // No action is done at an exit point; the loop ends right after the jump to it.
            if (movePoint.exit)
            {
                break;
            }

            // While an abort is requested the action is skipped, but the character keeps hopping
            // from point to point until it reaches an exit.
            if (!RequestingAbort())
            {
                Fountain2.Action action = _GetRandomAction(movePoint);
                switch (action.type)
                {
                    case Fountain2.ActionType.Sit:
                        character.SetFront();
                        // Facing is chosen by which side of the fountain's x position the
                        // character is on.
                        character.SetLeftOrRight(GetPosition().x < fountain.transform.localPosition.x);
                        // Sitting moves by vectorParam1, and standing up moves back by the same
                        // offset, so the character ends where it started. The wait between is
                        // random in floatParam1..floatParam2.
                        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, GetPosition() + action.vectorParam1, -1f);
                        yield return null;
                        WaitForSecond(Random.Range(action.floatParam1, action.floatParam2));
                        yield return null;
                        PlayAnimeAndMoveAsync(CharaAnime.Situp, GetPosition() - action.vectorParam1, -1f);
                        yield return null;
                        break;
                    case Fountain2.ActionType.Glad:
                    {
                        Vector3 move = action.vectorParam1;
                        // The x offset is mirrored on the far side: a vectorParam1 of (1,0,0)
                        // becomes (-1,0,0) when the character is right of the fountain.
                        if (GetPosition().x > fountain.transform.localPosition.x)
                        {
                            move.x = -move.x;
                        }

                        GotoWalkLinerNoNormalize(GetPosition() + move, null);
                        yield return null;
                        // The integer Random.Range excludes its maximum, giving 5 to 9 glad loops;
                        // an abort request cuts them short.
                        var loop = Random.Range(5, 10);
                        while (loop > 0 && !RequestingAbort())
                        {
                            PlayAnimeAsync(CharaAnime.Glad, frolicCallback, false);
                            yield return null;
                            loop--;
                        }

                        break;
                    }
                    case Fountain2.ActionType.Touch:
                    {
                        // This gives 2 to 4 rounds of 1 or 2 touches each. The inner touch loop
                        // does not check for an abort, only the outer one does.
                        var loop = Random.Range(2, 5);
                        while (loop > 0 && !RequestingAbort())
                        {
                            SetLookDirection(fountain.GetCenter() + Vector3.up);
                            var touches = Random.Range(1, 3);
                            while (touches > 0)
                            {
                                PlayAnimeAsync(CharaAnime.Touch, touchCallback, false);
                                yield return null;
                                touches--;
                            }

                            WaitAsync(Random.Range(0.5f, 1.0f));
                            yield return null;
                            loop--;
                        }

                        break;
                    }
                }
            }

            movePoint = _GetNextMovePointIndex(movePoint);
        }

        if (!RequestingAbort())
        {
            // The closing glad animation plays only when the visit was not aborted.
            PlayAnimeAsync(CharaAnime.Glad, 3, false);
            yield return null;
        }
    }


    /// <summary>
    /// Picks an action by weight: the ratios are summed, a value is drawn in [0, sum), and weights
    /// are subtracted in order. With ratios [2,1,3] and a draw of 2, action 0 is passed (2 left 0),
    /// then 0 &lt; 1 picks actions[1]. Missing ratios count as 0. Ratios beyond the action count
    /// are still summed. The method returns null when every weight is 0.
    /// </summary>
    private Fountain2.Action _GetRandomAction(Fountain2.MovePoint movePoint)
    {
        Fountain2.ActionType result = Fountain2.ActionType.Touch;
        List<int> ratios = movePoint.actionRatios;
        int sum = 0;
        foreach (var i in ratios)
        {
            sum += i;
        }

        var rand = Random.Range(0, sum);
        for (int i = 0; i < fountain.actions.Length; i++)
        {
            var weight = i < ratios.Count ? ratios[i] : 0;
            if (rand >= weight)
            {
                rand -= weight;
            }
            else
            {
                return fountain.actions[i];
            }
        }

        return null;
    }


    /// <summary>
    /// Uses the same weighted pick over fountain.movePoints with the current point's moveRatio, so
    /// the weights are set per point.
    /// </summary>
    private Fountain2.MovePoint _GetNextMovePointIndex(Fountain2.MovePoint movePoint)
    {
        var sum = 0;

        foreach (var i in movePoint.moveRatio)
        {
            sum += i;
        }

        var rand = Random.Range(0, sum);
        for (int i = 0; i < fountain.movePoints.Length; i++)
        {
            var weight = i < movePoint.moveRatio.Count ? movePoint.moveRatio[i] : 0;
            if (rand >= weight)
            {
                rand -= weight;
            }
            else
            {
                return fountain.movePoints[i];
            }
        }

        return null;
    }
}
