/*
 * Runs a stand where characters claim numbered spots, with bit i of used set while spot i is
 * taken. IsUsable sets the bit and Finish clears it, while Assign and Release record which
 * character state holds the spot. The first three indices report readiness through isGetReady and
 * the rest are treated as audience. Shared positions such as the toss position are built from
 * occupied audience spots and converted with TransformPoint.
 */
using UnityEngine;

public class VictoryStand : DecopartsManager
{
	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Vector3[] actionPoints;
	[SerializeField]
	public Vector3[] landingPoints;
	[SerializeField]
	private ActionType[] types;
	[SerializeField]
	private Vector3 EndPosition; //画面外

	[SerializeField]
	private bool simultaneousUse = true;
	[SerializeField]
	public float waitActionInterval =0.5f;
	[SerializeField]
	public float maxWaitTime = 10f;
	[SerializeField]
	public int minActionTime = 5;
	[SerializeField]
	public int maxActionTime = 10;
	[SerializeField]
	public int ProbabilityGetAngry = 0;
	[SerializeField]
	public int ProbabilityAllSleeping = 0;

	private CharacterState_Decoparts_VictoryStand[] charas;
	private bool[] getReady;
	private int used;

	private const int MAX_PLAYER_NUMBER = 3;

	public enum ActionType
	{
		Toss,
		Second,
		Third,
		Audience,
	}

	public class RoutineParam
	{
		public int characterIndex;
		public bool getReady;
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Vector3 landingPoint;
		public ActionType type;
	}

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
		// The stand is full when all bits below entryPoints.Length are set; with five entry points
		// the mask is 31.
		return used == (1 << entryPoints.Length) - 1;
	}

	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (1 << entryPointIndex & used) != 0;
	}

	public void Finish(RoutineParam param)
	{
		int index = param.characterIndex;
		used &= ~(1 << index);
		charas[index] = null;
	}
	
	protected override void Awake()
	{
		base.Awake();
		charas = new CharacterState_Decoparts_VictoryStand[entryPoints.Length];
		getReady = new bool[entryPoints.Length];
		used = 0;
	}

	public void Assign(CharacterState_Decoparts_VictoryStand chara,RoutineParam param)
	{
		charas[param.characterIndex] = chara;
		getReady[param.characterIndex] = false;
 
	}
	public void Release(CharacterState_Decoparts_VictoryStand chara,RoutineParam param){
		int index = param.characterIndex;
		// The slot is only cleared if it still holds this same state, so a later occupant is not
		// dropped.
		if (charas[index] == chara){
			charas[index] = null;
			
		}
		
		getReady[param.characterIndex] = false;
	}

	public Vector3[] getRoute(RoutineParam param)
	{
		// The arrays are rebuilt on every call, so converting them in place below never compounds
		// the transform.
		Vector3[] route1 = { //順番1
			new Vector3(1.00f,0.50f,-1.51f),//主人公側
			new Vector3(4.00f,2.00f,-0.01f),//応援側
		};
		Vector3[] route2 = { //順番2
			new Vector3(-3.00f,2.50f,0.49f),//主人公側
			new Vector3(0.00f,4.00f,1.99f),//応援側
		};
		
		Vector3[] route;
		// Odd indices take route2 and even ones take route1; for example, index 3 uses route2 and
		// index 4 uses route1.
		if (param.characterIndex % 2 != 0) {
			route = route2;
		} else {
			route = route1;
		}
		
		for (int i = 0; i < route.Length; i++) {
			route[i] = TransformPoint(route[i]);
		}
		
		return route;
	}

	public void isGetReady(RoutineParam param,bool flag)
	{
		getReady[param.characterIndex] = flag;
		return;
	}

	public bool IsAllGetReadyAction()
	{
		bool result = true;
		// Only indices 0 to 2 are checked, so getReady needs at least three entries.
		for(int i=0; i < MAX_PLAYER_NUMBER; i++) {
			result = result && getReady[i];
		}
		return result;
	}

	public Vector3 getFirstPersonPosition()
	{
		return TransformPoint(landingPoints[0]);
	}

	public int getCurrentAudienceNum()
	{
		CharacterState_Decoparts_VictoryStand[] audience = GetAudience();
		int num = 0;
		for (int i = 0; i < audience.Length; i++) {
			if (charas[MAX_PLAYER_NUMBER+i] != null) {
				num++;
			}
		}
		return num;
	}

	public bool IsSufficientAudienceNum()
	{
		int max = (entryPoints.Length-MAX_PLAYER_NUMBER);

		// More than half the audience spots, rounded up, must be filled. With 8 entry points there
		// are 5 audience spots; Ceil(2.5) is 3, so 4 or more are needed.
		if (getCurrentAudienceNum() > Mathf.Ceil(max/2f)) {
			return true;
		} else {
			return false;
		}
	}

	public CharacterState_Decoparts_VictoryStand[] GetAudience()
	{
		CharacterState_Decoparts_VictoryStand[] audience = new CharacterState_Decoparts_VictoryStand[entryPoints.Length-MAX_PLAYER_NUMBER];
		for (int i = 0; i < audience.Length; i++) {
			audience[i] = charas[MAX_PLAYER_NUMBER+i];
		}
		return audience;
	}

	public Vector3 getTossPosition()
	{
		Vector3 allAudiencePosition = Vector3.zero;
		CharacterState_Decoparts_VictoryStand[] audience = GetAudience();
		for (int i = 0; i < audience.Length; i++) {
			if (charas[MAX_PLAYER_NUMBER+i] != null) {
				// Local action points of the occupied audience spots are summed here, then
				// averaged below before conversion to world space.
				allAudiencePosition += actionPoints[MAX_PLAYER_NUMBER+i];
			}
		}
		allAudiencePosition /= getCurrentAudienceNum();
		// Depth is set after averaging, so it never comes from the averaged points.
		allAudiencePosition.z = -0.001f;
		return TransformPoint(allAudiencePosition);
	}

	public Vector3 getEndPosition()
	{
		return TransformPoint(EndPosition);
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 target = chara.transform.localPosition - transform.localPosition;
		// Here the character offset is turned into the stand's frame and compared with the raw
		// entry points, whereas the returned points go through TransformPoint.
		target = RevisionTurn(target);
		
		for (int i = 0; i < entryPoints.Length; i++)
		{
			int flag = 1 << i;
			if ((flag & used) != 0)
			{
				continue;
			}
			if ((entryPoints[i] - target).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// actionPoints, landingPoints and types are read by the same index, so each must be at
			// least as long as entryPoints.
			used |= flag;
			
			RoutineParam p = new RoutineParam();

			p.entryPoint = TransformPoint(entryPoints[i]);
			p.actionPoint = TransformPoint(actionPoints[i]);
			p.landingPoint = TransformPoint(landingPoints[i]);
			p.characterIndex = i;
			p.type = types[i];
			
			return CreateParam(CharacterState.Decoparts_VictoryStand,p);
		}
		return null;
	}
}
