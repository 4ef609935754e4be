/*
 * Moves a character along a slide part as a chain of route points, each with its own move type.
 * DecopartsRoutine first runs the parameter's routes, waits on top, and then picks one of three
 * descents by weight. After the descent the character either leaves through the GotoDecoparts
 * state, or, when a reverse point fires, runs a reverse route and may go back up to repeat.
 * _GoRoutes does the per-point movement and reports back through the public exit, goReversePath
 * and reverseSuccess flags, which DecopartsRoutine reads after each run. beforeMoveType carries
 * the last move type across points and runs, so sit-down, tumble and get-up animations play only
 * when the type changes.
 */
using System.Collections;
using UnityEngine;
using ex2D.Math;


/// <summary>
/// スライドパーツステート制御.
/// </summary>
public class CharacterState_Decoparts_Slide : CharacterState_DecopartsBase
{
    private Slide.RoutineParam routineParam;
    
    /// <summary>
    /// The part, cast once at routine start; _GoRoutes reads its jump speed, offsets, times and
    /// percentages.
    /// </summary>
    private Slide            slide;
    /// <summary>
    /// Move type of the last completed route point. It is kept across _GoRoutes calls and compared
    /// with the next point's type to decide which entry and exit animations to play.
    /// </summary>
    private Slide.MoveType     beforeMoveType;
    /// <summary>
    /// Set when an end point passes its roll; while it is false after a descent, DecopartsRoutine
    /// switches to GotoDecoparts before exiting.
    /// </summary>
    public    bool             exit = false;
    /// <summary>
    /// Set at a reverse point that passes its roll; DecopartsRoutine clears it before running a
    /// reverse route.
    /// </summary>
    public    bool             goReversePath = false;
    /// <summary>
    /// Copied from each completed route; when it is true after a reverse run, the routine goes
    /// round again.
    /// </summary>
    public    bool             reverseSuccess = false;

    public CharacterState_Decoparts_Slide(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_Slide)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // Clears the tilt that tumble and slide moves apply through route.charaRotate.
        this.SetRotate(0f);

