/*
 * Manages a table decoration whose seats characters can claim. IsUsable matches a nearby character
 * to an entry point, reserves that route's seat in a bit mask, and returns the entry, seat and
 * look positions. Finish later releases the seat. All busy queries read that same mask, so a seat
 * counts as taken from the moment IsUsable returns until Finish runs. When teaPourFlag is set,
 * Awake caches the teapots' rest positions and their Animation components, the Play methods run
 * the pouring clips during a visit, and Finish puts both teapots back and returns that seat's tea
 * to its default clip.
 */
using System;
using UnityEngine;
public class Table : DecopartsManager
{
    /// <summary>
    /// entryPoints and routes are parallel: routes[j] gives the seat and sit-start point for
    /// entryPoints[j], so routes needs at least as many entries as entryPoints.
    /// </summary>
    [SerializeField]
    public Vector3[] entryPoints;
    [SerializeField]
    public Route[] routes;
    /// <summary>
    /// sitPoints and sitLookPoints are indexed by Route.sitPointIndex, and the number of sit points
    /// also sets allBusy in Awake.
    /// </summary>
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

    [SerializeField]
    public bool teaPourFlag;

    [SerializeField]
    public GameObject teapotL;

    [SerializeField]
    public GameObject teapotR;

    [SerializeField]
    public GameObject[] teaParents;

    private Vector3 m_teapotDefaultPositionL;

    private Vector3 m_teapotDefaultPositionR;

    private Animation m_TeapotAnimationL;

    private Animation m_TeapotAnimationR;

    /// <summary>
    /// Fixed at four slots, so Awake can fill at most four from teaParents. Entries are indexed by
    /// seat number in Finish and in the tea Play methods.
    /// </summary>
    private Animation[] m_TeaAnimations = new Animation[4];

    /// <summary>
    /// One bit per seat: bit n stands for sitPoints[n]. It is set when IsUsable hands the seat out
    /// and cleared in Finish.
    /// </summary>
    private int busyBit;

    /// <summary>
    /// The busyBit value with every seat's bit set; with four sit points it is (1 &lt;&lt; 4) - 1 =
    /// 15.
    /// </summary>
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

    /// <summary>
    /// Entry points map to seats through routes, so two entry points that share a seat report busy
    /// together.
    /// </summary>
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
        allBusy = (1 << sitPoints.Length) - 1;

