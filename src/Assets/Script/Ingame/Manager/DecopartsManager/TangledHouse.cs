/*
 * Reserves one of several routes through a house decoration. Each entry point i has a matching
 * authored RoutineParam in m_Params. For the first free entry point close enough to the character,
 * IsUsable builds a fresh copy with every position run through TransformPoint, sets bit i in
 * m_UseMask, and returns it through CreateParam. Finish clears the bits it is given, and the busy
 * queries and PlayTapAnimation read that same mask.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
public class TangledHouse : DecopartsManager
{
    [SerializeField]
    private List<GameObject> m_CloseDoorObjects;
    [SerializeField]
    private List<GameObject> m_OpenDoorObjects;
    [SerializeField]
    private List<Vector3> m_EntryPoints;
    /// <summary>
    /// Parallel to m_EntryPoints: m_Params[i] holds the authored points for entry i, so it needs at
    /// least as many entries.
    /// </summary>
    [SerializeField]
    private List<RoutineParam> m_Params = new List<RoutineParam>();

    /// <summary>
    /// Bit i is set while entry i is in use.
    /// </summary>
    private int m_UseMask;

    /// <summary>
    /// These are public, so Unity serializes the timing and jump values for the Inspector.
    /// </summary>
    public float m_WaitTimeBeforeRope = 0.5f;
    public float m_WaitTimeBeforeDoor = 0.5f;
    public float m_WaitTimeLookOn = 2.0f;
    public float m_WaitTimeAfterLookOn = 2.0f;
    public float m_ActionTimeToRoofThrethould = 1.0f;
    public float m_ActionTimeSleep = 1.0f;
    public float m_ToDoorJumpVector = 1.7f;
    public float m_ToExitJumpVector = 3.0f;
    public float m_ToExitJumpTimeOffset = 0.0f;
    public float m_MinSleepTime= 1.0f ;
    public float m_MaxSleepTime= 1.0f ;

    [Serializable]
    public class RoutineParam : ICloneable
    {
        public int characterIndex;
        public int useMask;

        //入口
        public Vector3 entryPoint;
        //ロープ
        public Vector3 ropeStartPoint;
        public Vector3 ropeEndPoint;
        //ドア
        public Vector3 doorStartPoint;
        public Vector3 doorThreshouldPoint;
        public Vector3 doorEndPoint;
        //のぞき
        public Vector3 lookOnStartPoint;
        public Vector3 lookOnThreshouldPoint;
        public Vector3 lookOnEndPoint;
        //屋上
        public Vector3 toRoofStartPoint;
        public Vector3 toRoofThreshouldPoint;
        public Vector3 toRoofEndPoint;
        //寝る
        public List<Vector3> sleepThrethouldPoints;
        public Vector3 sleepPoint;
        //出口
        public Vector3 exitStartPoint;
        public float flipStartTime;
        public Vector3 exitThrethouldPoint;
        public Vector3 exitEndPoint;

        public object Clone()
        {
            // Only flipStartTime is carried into the new object; IsUsable fills in every other
            // field.
            var param = (RoutineParam)MemberwiseClone();
            return new RoutineParam()
            {
                flipStartTime = param.flipStartTime
            };
        }
    }

    public enum ActionType
    {
        TO_ROPE,
        RIDE,
        TO_IN,
        WAIT,
        LOOKON,
        TO_ROOF,
        SLEEP,
        TO_TOP,
        TO_EXIT_POINT,
        TO_EXIT,
        END,
    }

    override public Vector3[] GetEntryPoints() { return RevisionTurn(m_EntryPoints.ToArray()); }

	override public bool IsBusy() { return m_UseMask != 0; }

    override public bool IsAllBusy()
    {
        // With three entry points AllMask is (1 << 3) - 1 = 7, and the house is full only when all
        // three bits are set.
        int AllMask = (1 << m_EntryPoints.Count) - 1;
        return (m_UseMask & AllMask) == AllMask;
    }

	override public bool IsBusyByEntryPoint(int entryPointIndex)
	{
        return ((m_UseMask & (1 << entryPointIndex)) != 0);
	}

	/// <summary>
	/// Reports playing while every entry is taken.
	/// </summary>
	override public bool IsPlayingAnimation()
	{
        return IsAllBusy();
	}

    /// <summary>
    /// Clears only the given bits, so other characters keep their entries.
    /// </summary>
    public void Finish(int useMask)
    {
        //抜けた所を埋める
        m_UseMask &= ~useMask;
    }

    protected override void Awake()
    {
        base.Awake();
        m_UseMask = 0;
    }

    override protected Param IsUsable(Character chara)
    {
        // Returns early when every entry is taken, before any distance work.
        if (IsAllBusy())
            return null;
        // The entry point is turned rather than the character offset before the two are compared.
        var charaVector = chara.transform.localPosition - this.transform.localPosition;
        for(int i=0;i<m_EntryPoints.Count;i++)
        {
            if (IsBusyByEntryPoint(i))
                continue;

            var point = RevisionTurn(m_EntryPoints[i]);
            if ((point - charaVector).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                continue;

            // Starts from the clone, then copies each authored point through TransformPoint; the
            // sleep points are rebuilt as a new list, so the character never shares the authored
            // list.
            var routineParam = (RoutineParam)m_Params[i].Clone();
            routineParam.characterIndex = i;
            routineParam.useMask = (1 << i);
            routineParam.entryPoint = TransformPoint(m_EntryPoints[i]);
            routineParam.ropeStartPoint = TransformPoint(m_Params[i].ropeStartPoint);
            routineParam.ropeEndPoint = TransformPoint(m_Params[i].ropeEndPoint);
            //ドア
            routineParam.doorStartPoint = TransformPoint(m_Params[i].doorStartPoint);
            routineParam.doorThreshouldPoint = TransformPoint(m_Params[i].doorThreshouldPoint);
            routineParam.doorEndPoint = TransformPoint(m_Params[i].doorEndPoint);
            //のぞき
            routineParam.lookOnStartPoint = TransformPoint(m_Params[i].lookOnStartPoint);
            routineParam.lookOnThreshouldPoint = TransformPoint(m_Params[i].lookOnThreshouldPoint);
            routineParam.lookOnEndPoint = TransformPoint(m_Params[i].lookOnEndPoint);
            //屋上
            routineParam.toRoofStartPoint = TransformPoint(m_Params[i].toRoofStartPoint);
            routineParam.toRoofThreshouldPoint = TransformPoint(m_Params[i].toRoofThreshouldPoint);
            routineParam.toRoofEndPoint = TransformPoint(m_Params[i].toRoofEndPoint);
            //寝る
            routineParam.sleepThrethouldPoints = TransformPoint(m_Params[i].sleepThrethouldPoints.ToArray()).ToList();
            routineParam.sleepPoint = TransformPoint(m_Params[i].sleepPoint);
            //出口
            routineParam.exitStartPoint = TransformPoint(m_Params[i].exitStartPoint);
            routineParam.flipStartTime = m_Params[i].flipStartTime;
            routineParam.exitThrethouldPoint = TransformPoint(m_Params[i].exitThrethouldPoint);
            routineParam.exitEndPoint = TransformPoint(m_Params[i].exitEndPoint);

            // Reserved before returning, so another character cannot take the same entry.
            m_UseMask |= routineParam.useMask;
            return CreateParam(CharacterState.Decoparts_TangledHouse, routineParam);
        }
        return null;
    }

    public void PlayTapAnimation()
    {
        // Tapping is ignored while any character uses the house.
        if (IsBusy())
            return;
        if(animation.GetClip("DecopartsTap") != null)
            animation.Play("DecopartsTap");    
    }
}
