/*
 * Manages a line of characters waiting at the waitPoints in front of a decoration. Slot 0 is the
 * front, and moving forward lowers the index (NextWaitPoint). The character behind has index + 1
 * (PrevWaitPoint). charas records which queue state occupies each slot: IsUsable offers a free
 * slot near the character, Assign claims it, MoveNextWaitPoint and SkipWaitPoint move a character
 * forward, and ReleaseWaitPointSafe frees it. TryAccept and Update form a cooldown that limits how
 * often acceptance succeeds, and RevisionTurn mirrors positions when the object is turned.
 */
using UnityEngine;
using System.Linq;




public class QueueSystem : MonoBehaviour
{
	public class RoutineParam
	{
		public int waitPointIndex;
		public QueueSystem queueSystem;
	}
	
    [SerializeField]
    public int lookToDecoparts;

    [SerializeField]
    public int turnParsent;

    [SerializeField]
    public int danceParsent;

    [SerializeField]
    public bool fixedSleepDirection;

    [SerializeField]
    public bool sleepDirection;

    ObjectManager objManager;

    DecopartsManager decoparts;
    
    /// <summary>
    /// Cooldown left before TryAccept succeeds again; Update counts it down each frame.
    /// </summary>
    float acceptIntervalTimer;

    [SerializeField]
    public float minCheckInterval = 0.1f;
    
    [SerializeField]
    public float maxCheckInterval = 0.5f;

    [SerializeField]
    public float minSleepTime = 5f;

    [SerializeField]
    public float maxSleepTime = 10f;

    [SerializeField]
    public float actionInterval = 1.5f;

    [SerializeField]
    public float minLookAround = 3f;

    [SerializeField]
    public float maxLookAround = 5f;
    
    [SerializeField]
    public int sleepParsent = 30;

    [SerializeField]
    public int lookAroundParsent = 10;

    [SerializeField]
    public int skippedParsentOnSkippable = 30;

    [SerializeField]
    public int wakeupParsentOnSkippable = 30;
    
    [SerializeField]
    public float acceptInterval = 0.8f;
    
	[SerializeField]
	public Vector3 entryPoint;
	
	[SerializeField]
	public Vector3[] shortCutPoints;
	
	[SerializeField]
    public Vector3[] waitPoints;
	
	/// <summary>
	/// One slot per wait point, sized in Awake; null means the slot is free.
	/// </summary>
	private CharacterState_Decoparts_QueueSystem[] charas;

    [SerializeField]
    public CharacterState transitionState;
    
    
	void Awake()
	{
		charas 			= new CharacterState_Decoparts_QueueSystem[waitPoints.Length];
		objManager = GetComponent<ObjectManager>();
        decoparts = GetComponent<DecopartsManager>();
	}
	
	#region
	
	public bool TryAccept()
	{
		if (acceptIntervalTimer > 0f)
		{
			return false;
		}

		// With acceptInterval 0.8, a success blocks further calls for about 0.8 seconds of frame
		// time.
		acceptIntervalTimer = acceptInterval;
		return true;
	}

    void Update()
    {
        if (acceptIntervalTimer <= 0f)
        {
            return;
        }

        acceptIntervalTimer -= Time.deltaTime;
    }

    public bool IsSleepingPrevChara(CharacterState_Decoparts_QueueSystem chara)
    {
        // Index + 1 is the slot behind this character.
        int prevWaitPoint = chara.WaitPointIndex + 1;

        if (charas.Length <= prevWaitPoint || charas[prevWaitPoint] == null)
        {
            return false;
        }

        return charas[prevWaitPoint].Sleeping;
    }

    public void WalkupPrevChara(CharacterState_Decoparts_QueueSystem chara)
    {
        // The slot behind must exist and be occupied; IsSleepingPrevChara checks both.
        charas[chara.WaitPointIndex + 1].WakeUp();
    }
	
	public bool IsWaited(int index)
	{
		return charas[index] != null;
	}
	
	/// <summary>
	/// Positions are converted through the DecopartsManager's TransformPoint, so wait points are
	/// expressed in its local space.
	/// </summary>
	public Vector3 GetWaitPointPosition(CharacterState_Decoparts_QueueSystem chara)
	{
		return decoparts.TransformPoint(waitPoints[chara.WaitPointIndex]);
	}

    public Vector3 GetNextWaitPointPosition(CharacterState_Decoparts_QueueSystem chara)
    {
        int waitPoint = NextWaitPoint(chara.WaitPointIndex);

        return decoparts.TransformPoint(waitPoints[waitPoint]);
    }

    public Vector3 GetPrevWaitPointPosition(CharacterState_Decoparts_QueueSystem chara)
    {
        int waitPoint = PrevWaitPoint(chara.WaitPointIndex);
        
        return decoparts.TransformPoint(waitPoints[waitPoint]);
    }

    public Vector3 GetSkipPointPosition(CharacterState_Decoparts_QueueSystem chara)
    {
        return decoparts.TransformPoint(shortCutPoints[chara.WaitPointIndex]);
    }

