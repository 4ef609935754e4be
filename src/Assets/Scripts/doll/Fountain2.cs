/*
 * Fountain decoration that several characters can use at once, one per entry point, tracked as
 * bits in useBit. IsUsable looks for the first free entry point within reach of a character and
 * sets its bit. It returns a RoutineParam holding that point in world space, the bit and the
 * starting move point. Finish clears the bit when the routine ends. The busy and animation queries
 * all read the same mask, and the ripple helpers spawn effects and play the ripple sound at a
 * character's position.
 */
using UnityEngine;
using System.Collections.Generic;

public class Fountain2 : DecopartsManager
{
	public enum MoveMethod {
		Walk	= 0,	//歩く
		Run		= 1,	//走る
		Jump	= 2,	//ジャンプ
	}

	public enum ActionType {
		Touch	= 0,	//いたずらしてみる
		Sit		= 1,	//座る
		Glad	= 2,	//喜ぶ
	}
	
	[System.Serializable]
	public class RoutineParam
	{
		// 入り口
		public Vector3 entryPoint;

		// 利用マスク
		public int			useMask;
		// 行動開始行動ポイント
		public int			movePointIndex;
	}

    [System.Serializable]
    public class MovePoint
    {
        // 移動の仕方
        public MoveMethod   method;
		// 行動ポイントの座標
        public Vector3      point;
		// ここで処理を〆るか
		public bool			exit;
		// この行動ポイントからの移動先候補と比率
		public List<int>	moveRatio;
		// この行動ポイントからの行動候補と比率
		public List<int>	actionRatios;
	}
	
    [System.Serializable]
    public class Action
    {
        // 動作の方向
        public Character.DIRECTION direction;
		// 動作
		public ActionType	type;
		// 行動の時間、力加減など浮動小数点値で表現できるパラメータ
		public float		floatParam1;
		// 行動の時間、力加減など浮動小数点値で表現できるパラメータ
		public float		floatParam2;
		// ベクトル値で表現できるパラメータ
        public Vector3      vectorParam1;
    }
	
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }
    
    public override bool IsBusy()
    {
		return !(useBit == 0);
    }

	public override bool IsAllBusy()
	{
		return useBit == allUseBit;
	}

    // アニメーション中か
    public override bool IsPlayingAnimation()
    {
		// Reports animation only while every entry point is taken, which is the same test as
		// IsAllBusy.
		return useBit == allUseBit;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
		// Bit i stands for entryPoints[i]. For example, index 2 tests mask 4.
		return (((1 << entryPointIndex) & useBit) != 0);
    }
	
	public override bool IsAnimationEnable()
	{
		return useBit == 0;
	}
	
	public void CreateFrolicRipple(Character chara)
    {
        GameObject ripple = (GameObject)Instantiate(frolicRipple);
        ripple.transform.parent = transform;
        ripple.transform.position = chara.transform.position + frolicRippleOffset;
        SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
    }
	
	public void CreateTouchRipple(Character chara)
    {
        GameObject ripple = (GameObject)Instantiate(touchRipple);
        ripple.transform.parent = transform;
		Vector3 offset = chara.transform.position;
        // A character left of the fountain gets the offset as set. Otherwise the offset's X is
        // negated.
        if (chara.transform.localPosition.x < transform.localPosition.x) {
            offset += touchRippleOffset;
        } else {
            offset += Vector3.Scale(new Vector3(-1f, 1f, 1f), touchRippleOffset);
        }
		
        ripple.transform.position = offset;
        SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
	}

    protected override void Awake()
    {
        base.Awake();
		
		// All-busy mask; for example, three entry points give (1<<3)-1 = 7. It is computed here
		// because it depends on the inspector array length.
		allUseBit = (1 << entryPoints.Length) - 1;  
	}
	
	public void Finish(RoutineParam param)
	{
		// Clears only the bits in the given mask, so other characters' entries stay reserved.
		useBit &= ~param.useMask;
	}
	
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// すべて使用中は
		if (IsAllBusy()) {
			return null;
		}

        // The character's offset from the fountain passes through RevisionTurn before it is
        // compared with the stored entry points.
        Vector3 characterPosition = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			// Entries are tried in array order, so the first free one within
			// ENTRY_DISTANCE_LIMIT_SQR wins. Squared distance is compared, so no square root is
			// taken.
			Vector3 entryPoint = entryPoints[i];
			int		useMask = 1 << i;
			// 他のキャラが使用していたら
			if ((useBit & useMask) != 0) {
				continue;
			}
			// 近くに入り口がなかったら
			if ((entryPoint - characterPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			// 可能設定
			RoutineParam result = new RoutineParam();
			result.entryPoint = TransformPoint(entryPoint);
			result.useMask = useMask;
			// firstMovePoint is read at the same index as entryPoints, so it must hold a value for
			// each entry.
			result.movePointIndex = firstMovePoint[i];
			// Setting the bit before returning keeps a later character from taking the same entry.
			useBit |= (1 << i);
			// 入りましょう
			return CreateParam(CharacterState.Decoparts_Fountain2, result);
		}
        return null;
	}
    
    public UnityEngine.Vector3[] entryPoints;
	public int[] firstMovePoint;
	
    [SerializeField]
    private GameObject frolicRipple;
    [SerializeField]
    private Vector3 frolicRippleOffset;

    [SerializeField]
    private GameObject touchRipple;
    [SerializeField]
    private Vector3 touchRippleOffset;
	
	public MovePoint[]	movePoints;
	public Action[]		actions;
	
	/// <summary>
	/// Bit i is set while entryPoints[i] is in use; allUseBit holds the value with every bit set.
	/// </summary>
	int useBit;
	int allUseBit;
}
