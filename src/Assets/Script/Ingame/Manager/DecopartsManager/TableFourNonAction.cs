/*
 * Hands out seats at a table using a seat bit mask, with no tea animation. IsUsable claims the
 * seat for the first close entry point whose route leads to a free seat, and Finish clears that
 * seat's bit. IsBusy, IsAllBusy and IsBusyByEntryPoint all read that one mask.
 */
using System;
using UnityEngine;
public class TableFourNonAction : DecopartsManager
{
    [SerializeField]
    public Vector3[] entryPoints;
    [SerializeField]
    public Route[] routes;
    [SerializeField]
    public Vector3[] sitPoints;
    [SerializeField]
    public Vector3[] sitLookPoints;
    [SerializeField]
    public float sittingTime = 0.6f;
    [SerializeField]
    public float minSitTime = 20.0f;
    [SerializeField]
    public float maxSitTime = 40.0f;

    /// <summary>
    /// Bit n is set while sitPoints[n] is taken; entry points reach their bit through routes.
    /// </summary>
    private int busyBit;

    private int allBusy;

    override public Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    override public bool IsBusy()
    {
        return busyBit != 0;
    }

    override public bool IsAllBusy()
    {
        return busyBit == allBusy;
    }

    override public bool IsPlayingAnimation()
    {
        return false;
    }

    override public bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (((1 << routes[entryPointIndex].sitPointIndex) & busyBit) != 0);
    }

    override public bool IsAnimationEnable()
    {
        return !IsBusy();
    }

    protected override void Awake()
    {
        base.Awake();
        // With three sit points, allBusy is (1 << 3) - 1 = 7.
        allBusy = (1 << sitPoints.Length) - 1;
    }

    public void Finish(RoutineParam param)
    {
        // Masking with 31 keeps the shift in range, and only this visit's seat is released.
        busyBit &= ~(1 << (param.index & 31));
    }

    override protected Param IsUsable(Character chara)
    {
        // Turned with RevisionTurn so it can be compared with the stored entryPoints.
        var charaVector = RevisionTurn(chara.transform.localPosition - transform.localPosition);//position already considering direction

        for (int j = 0; j < entryPoints.Length; j++)
        {
            var entryPoint = entryPoints[j];
            if ((entryPoint - charaVector).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                continue;

            var route = routes[j];
            var bit = 1 << route.sitPointIndex;
            if ((busyBit & bit) != 0)
                continue;

            // Reserving the seat before returning stops another character from claiming it.
            busyBit |= bit;

            var routineParam = new RoutineParam();
            routineParam.entryPoint = TransformPoint(entryPoint);
            routineParam.sitStartPoint = TransformPoint(route.sitStartPoint);
            routineParam.sitPoint = TransformPoint(sitPoints[route.sitPointIndex]);
            routineParam.lookPoint = TransformPoint(sitLookPoints[route.sitPointIndex]);
            routineParam.index = route.sitPointIndex;
            return CreateParam(CharacterState.Decoparts_TableFourNonAction, routineParam);
        }
        // Reached when no nearby entry point leads to a free seat.
        return null;
    }

    [Serializable]
    public class Route
    {
        public Vector3 sitStartPoint;
        public int sitPointIndex;
    }

    [Serializable]
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 sitStartPoint;
        public Vector3 sitPoint;
        public Vector3 lookPoint;
        public int index;
    }
}