    public void WalkupNextChara(CharacterState_Decoparts_QueueSystem chara)
    {
        // The slot one ahead of this character; if it is empty, nothing happens.
        int prev = NextWaitPoint(chara.WaitPointIndex);

        CharacterState_Decoparts_QueueSystem prevChara = charas[prev];
        if (prevChara != null)
        {
            prevChara.WakeUp();
        }
    }
    
    public CharacterState_Decoparts_QueueSystem GetNextChara(CharacterState_Decoparts_QueueSystem chara)
    {
        // Returns the character one slot ahead, or null for the front slot.
        int nextInd = chara.WaitPointIndex;

        if (nextInd <= 0)
        {
            return null;
        }
        
        return charas[nextInd - 1];
    }
	
	public void MoveNextWaitPoint(CharacterState_Decoparts_QueueSystem chara)
	{
		// Post-decrement: the old slot is cleared first, then the character is written into the
		// slot one closer to the front.
		charas[chara.WaitPointIndex--] = null;
		charas[chara.WaitPointIndex]  = chara;
	}
	
	public void ReleaseWaitPointSafe(CharacterState_Decoparts_QueueSystem chara)
	{
        if (chara == null)
        {
            return;
        }

        int assignedIndex = chara.WaitPointIndex;
        // Clears the slot only if this character still owns it, so a slot already taken by another
        // character is left alone.
        if (charas[assignedIndex] == chara)
        {
            charas[assignedIndex] = null;
        }
	}
	
	public bool IsTop(CharacterState_Decoparts_QueueSystem chara)
	{
		return chara.WaitPointIndex == 0;
	}
	
	public int NextWaitPoint(int index)
	{
		return index - 1;
	}

    public int PrevWaitPoint(int index)
    {
        return index + 1;
    }

    public bool IsSkippable(CharacterState_Decoparts_QueueSystem chara)
    {
        int current = chara.WaitPointIndex;
        if (current <= 1) // 先頭、または2番目の子は飛ばせない
        {
            return false;
        }
        
        // 前の子が寝ているかどうか
        CharacterState_Decoparts_QueueSystem prevChara = charas[current - 1];
        if (prevChara == null)
        {
            return false;
        }

        if (prevChara.Sleeping == false)
        {
            return false;
        }
        
        // さらに前がいないかどうか
        return charas[current - 2] == null;
    }

    /// <summary>
    /// Example: a character at slot 4, with a sleeping one at 3 and nobody at 2, clears slot 4,
    /// marks slot 3 as skipped and moves into slot 2. IsSkippable checks these conditions.
    /// </summary>
    public void SkipWaitPoint(CharacterState_Decoparts_QueueSystem chara)
    {
        charas[chara.WaitPointIndex] = null;
        charas[chara.WaitPointIndex - 1].BeSkiped = true;
        chara.WaitPointIndex -= 2;
        charas[chara.WaitPointIndex] = chara;
    }
    
    public bool Assign(CharacterState_Decoparts_QueueSystem chara, RoutineParam param)
	{
		// The index is written to the character even when the claim fails.
		chara.WaitPointIndex = param.waitPointIndex;
		
		// 既に誰かに割り当てられていた。これ以上はキューを増やしてはならない。
		if (charas[chara.WaitPointIndex] != null)
		{
			return false;
		}
		
		charas[chara.WaitPointIndex] = chara;
		
		return true;
	}

	public DecopartsManager.Param IsUsable(Character chara)
	{
		// The character's offset from this object, mirrored when turned, is compared against the
		// unmirrored waitPoints.
		Vector3 pos = RevisionTurn(chara.transform.localPosition - this.transform.localPosition);

        // 割り当てられない可能性があるので、一つずつチェック
        for (int i = 0; i < waitPoints.Length; ++i)
        {
            if (charas[i] != null)
            {
                continue;
            }

            Vector3 wp = waitPoints[i];

            // A squared threshold of 0.1 means within about 0.32 units of a wait point.
            if ((wp - pos).sqrMagnitude > 0.1f)
            {
                continue;
            }

            RoutineParam param = new RoutineParam();
            param.waitPointIndex = i;
            param.queueSystem = this;

            // The parameter is built directly, with this object's DecopartsManager as owner.
            return new DecopartsManager.Param(decoparts, param, CharacterState.Decoparts_QueueSystem);
        }
        
        return null;
    }
    
    public Vector3[] GetEntryPoints()
    {
        return RevisionTurn(waitPoints);
    }
	
	public bool Any()
	{
		return charas.Any(c => c != null);
	}
	
    public bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return charas[entryPointIndex] != null;
    }
    
    public bool IsTurned()
    {
        return objManager != null && objManager.TurnFlag;
    }
    
    public Vector3 RevisionTurn(Vector3 p)
    {
        if (!IsTurned())
        {
            return p;
        }

        // Mirrors across the local x axis, so (1, 2, 0) becomes (-1, 2, 0) while TurnFlag is set.
        p.x = -p.x;

        return p;
    }
    
    public Vector3[] RevisionTurn(Vector3[] p)
    {
        // Applies the single-point mirror to every element, returning a new array.
        return System.Array.ConvertAll(p, RevisionTurn);
    }
    
	#endregion
}
