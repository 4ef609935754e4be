/*
 * Plays a character's visit to a SakuraBig decoration as a coroutine. The entry index picks one
 * behaviour: sitting under the tree, sitting on top, jumping on top, or running between the action
 * points. Each behaviour walks through points stored as offsets from the decoration, then sets
 * actionType to END to leave the main loop. OnFinished and OnDecopartsMoving both release the
 * entry slot through Finish(entryIndex) and restore the shadow. OnDecopartsMoving also snaps the
 * character back to the entry point.
 */
using System.Collections;
using System.Collections.Generic;
using ex2D;
using UnityEngine;

public class CharacterState_Decoparts_SakuraBig : CharacterState_DecopartsBase
{
	private SakuraBig.RoutineParam routineParam;

	/// <summary>
	/// Chosen from the entry index; the action routines set it to END when they finish.
	/// </summary>
	private SakuraBig.ActionType actionType;

    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_SakuraBig(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_SakuraBig)
    {
        // pass
    }

    public override void OnFinished()
    {
        base.OnFinished();
        if (decoparts != null)
        {
			((SakuraBig) decoparts).Finish(routineParam.entryIndex);
        }

        RestoreShadow();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // When the decoration is moved, the character is put back at the entry point and the
        // decoration's scale and rotation are reset before the base move handling runs.
        SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((SakuraBig) decoparts).Finish(routineParam.entryIndex);
        }

		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (SakuraBig.RoutineParam) param_;
        var sakuraPond = (SakuraBig) decoparts;
        defaultPosition = GetPosition();
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		List<Vector3> actionPosition = routineParam.actionPoint;
        int actionNum = actionPosition.Count;

        // Changes the param's own list in place, turning each offset into a position by adding the
        // decoration's position; the list is not copied.
        for (int i = 0; i < actionNum; i++)
        {
			actionPosition[i] = decoparts.transform.localPosition + actionPosition[i];
        }

        Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

        // Entry 0 or 1 sits under the tree, 2 or 3 sits on top, 4 jumps on top, and any other
        // index runs.
        switch (routineParam.entryIndex)
        {
            case 0:
            case 1:
            // 木下
                actionType = SakuraBig.ActionType.SIT_UNDER_TREE;
                break;
            case 2:
            case 3:
            // 木上 座る
                actionType = SakuraBig.ActionType.SIT_TOP_TREE;
                break;
            case 4:
            // 木上ジャンプ
                actionType = SakuraBig.ActionType.JUMP_TOP_TREE;
                break;
            default:
            // それ以外
                actionType = SakuraBig.ActionType.RUNNING;
                break;
        }

