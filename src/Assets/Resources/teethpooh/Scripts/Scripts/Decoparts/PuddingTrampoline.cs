/*
 * Lets one character at a time use a pudding trampoline. IsUsable accepts a character near any
 * entry point, sets the single use flag, and passes the whole entry point array and the jump
 * position to the Decoparts_PuddingTrampoline state. Finish clears both use and Jumping so the
 * trampoline can be used again. IsPlayingAnimation reports the public Jumping flag rather than
 * use.
 */
using UnityEngine;




public class PuddingTrampoline : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3[] entryPoint;
        public Vector3 jumpPosition;
    }
    
    [SerializeField]
    public float param1;

    [SerializeField]
    public float param2;

    [SerializeField]
    public float param3;

    [SerializeField]
    public float param4;

    [SerializeField]
    public float param5;

    [SerializeField]
    public float param6;

    [SerializeField]
    public UnityEngine.GameObject childObject;




    [SerializeField]
    Vector3[] entryPoint = new Vector3[]
    {
        new Vector3(1f, .5f, .5f),
        new Vector3(1f, -.5f, -.5f),
        new Vector3(-1f, .5f, .5f),
        new Vector3(-1f, -.5f, -.5f),
    };





    [SerializeField]
    Vector3 jumpPosition = new Vector3(0, 2, -0.1f);

    /// <summary>
    /// Single occupancy flag; every busy query returns it, so entry point indices make no
    /// difference.
    /// </summary>
    bool use;
    
    public bool Jumping;

    
    public void Finish()
    {
        use = false;
        Jumping = false;
    }
    

	#region Properties

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoint);
    }
    
	public override bool IsBusy()
	{
		return use;
	}
	
	public override bool IsAllBusy()
    {
        return use;
    }

	public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return IsAllBusy();
    }

	protected override void Awake()
	{
        base.Awake();

		use = false;
	}

    public override void TapAction()
    {
        // Plays the child object's default legacy Animation clip when the trampoline is tapped.
        childObject.animation.Play();
    }
    

	public override bool IsPlayingAnimation()
	{
        return Jumping;
	}

    #endregion

    protected override Param IsUsable(Character chara)
    {
        if (use)
        {
            return null;
        }

        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        foreach (Vector3 tmpEntryPoint in entryPoint)
        {
            // The first entry point in range wins. Which one matched is not passed on, since the
            // whole array goes into the parameter.
            if ((tmpEntryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            use = true;

            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPoint;
            param.jumpPosition = jumpPosition;

            return CreateParam(CharacterState.Decoparts_PuddingTrampoline, param);
        }

        return null;
    }
}