        // Only in this case are the teapot positions and Animation components cached, and Finish
        // and the Play methods rely on them being filled.
        if (teaPourFlag == true)
        {
            m_teapotDefaultPositionL = teapotL.transform.localPosition;
            m_teapotDefaultPositionR = teapotR.transform.localPosition;
            m_TeapotAnimationL = teapotL.GetComponent<Animation>();
            m_TeapotAnimationR = teapotR.GetComponent<Animation>();

            for (int i = 0; i < teaParents.Length; i++)
            {
                m_TeaAnimations[i] = teaParents[i].GetComponent<Animation>();
            }
        }
    }

    public void Finish(RoutineParam param)
    {
        // Clears only this visit's seat bit; masking with 31 keeps the shift inside an int's 32
        // bits. Example: busyBit 0b0110 with index 2 clears 0b0100 and leaves 0b0010.
        busyBit &= ~(1 << (param.index & 31));

        // Both teapots are reset whichever seat finished.
        if (teaPourFlag == true)
        {
            if (m_TeapotAnimationL.isPlaying == true)
            {
                m_TeapotAnimationL.Stop();
            }
            // Restores the local position captured in Awake and a zero local rotation, so the next
            // pour starts from rest.
            teapotL.transform.localPosition = m_teapotDefaultPositionL;
            teapotL.transform.localEulerAngles = Vector3.zero;

            if (m_TeapotAnimationR.isPlaying == true)
            {
                m_TeapotAnimationR.Stop();
            }
            teapotR.transform.localPosition = m_teapotDefaultPositionR;
            teapotR.transform.localEulerAngles = Vector3.zero;

            if (m_TeaAnimations[param.index].isPlaying == true)
            {
                m_TeaAnimations[param.index].Stop();
            }
            // Returns the finished seat's tea to its resting clip.
            PlayTeaAnimationDefault(param.index);
        }
    }

    override protected Param IsUsable(Character chara)
    {
        // The character offset goes through RevisionTurn so it can be compared directly with the
        // stored entryPoints.
        var charaVector = RevisionTurn(chara.transform.localPosition - transform.localPosition);//position already considering direction

        // The first entry point within range whose seat is free wins; later entry points are not
        // tried.
        for (int j = 0; j < entryPoints.Length; j++)
        {
            var entryPoint = entryPoints[j];
            // Squared distance is compared against a squared limit, which avoids a square root.
            if ((entryPoint - charaVector).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                continue;

            var route = routes[j];
            var bit = 1 << route.sitPointIndex;
            if ((busyBit & bit) != 0)
                continue;

            // The seat is claimed here, before the character arrives, so a second character cannot
            // pick the same seat.
            busyBit |= bit;

            var routineParam = new RoutineParam();
            routineParam.teaPourFlag = teaPourFlag;
            // Positions go through TransformPoint, while index keeps the seat number that Finish
            // and the tea clips need.
            routineParam.entryPoint = TransformPoint(entryPoint);
            routineParam.sitStartPoint = TransformPoint(route.sitStartPoint);
            routineParam.sitPoint = TransformPoint(sitPoints[route.sitPointIndex]);
            routineParam.lookPoint = TransformPoint(sitLookPoints[route.sitPointIndex]);
            routineParam.index = route.sitPointIndex;
            return CreateParam(CharacterState.Decoparts_Table, routineParam);
        }
        // Returns null when no entry point is close enough or every nearby route leads to a taken
        // seat.
        return null;
    }
    #region TeapotAnimationAndTeaAnimation

    /// <summary>
    /// Picks the "___turn" clip when objManager.TurnFlag is set; the Middle and End methods follow
    /// the same pattern.
    /// </summary>
    public void PlayTeapotBeginAnimationL()
    {
        if (m_TeapotAnimationL.IsPlaying("L_Teapot_Begin") == false ||
            m_TeapotAnimationL.IsPlaying("L_Teapot_Begin___turn") == false)
        {
            if (objManager.TurnFlag == true)
            {
                m_TeapotAnimationL.Play("L_Teapot_Begin___turn");
            }
            else
            {
                m_TeapotAnimationL.Play("L_Teapot_Begin");
            }
        }
    }

    public void PlayTeapotMiddleAnimationL()
    {
        if (m_TeapotAnimationL.IsPlaying("L_Teapot_Middle") == false ||
            m_TeapotAnimationL.IsPlaying("L_Teapot_Middle___turn") == false)
        {
            if (objManager.TurnFlag == true)
            {
                m_TeapotAnimationL.Play("L_Teapot_Middle___turn");
            }
            else
            {
                m_TeapotAnimationL.Play("L_Teapot_Middle");
            }
        }
    }

    public void PlayTeapotEndAnimationL()
    {
        if (m_TeapotAnimationL.IsPlaying("L_Teapot_End") == false ||
            m_TeapotAnimationL.IsPlaying("L_Teapot_End___turn") == false)
        {
            if (objManager.TurnFlag == true)
            {
                m_TeapotAnimationL.Play("L_Teapot_End___turn");
            }
            else
            {
                m_TeapotAnimationL.Play("L_Teapot_End");
            }
        }
    }

    /// <summary>
    /// The right-teapot versions play their clips on m_TeapotAnimationR.
    /// </summary>
    public void PlayTeapotBeginAnimationR()
    {
        if (m_TeapotAnimationL.IsPlaying("R_Teapot_Begin") == false ||
            m_TeapotAnimationR.IsPlaying("R_Teapot_Begin___turn") == false)
        {
            if (objManager.TurnFlag == true)
            {
                m_TeapotAnimationR.Play("R_Teapot_Begin___turn");
            }
            else
            {
                m_TeapotAnimationR.Play("R_Teapot_Begin");
            }
        }
    }

    public void PlayTeapotMiddleAnimationR()
    {
        if (m_TeapotAnimationL.IsPlaying("R_Teapot_Middle") == false ||
            m_TeapotAnimationR.IsPlaying("R_Teapot_Middle___turn") == false)
        {
            if (objManager.TurnFlag == true)
            {
                m_TeapotAnimationR.Play("R_Teapot_Middle___turn");
            }
            else
            {
                m_TeapotAnimationR.Play("R_Teapot_Middle");
            }
        }
    }

    public void PlayTeapotEndAnimationR()
    {
        if (m_TeapotAnimationL.IsPlaying("R_Teapot_End") == false ||
            m_TeapotAnimationR.IsPlaying("R_Teapot_End___turn") == false)
        {
            if (objManager.TurnFlag == true)
            {
                m_TeapotAnimationR.Play("R_Teapot_End___turn");
            }
            else
            {
                m_TeapotAnimationR.Play("R_Teapot_End");
            }
        }
    }

    /// <summary>
    /// Clip names carry the seat index. For index 2 with TurnFlag set, this plays
    /// "TeaAnimation_Begin2___turn".
    /// </summary>
    public void PlayTeaAnimationBegin(int index)
    {
        if (m_TeaAnimations[index].IsPlaying("TeaAnimation_Begin" + index) == false)
        {
            if (objManager.TurnFlag == true)
            {
                m_TeaAnimations[index].Play("TeaAnimation_Begin" + index + "___turn");
            }
            else
            {
                m_TeaAnimations[index].Play("TeaAnimation_Begin" + index);
            }
        }
    }

    /// <summary>
    /// The default clip has no turned variant and is started only when it is not already playing.
    /// </summary>
    public void PlayTeaAnimationDefault(int index)
    {
        if (m_TeaAnimations[index].IsPlaying("TeaAnimation_Default" + index) == false)
        {
            m_TeaAnimations[index].Play("TeaAnimation_Default" + index);
        }
    }

    public void PlayTeaAnimationEnd(int index)
    {
        if (m_TeaAnimations[index].IsPlaying("TeaAnimation_End" + index) == false)
        {
            if (objManager.TurnFlag == true)
            {
                m_TeaAnimations[index].Play("TeaAnimation_End" + index + "___turn");
            }
            else
            {
                m_TeaAnimations[index].Play("TeaAnimation_End" + index);
            }
        }
    }

    #endregion //TeapotAnimationAndTeaAnimation

    /// <summary>
    /// Serializable so routes can be edited in the Inspector.
    /// </summary>
    [Serializable]
    public class Route
    {
        public Vector3 sitStartPoint;
        public int sitPointIndex;
    }

    /// <summary>
    /// Passed through CreateParam to the character state and handed back to Finish, whose index
    /// must still be the claimed seat.
    /// </summary>
    [Serializable]
    public class RoutineParam
    {
        public bool teaPourFlag;
        public Vector3 entryPoint;
        public Vector3 sitStartPoint;
        public Vector3 sitPoint;
        public Vector3 lookPoint;
        public int index;
    }
}