        // Each pass runs the chosen action nested; because every action sets END at its end, the
        // next pass breaks out.
        while (true)
        {
			if (actionType == SakuraBig.ActionType.SIT_UNDER_TREE)
			{
				RunAsyncAndBlockedResume(_ActionSitUnderTree(entryPosition, actionPosition, exitPosition));
			}
			else if (actionType == SakuraBig.ActionType.SIT_TOP_TREE)
			{
				RunAsyncAndBlockedResume(_ActionSitTopTree(entryPosition, actionPosition, exitPosition));
			}
			else if (actionType == SakuraBig.ActionType.JUMP_TOP_TREE)
			{
				RunAsyncAndBlockedResume(_ActionJumpTopTree(entryPosition, actionPosition, exitPosition));
			}
			else if (actionType == SakuraBig.ActionType.RUNNING)
			{
				RunAsyncAndBlockedResume(_ActionRunning(entryPosition, actionPosition, exitPosition));
			}
			else if (actionType == SakuraBig.ActionType.END)
            {
                break;
            }

            yield return null;
        }
    }
    /// <summary>
    /// Needs at least two action points: point 0 to reach and leave, and point 1 as the sitting
    /// spot. The sit lasts 20 to 60 seconds of frame time.
    /// </summary>
    protected IEnumerator _ActionSitUnderTree(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
    {
        // 回避位置へ移動
        SetLookDirection(actionPosition[0]);
        GotoRunningLinerNoNormalize(actionPosition[ 0 ]);
        yield return null;

        // 座るアニメーション
        animeManager.PlayLoop(CharaAnime.Sit, false);

        // 向き修正
        SetLookDirection(exitPosition);

        // 下に降りる
        SetPosition(actionPosition[1]);
		float time_sit = Random.Range(20.0f, 60.0f);
		float t_sit = 0;
		while (time_sit > t_sit)
		{
			t_sit += Time.deltaTime;
			yield return null;
		}

        // 上に登る
        SetPosition(actionPosition[0]);

        // 帰り道
        GotoWalkLinerNoNormalize(exitPosition);
        yield return null;

        actionType = SakuraBig.ActionType.END;
    }

	/// <summary>
	/// Needs at least three action points: 0 for the approach, 1 for the jump up and back, and 2
	/// for the sitting spot.
	/// </summary>
	protected IEnumerator _ActionSitTopTree(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
    {
        // 回避位置へ移動
        SetLookDirection(actionPosition[0]);
        GotoRunningLinerNoNormalize(actionPosition[ 0 ]);
        yield return null;

        // 木の上に飛ぶ
        SetLookDirection(actionPosition[ 1 ]);
		PlayJumpMotionAsync(actionPosition[1],DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT);
        yield return null;

        // 座るアニメーション
		animeManager.PlayLoop(CharaAnime.Sit, false);

        // 向き修正
        SetLookDirection(exitPosition);

        // 木の奥に移動
        SetPosition(actionPosition[2]);
		float time_sit = Random.Range(20.0f, 60.0f);
		float t_sit = 0;
		while (time_sit > t_sit)
		{
			t_sit += Time.deltaTime;
			yield return null;
		}

        // 木の下に飛ぶ
        SetPosition(actionPosition[1]);

        // 帰り道
		PlayJumpMotionAsync(exitPosition,DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT);
        yield return null;

        actionType = SakuraBig.ActionType.END;
    }

	/// <summary>
	/// Jumps through every action point in order, then jumps 5 to 9 times in place at point 2. It
	/// then drops back to point 0 and walks to the exit, so at least three points are needed.
	/// </summary>
	protected IEnumerator _ActionJumpTopTree(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
    {
        // 回避位置へ移動
        SetLookDirection(actionPosition[ 0 ]);
        GotoRunningLinerNoNormalize(actionPosition[ 0 ]);
        yield return null;

        // 木の上までジャンプ
        for (int i = 0; i < actionPosition.Count - 1; ++i)
        {
            var jumpStartPosition = actionPosition[i];
            var jumpEndPosition = actionPosition[i + 1];
            SetLookDirection(jumpEndPosition);
			PlayJumpMotionAsync(jumpEndPosition,DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT);
            yield return null;
        }

        // 正面向く
        SetDirection(true);
        character.SetFront();

        // 木上をジャンプ
        int jumpCount = Random.Range(5, 10);
        SetDirection(true);
        character.SetFront();

        for (int i = 0; i < jumpCount; ++i)
        {
			PlayJumpMotionAsync(actionPosition[2],DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT);
            yield return null;
        }

        // 木の下まで降りる
        SetLookDirection(actionPosition[0]);
		PlayJumpMotionAsync(actionPosition[0],DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT);
        yield return null;

        // 帰っていく
        SetLookDirection(exitPosition);
        GotoWalkLinerNoNormalize(exitPosition);
        yield return null;

        actionType = SakuraBig.ActionType.END;
    }

	/// <summary>
	/// Runs a full lap of the action points 5 to 9 times, then runs to the exit.
	/// </summary>
	protected IEnumerator _ActionRunning(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
    {
        // ひたすら走り続ける
        int runCount = Random.Range(5, 10);

        for (int i = 0; i < runCount; ++i)
        {
            foreach (var position in actionPosition)
            {
                SetLookDirection(position);
                GotoRunningLinerNoNormalize(position);
                yield return null;
            }
        }
        SetLookDirection(exitPosition);
        GotoRunningLinerNoNormalize(exitPosition);
        yield return null;

        actionType = SakuraBig.ActionType.END;
    }
}
