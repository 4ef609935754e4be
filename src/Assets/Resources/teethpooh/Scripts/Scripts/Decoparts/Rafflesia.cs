/*
 * Lets one character at a time water a rafflesia from one of its sides. IsUsable refuses while
 * used is set and then passes a random check against wateringParsent. It pairs the first entry
 * point in range with the watering point of the same index for the Decoparts_Rafflesia state;
 * Finish clears used.
 */
using UnityEngine;

public class Rafflesia : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;

        public Vector3 wateringPoint;
    }

    bool used;

    [SerializeField]
    public float wateringParsent = 0.5f;

    [SerializeField]
    public Vector3[]        entryPoints = new Vector3[]{ new Vector3(-2f, 1f, -0.01f), new Vector3(2f, 1f, -0.01f) };

    [SerializeField]
    public Vector3[]        wateringPoints = new Vector3[]{ new Vector3(-1.6f, 1f, -0.01f), new Vector3(1.6f, 1f, -0.01f)};

	protected override void Awake()
	{
        base.Awake();
		used = false;
	}
	
	#region Properties
	
	public override bool IsBusy()
	{
		return used;
	}
	
	public override bool IsAllBusy()
    {
        // Always false, so the decoration is never reported as fully busy, even while used is set.
        return false;
    }
    
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return IsAllBusy();
    }
    
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public void Finish()
    {
        used = false;
    }

    #endregion

    protected override Param IsUsable(Character chara)
    {
        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        if (used)
        {
            return null;
        }

        // Random.value lies in [0, 1], so with 0.5 roughly half the calls are refused before any
        // distance check.
        if (Random.value > this.wateringParsent)
        {
            return null;
        }

        for (int i = 0; i < entryPoints.Length; ++i)
        {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);
            if ((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            used = true;

            RoutineParam param = new RoutineParam();
            // entryPoints and wateringPoints are paired by index, so both arrays need the same
            // length.
            param.wateringPoint = RevisionTurn(wateringPoints[i]);
            param.entryPoint = entryPoint;

            return CreateParam(CharacterState.Decoparts_Rafflesia, param);
        }

        return null;
    }
}
