/*
 * Offers places on the salt flat. IsUsable takes a free seat and passes its points, timing range,
 * fade speed and seat bit to the routine. The reflection mask is shared, so SetActiveMask counts
 * requests and shows the mask while any remain.
 */
using UnityEngine;

/// <summary>
/// ウユニ塩湖（水鏡の上で遊ぶ：映り込みはマスクで表示）
/// </summary>
public class SalarDeUyuni : SeatDecoparts
{
	public class RoutineParam
	{
		public Vector3	entryPoint;		// 以下すべて相対位置
		public Vector3	middlePoint;
		public Vector3	actionPoint;
		public float	minActionTime;
		public float	maxActionTime;
		public float	colorAlphaSpeed;	// 映り込みの濃さが変わる速さ
		public int		useFlag;
	}

	[SerializeField] Vector3[]	middlePoints;
	[SerializeField] Vector3[]	actionPoints;
	[SerializeField] float		minActionTime = 10f;
	[SerializeField] float		maxActionTime = 20f;
	[SerializeField] float		colorAlphaSpeed = 1f;
	[SerializeField] GameObject	mask;		// 映り込み用マスク
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_SalarDeUyuni;

	int maskCount;

	protected override void Awake()
	{
		base.Awake();
		// Hidden until the first character turns it on.
		mask.SetActive(false);
	}

	/// <summary>
	/// 映り込みマスク（上にいるキャラの数で管理）
	/// </summary>
	public void SetActiveMask(bool active)
	{
		// True adds one and false removes one, clamped at zero; e.g. true, true, false leaves the
		// mask shown.
		maskCount = Mathf.Max(0, maskCount + (active ? 1 : -1));
		mask.SetActive(maskCount > 0);
	}

	protected override Param IsUsable(Character chara)
	{
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		param.entryPoint		= RevisionTurn(entryPoints[i]);
		param.middlePoint		= RevisionTurn(middlePoints[i]);
		param.actionPoint		= RevisionTurn(actionPoints[i]);
		param.minActionTime		= minActionTime;
		param.maxActionTime		= maxActionTime;
		param.colorAlphaSpeed	= colorAlphaSpeed;
		// Seat index as a bit, e.g. seat 3 gives 8.
		param.useFlag			= 1 << i;
		return CreateParam(changeState, param);
	}
}
