/*
 * Lets characters claim entry points around a pond-and-bridge decoration and gives each claimant
 * the route and action it should perform. IsUsable finds the first free entry point within
 * ENTRY_DISTANCE_LIMIT_SQR of the character and marks it in the used bitmask. It then packs that
 * index's entry, middle and action points, action type, ripple object and time range into a
 * RoutineParam for the Decoparts_PondAndBridge state. Finish must later be called with the
 * returned useFlag to release the slot. When simultaneousUse is false, any claimed slot makes the
 * whole decoration busy.
 */
using UnityEngine;




public class PondAndBridge : DecopartsManager
{
    public enum ActionType
    {
        WalkThroughBridge,
        WatchFishes,
        SleepNearbyPond,
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 middlePoint;
        public Vector3 actionPoint;
        public ActionType actionType;
        public GameObject ripple;
        public int useFlag;
        public float minActionTime;
        public float maxActionTime;
    }
    
    [SerializeField]
    private bool simultaneousUse;

    [SerializeField]
    public Vector3[]        entryPoints;

    [SerializeField]
    public Vector3[]        middlePoints;

    [SerializeField]
    public Vector3[]        actionPoints;

    [SerializeField]
    private ActionType[]    ActionTypes;

	[SerializeField]
	private UnityEngine.GameObject	m_Ripple;
	
	/// <summary>
	/// Bitmask of claimed entry points, where bit i is set while entry point i is in use. Only
	/// Awake, IsUsable and Finish change it.
	/// </summary>
	int	used;


	[System.Serializable]
    public class MakeRoute {
        public Vector3[] m_Route;
        
        public Vector3[] getRoute()
        {
            if (m_Route.Length < 1)
            {
                return null;
            }
            
            return m_Route;
        }
    }

    [SerializeField]
    public MakeRoute[] m_BridgeRoute;


    [SerializeField]
    public int Prob_tumble = 30;

    [SerializeField]
    public int StopCenterBridge = 25;

    [SerializeField]
    private float minActionTime = 5.0f;

    [SerializeField]
    private float maxActionTime = 10.0f;
    

    CharacterState changeState = CharacterState.Decoparts_PondAndBridge;

	#region Properties

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }
    
	public override bool IsBusy()
	{
		return used != 0;
	}
	
	public override bool IsAllBusy()
    {
        // With simultaneousUse, every bit must be set before it counts as fully busy. For three
        // entry points the full mask is (1 << 3) - 1 = 7 (binary 111).
        return (!simultaneousUse && used != 0) || (simultaneousUse && used == ((1 << entryPoints.Length) - 1));
    }

	public override bool IsPlayingAnimation()
	{
        return simultaneousUse ? IsAllBusy() : IsBusy();
	}

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        if (simultaneousUse)
        {
            return (((1 << entryPointIndex) & used) != 0);
        }
        else
        {
            return used != 0;
        }
    }

	protected override void Awake()
	{
        base.Awake();

		used = 0;
	}

    public void Finish(int useFlag)
    {
        // Clears only the bits passed in, so other claimants keep their slots. Passing 0 changes
        // nothing.
        used &= ~useFlag;
    }

    #endregion

    protected override Param IsUsable(Character chara)
    {
        // In exclusive mode, one claimant locks out everyone else.
        if (!simultaneousUse && (used != 0))
        {
            return null;
        }

        Vector3 pos = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < entryPoints.Length; ++i)
        {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);

            int usedFlag = (1 << i);

            if ((usedFlag & used) != 0)
            {
                continue;
            }

            // Compares the turn-corrected entry point with the character's position taken relative
            // to this decoration.
            if ((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // The bit is set before the parameter is built, so the slot stays claimed until Finish
            // is called with param.useFlag.
            used |= usedFlag;

            RoutineParam param = new RoutineParam();
            param.entryPoint    = TransformPoint(entryPoints[i]);
            param.middlePoint   = TransformPoint(middlePoints[i]);
            param.actionPoint   = TransformPoint(actionPoints[i]);
            
            param.actionType    = ActionTypes[i];

            
			param.ripple        = m_Ripple;
            

            param.useFlag		= usedFlag;
            param.minActionTime = minActionTime;
            param.maxActionTime = maxActionTime;

            return CreateParam(changeState, param);
        }

        return null;
    }
}
