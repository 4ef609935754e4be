/*
 * Sends the character to a processing facility passed in as a GameObject, holds it there in a
 * stopped pose while the facility is baking, and walks it back out. Routine checks the facility's
 * ExtendGoPath. When that path is present, _GenerateExtendPath turns it into a world-space route
 * in and, reversed, a route out. Otherwise the character runs straight to GoCatTarget and is
 * placed back by position on the way out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Facility : CharacterStateBase
{
    private ProcessingFacilityManager    facility;
    private ObjectManager               objManager;

    public CharacterState_Facility(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Facility, CharacterStateType.Work)
    {

    }

    private bool _HasExtendPath()
    {
        return facility.ExtendGoPath != null && facility.ExtendGoPath.Length > 0;
    }

    /// <summary>
    /// Requires a non-empty ExtendGoPath, because path[0] is read unconditionally; nearGrid is the
    /// map cell nearest path[0] in both directions. Going in with points p0..p2 gives [pos+p1,
    /// pos+p2, cat target], since p0 is reached by the grid run instead. Going out gives [pos+p2,
    /// pos+p1, pos+p0].
    /// </summary>
    private Vector3[] _GenerateExtendPath(bool reverse, out int nearGrid)
    {
        var path = facility.ExtendGoPath;

        Vector3[] result;
        var facilityPosition = facility.transform.position;

        nearGrid = MapController.GetNearMapId(facilityPosition + path[0]);

        if (!reverse)
        {
            result = new Vector3[facility.ExtendGoPath.Length];
            for (int i = 0; i < path.Length - 1; i++)
            {
                result[i] = facilityPosition + path[i + 1];
            }
            // The final point is GoCatTarget shifted by the facility position minus the position
            // of the object named "Game".
            result[path.Length - 1] = facility.GoCatTarget + facility.transform.position - GameObject.Find("Game").transform.position;
        }
        else
        {
            result = new Vector3[facility.ExtendGoPath.Length];
            for (int i = 0; i < path.Length; i++)
            {
                result[path.Length - i - 1] = facilityPosition + path[i];
            }
            
        }
        return result;
    }

    public override IEnumerator Routine(System.Object param, bool resumed)
    {
        var obj = (GameObject)param;
        facility = obj.GetComponent<ProcessingFacilityManager>();
        objManager = obj.GetComponent<ObjectManager>();

        RegisterMoveTarget(objManager);

        // With a route, the grid run and the linear run happen even on resume; without one,
        // resuming skips the approach.
        if (_HasExtendPath())
        {
            int grid;
            Vector3[] path = _GenerateExtendPath(false, out grid);
            GotoRunning(grid, false);
            yield return null;
            GotoRunningLiner(path, false, true);
            yield return null;
        }
        else
        {
            if (!resumed)
            {
                GotoRunning(objManager, facility.GoCatTarget, false);
                yield return null;
            }
        }

        // If baking has already ended when the character arrives, it switches to walking.
        if(!facility.IsBaking)
        {
            this.ChangeState(CharacterState.Walk);
            yield return null;
        }

        character.Stop();

        if(!resumed) facility.PlayWalkAnimation(character);

        yield return null;

        // On the way out without a route, the character is placed at the facility's local position
        // plus GoCatTarget. With a route, it retraces the route backwards and then snaps to a
        // normalized position.
        if (!_HasExtendPath())
        {
            SetPosition(NormalizePosition(objManager.transform.localPosition + facility.GoCatTarget));
        }
        else
        {
            int grid;
            Vector3[] path = _GenerateExtendPath(true, out grid);
            GotoRunningLiner(path, false, true);
            yield return null;
            SetNormalizePosition();
        }

    }

    /// <summary>
    /// Counterpart to the character.Stop call in Routine.
    /// </summary>
    public void EndWorking()
    {
        character.Restart();
    }

}
