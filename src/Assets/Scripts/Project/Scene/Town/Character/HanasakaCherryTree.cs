/*
 * Runs a cherry tree that one character at a time can visit. Update counts up the time since the
 * last visit while the tree is free and in bloom, and withers the tree after m_WitherTime.
 * RecoverTree and Finish restore the bloom, free the tree and zero the timer. IsUsable hands out
 * absolute entry and action points for the entry point nearest the character.
 */
using UnityEngine;

/// <summary>
/// 花咲かチェリーの木（時間がたつと枯れ、ねこの応援で花が戻る）
/// </summary>
public class HanasakaCherryTree : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3	entryPoint;		//!< 入口（絶対位置）
		public Vector3	actionPoint;	//!< アクション位置（絶対位置）
	}

	[SerializeField] private Vector3[]	entryPoints;
	[SerializeField] private Vector3[]	actionPoints;
	[SerializeField] private Vector3	centerPoint;
	[SerializeField] public int			minActionCount = 2;
	[SerializeField] public int			maxActionCount = 5;
	[SerializeField] public float		m_ActionWaitTime = 1.0f;
	[SerializeField] public float		m_RecoverWaitTime = 1.0f;
	/// <summary>
	/// Default 600 s.
	/// </summary>
	[SerializeField] private float		m_WitherTime = 600.0f;	//!< 誰も来ないと枯れるまでの時間
	[SerializeField] private GameObject	m_BloomObject;
	[SerializeField] private GameObject	m_WitherObject;
	[SerializeField] private ParticleSystem m_Effect;
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_HanasakaCherryTree;

	/// <summary>
	/// Only advances while the tree is unused and blooming; Finish sets it back to zero.
	/// </summary>
	[HideInInspector] public float	m_DeltaTime = 0.0f;	//!< 最後に来てからの時間
	[HideInInspector] public bool	m_IsWither = false;

	/// <summary>
	/// Single-user flag: 0 is free, 1 is in use.
	/// </summary>
	private int used;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	/// <summary>
	/// With one user, busy, all busy and busy at any entry point all mean the same thing.
	/// </summary>
	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used != 0; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return IsAllBusy(); }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	protected override void Awake()
	{
		base.Awake();
		used = 0;
		// Starts every tree in bloom, whatever the scene had active.
		_SetWither(false);
	}

	protected override void Update()
	{
		base.Update();
		// The wither clock stops while a character is at the tree and once it has withered.
		if (used != 0 || m_IsWither)
			return;
		m_DeltaTime += Time.deltaTime;
		// With the default 600 s, a tree left alone for just over ten minutes withers.
		if (m_DeltaTime > m_WitherTime)
			_SetWither(true);
	}

	private void _SetWither(bool wither)
	{
		m_IsWither = wither;
		m_BloomObject.SetActive(!wither);
		m_WitherObject.SetActive(wither);
	}

	/// <summary>
	/// 木の中心（絶対位置）
	/// </summary>
	public Vector3 GetCenter()
	{
		return TransformPoint(centerPoint);
	}

	public void RequestEffect()
	{
		m_Effect.Play();
	}

	public void RecoverTree()
	{
		// Only switches the visuals back to bloom; Finish resets the use flag and the timer.
		_SetWither(false);
	}

	public void Finish()
	{
		used = 0;
		m_DeltaTime = 0.0f;
	}

	protected override Param IsUsable(Character chara)
	{
		// Refuses a second character while the first is still here.
		if (IsAllBusy())
			return null;

		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++) {
			// The first entry point within the squared limit is used, not the nearest one.
			if ((RevisionTurn(entryPoints[i]) - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

			// Set while the tree is being offered, so a second request is refused before the state
			// even starts.
			used = 1;
			RoutineParam param = new RoutineParam();
			// Raw points are converted straight to absolute positions.
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.actionPoint = TransformPoint(actionPoints[i]);
			return CreateParam(changeState, param);
		}
		return null;
	}
}