        if (decoparts != null)
        {
            (decoparts as Slide).Finish();
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // Undoes shadow and tilt changes from the slide before the base move handling runs.
        this.RestoreShadow();
        this.SetRotate(0f);
        this.animeManager.SetActiveShadow( true );
        
        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// Walks the given routes in order, and stops early at a reverse point or an end point that
    /// passes its percentage roll.
    /// </summary>
    private IEnumerator _GoRoutes(Slide.Route[] routes, bool reverse=false)
    {
        // Chosen once per call, so every Slide point in one run uses the same style. Rolls 0 to 2
        // keep Slide (3 in 6), rolls 3 and 4 give Tumble (2 in 6), and roll 5 gives Running (1 in
        // 6).
        Slide.MoveType slideConvertTo = Slide.MoveType.Slide;

        switch (Random.Range(0, 6))
        {
            default:
            case 0:
            case 1:
            case 2:
                slideConvertTo = Slide.MoveType.Slide;
                break;
            case 3:
            case 4:
                slideConvertTo = Slide.MoveType.Tumble;
                break;
            case 5:
                slideConvertTo = Slide.MoveType.Running;
                break;
        }

        for (int routeIndex=0; routeIndex<routes.Length; routeIndex++)
        {
            var route = routes[routeIndex];

            Vector3 fromPosition = this.GetPosition();
            Vector3 toPosition = route.p;
            // The tilt sign is flipped for a turned part so that it mirrors with the part.
            float charaRotate = this.decoparts.IsTurned()? -route.charaRotate : route.charaRotate;
            float moveSpeed = character.WalkSpeed;
            CharaAnime animeType = CharaAnime.Walk;
            Character.DIRECTION beforeDirection = this.character.Direction;

            // The comparison binds before ^: moving from x 2 to x 1 gives true, and reverseLR set
            // to true flips that to false.
            this.character.SetLeftOrRight(fromPosition.x > toPosition.x ^ route.reverseLR);
            this.character.SetFrontOrBack(route.front);
            Character.DIRECTION currentDirection = this.character.Direction;

            // Only Slide points are converted; Jump, Walk and the other types keep their own.
            var moveType = route.moveType;
            bool moved = false;

            if (moveType == Slide.MoveType.Slide)
            {
                moveType = slideConvertTo;
            }

            switch (moveType)
            {
                case Slide.MoveType.Running:
                    // Running has no motion of its own; it only sets the speed and animation for
                    // the walk-style move below.
                    moveSpeed = character.RunningSpeed * route.runningSpeed;
                    animeType = CharaAnime.Run;
                    break;

                case Slide.MoveType.Jump:
                    this.PlayJumpMotionAsync(toPosition, this.slide.jumpSpeed, DEFAULT_JUMP_HEIGHT);
                    yield return null;
                    moved = true;
                    break;

                case Slide.MoveType.Tumble:
                    // Tumble1 and its offset play only when entering a tumble; later tumble points
                    // just move and rotate in a straight line. Reverse routes drop the offset.
                    if( this.beforeMoveType != Slide.MoveType.Tumble )
                    {
                        var offset = reverse? Vector3.zero: this.slide.RevisionTurn(this.slide.tumbleOffset);
                        this.PlayAnimeAndTransformAsync(CharaAnime.Tumble1, fromPosition + offset, charaRotate, this.slide.tumbleTime);
                        yield return null;

                        // Holds Tumble1 on frame 2 while the straight move runs.
                        this.animeManager.SetFrame(CharaAnime.Tumble1, 2);
                    }

                    this.MoveRotateLinearAsync(toPosition, charaRotate, route.slideSpeed);
                    yield return null;
                    moved = true;
                    break;

                case Slide.MoveType.Slide:
                    // The sit-down plays only when entering a slide, with the previous direction
                    // kept during it. The shadow stays hidden until a non-moving point follows.
                    if( this.beforeMoveType != Slide.MoveType.Slide )
                    {
                        this.character.Direction = beforeDirection;

                        this.animeManager.SetActiveShadow(false);

                        this.PlayAnimeAndTransformAsync(CharaAnime.Sitdown, fromPosition + this.slide.RevisionTurn(this.slide.sitdownOffset), charaRotate, this.slide.sitdownTime);
                        yield return null;

                        this.character.Direction = currentDirection;
                    }

                    // The duration is the 2D distance divided by slide speed, with Z ignored: from
                    // (0,0) to (3,4) is 5 units, which takes 2 s at a slideSpeed of 2.5.
                    this.PlayAnimeAndTransformAsync(CharaAnime.Sit, toPosition + this.slide.RevisionTurn(this.slide.sitdownOffset),charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed);
                    yield return null;
                    moved = true;
                    break;

                case Slide.MoveType.Walk:
                default:
                    break;
            }
            
            // Walk and Running points land here. If the previous point slid or tumbled, the
            // matching get-up plays first and the shadow comes back.
            if (!moved)
            {
                if( this.beforeMoveType == Slide.MoveType.Slide || this.beforeMoveType == Slide.MoveType.Tumble )
                {
                    this.character.Direction = beforeDirection;

                    switch( this.beforeMoveType )
                    {
                        case Slide.MoveType.Slide:
                            this.animeManager.SetFrame(CharaAnime.Situp, 1);
                            yield return null;
                            break;
                        
                        case Slide.MoveType.Tumble:
                            this.PlayAnimeAndTransformAsync(CharaAnime.Tumble2, this.GetPosition(), charaRotate, -1);
                            yield return null;
                            break;
                    }

                    this.character.Direction = currentDirection;
                    this.animeManager.SetActiveShadow( true );
                }

                // Uses the same distance-over-speed rule, with walk speed or running speed
                // multiplied by route.runningSpeed.
                this.PlayAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
                yield return null;
            }

            // Percentage roll: Random.Range(0, 100) yields 0 to 99, so a reverseParsent of 30
            // fires 30 times in 100. yield break leaves before beforeMoveType and reverseSuccess
            // are updated and before the shadow call at the end.
            if (route.reversePoint && UnityEngine.Random.Range(0, 100) < slide.reverseParsent)
            {
                goReversePath = true;
                yield break;
            }

            // break leaves the loop but still reaches the shadow call below.
            if (route.end && UnityEngine.Random.Range(0, 100) < slide.endParsent)
            {
                exit = true;
                break;
            }
            
            this.beforeMoveType = moveType;
            reverseSuccess = route.reverseSuccess;
        }

        this.animeManager.SetActiveShadow( true );
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.slide = decoparts as Slide;
        // This hard cast throws for a parameter of any other type.
        this.routineParam = (Slide.RoutineParam)param_;
        // The first pass over the parameter's own routes, before the wait on top.
        this.RunAsyncAndBlockedResume(_GoRoutes(this.routineParam.routes));
        yield return null;

        bool retry;
        do
        {
            retry = false;

            this.animeManager.PlayLoop(CharaAnime.Wait);
            this.WaitForSecond( slide.waitTimeOnTop );
            yield return null;

            // Weighted pick: the weights are summed, a value is drawn in [0, total], and the keys
            // are walked, adding up weights until the draw falls below the running sum. With
            // weights 20, 30 and 50 walked in that order, a draw of 45 lands in the second band.
            // Hashtable enumeration order is not insertion order. The slide routes are the
            // fallback when nothing matches, such as a draw equal to the total. Add throws if two
            // of the route arrays are the same object.
            var param = new Hashtable();
            param.Add(this.routineParam.jumpPath1, slide.jumpPath1Parsent);
            param.Add(this.routineParam.jumpPath2, slide.jumpPath2Parsent);
            param.Add(this.routineParam.slide, slide.slideParsent);
            var allPercentage = 0f;
            foreach (float value in param.Values)
            {
                allPercentage += value;
            }
            var lotValue = Random.Range(0f, allPercentage);
            var baseValue = 0f;
            Slide.Route[] route = this.routineParam.slide;
            foreach (Slide.Route[] key in param.Keys)
            {
                if (lotValue < baseValue + (float)param[key])
                {
                    route = key;
                    break;
                }
                baseValue += (float)param[key];
            }
            this.RunAsyncAndBlockedResume(_GoRoutes(route));
            // The direction on top is saved so that a successful reverse can restore it before the
            // retry.
            var directionOnTop = this.character.Direction;
            yield return null;

            // 終了を要求されればリトライしない
            if (!this.RequestingAbort())
            {
                if (this.goReversePath)
                {
                    this.goReversePath = false;
                    // Picks one of the two reverse route sets with equal chance, passing reverse
                    // as true so tumble offsets are skipped.
                    Slide.Route[][] reverseRoutes = new Slide.Route[][] { this.routineParam.reverse, this.routineParam.reverse2 };
                    this.RunAsyncAndBlockedResume(_GoRoutes(reverseRoutes[Random.Range(0, reverseRoutes.Length)], true));
                    yield return null;

                    if (this.reverseSuccess)
                    {
                        this.reverseSuccess = false;
                        this.character.Direction = directionOnTop;

                        this.PlayAnimeAsync(CharaAnime.FarmCare);
                        yield return null;

                        retry = true;
                        // In a do-while, continue jumps to the condition, and retry being true
                        // restarts from the wait on top.
                        continue;
                    }
                }

                // When no end point fired, the character leaves through the GotoDecoparts state
                // before Exit.
                if (!this.exit)
                {
                    this.character.ChangeState(CharacterState.GotoDecoparts,
                                               new CharacterState_GotoDecoparts.aa(this.objManager));
                    yield return null;
                    
                    this.Exit();
                    yield return null;
                }

                // The closing reaction is Glad or FarmCare with even chance; it is skipped when an
                // abort was requested.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        this.PlayAnimeAsync(CharaAnime.Glad, 3);
                        yield return null;
                        break;
                    case 1:
                        this.PlayAnimeAsync(CharaAnime.FarmCare);
                        yield return null;
                        break;
                }
            }
        } while (retry);
    }
}
