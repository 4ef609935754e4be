/*
 * Runs a mini train ride that cycles forever. It accepts riders, waits for all of them to board,
 * speeds up, runs for a random time, slows to a stop, then makes everyone get off and waits for
 * them to leave. Riders take seats through Assign while acceptance is open and return them through
 * Release. _Routine flips acceptable and drives VelocityPersent, while Update turns that speed
 * into a rising angle passed to every child Train each frame.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ミニ電車（乗り込んだねこを乗せて一定時間走る）
/// </summary>
public class TrainMini : DecopartsManager
{
	/// <summary>
	/// Filled by Train.Assign with the chosen train and seat.
	/// </summary>
	public class RoutineParam
	{
		public Train	train;			// 乗る電車
		public int		sitIndex;		// 電車の座席
		public float	sitAngleOffset;	// 座席の角度
	}

	/// <summary>
	/// 角度ごとの電車の絵とキャラの姿勢
	/// </summary>
	[System.Serializable]
	public class ImageDef
	{
		public float		angle;
		public bool			turned;
		public string[]		imageName;	// 電車のスプライトごと（空なら非表示）
		public Vector3[]	position;
		public CharaAnime	charaAnime;
		public Vector3		charaOffset;
	}

	[SerializeField] public Vector3[]	entryPoints;
	[SerializeField] public Vector3[]	getOnPoints;	// 乗車前に向かう位置
	[SerializeField] public Vector3[]	exitPoints;		// 降車後に向かう位置
	[SerializeField] public ImageDef[]	defs;
	[SerializeField] public float[]		trainVelocity = { 30f, 60f, 120f };
	[SerializeField] public float		handShakePersent1 = 50f;	// 電車が握手できる速さで走る確率
	[SerializeField] public int			handShakePersent2 = 50;		// 握手する確率
	[SerializeField] public float		charaScaleInTrain = 0.8f;
	[SerializeField] public float		trainMoveRadius = 2f;
	[SerializeField] public Vector3		rotateCenter;
	[SerializeField] public Vector3		trainOffset;
	[SerializeField] public Vector3		trainCenterOffset;
	[SerializeField] public Vector3		trainPositionScale = new Vector3(1f, 1f, 0.25f);
	[SerializeField] public Vector3		charaSitOffset;
	[SerializeField] public Vector3		charaPositionScale = new Vector3(1f, 1f, 0.25f);
	[SerializeField] public Vector3		charaPositonOffset;
	[SerializeField] float				angularForce = 0.5f;	// 加速度（割合/秒）
	[SerializeField] float				maxAngularVelocity = 30f;	// 線路を回る速さ（°/秒）
	[SerializeField] float				minRunTime = 30f;
	[SerializeField] float				maxRunTime = 50f;
	[SerializeField] float				acceptTime = 7f;		// 最初の乗車から発車までの受付時間

	[HideInInspector] public Quaternion eyeRotate = Quaternion.Euler(-30f, 0, 0);

	/// <summary>
	/// Fraction of full speed, from 0 to 1, ramped up and down by _Routine.
	/// </summary>
	public float VelocityPersent { get; private set; }

	Train[] trains;
	float angle;
	bool acceptable;
	/// <summary>
	/// charas and assigned are parallel lists: the same index holds a rider and its seat, so they
	/// are added and removed together.
	/// </summary>
	List<CharacterState_Decoparts_TrainMini> charas = new List<CharacterState_Decoparts_TrainMini>();
	List<RoutineParam> assigned = new List<RoutineParam>();

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return false; }
	/// <summary>
	/// Reports busy whenever acceptance has ended, even if seats are free.
	/// </summary>
	public override bool IsAllBusy() { return !acceptable || trains.All(train => train.Full); }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return IsAllBusy(); }
	public override bool IsPlayingAnimation() { return false; }
	public override bool IsAnimationEnable() { return charas.Count == 0; }

	protected override void Awake()
	{
		base.Awake();
		trains = GetComponentsInChildren<Train>();
	}

	void Start()
	{
		StartCoroutine(_Routine());
	}

	protected override void Update()
	{
		base.Update();
		// Example: with maxAngularVelocity 30 and VelocityPersent 0.5, a 0.1 s frame advances the
		// angle by 1.5°, wrapped below 360.
		angle = (angle + Time.deltaTime * maxAngularVelocity * VelocityPersent) % 360f;
		foreach (var train in trains)
			train.UpdateTransform(angle);
		// Music stops while the object is not fixed on the map.
		if (objManager != null && objManager.IsFixed() == false)
			StopBGM();
	}

	/// <summary>
	/// 空いている電車の座席を取る（取れなければ null）
	/// </summary>
	public RoutineParam Assign(CharacterState_Decoparts_TrainMini chara)
	{
		if (!acceptable)
			return null;
		var param = new RoutineParam();
		// Any stops at the first train whose Assign succeeds, so seats fill in child order. The
		// rider is listed only when a seat was found.
		if (!trains.Any(train => train.Assign(param)))
			return null;
		charas.Add(chara);
		assigned.Add(param);
		return param;
	}

	public void Release(RoutineParam param)
	{
		int index = assigned.IndexOf(param);
		// Unknown or already released params are ignored, so a second Release has no effect.
		if (index < 0)
			return;
		param.train.Release(param);
		assigned.RemoveAt(index);
		charas.RemoveAt(index);
	}

	public MovePath GetGetOnPath(RoutineParam param)
	{
		// The seat position is brought into the unturned local frame, so the nearest boarding
		// point is picked in the same frame as getOnPoints.
		Vector3 sitPoint = RevisionTurn(param.train.GetCharaInfo(param).position - transform.localPosition);
		return _Path(Util.GetNearPoint(sitPoint, getOnPoints));
	}

	public MovePath GetGetOffPath(RoutineParam param)
	{
		Vector3 sitPoint = RevisionTurn(param.train.GetCharaInfo(param).position - transform.localPosition);
		return _Path(Util.GetNearPoint(sitPoint, exitPoints));
	}

	MovePath _Path(Vector3 point)
	{
		MovePath path = new MovePath();
		// Builds a one-point running path to the chosen point, converted back to map space.
		path.points = new MovePath.Point[] { new MovePath.Point(TransformPoint(point), MovePath.Type.Running) };
		return path;
	}

	/// <summary>
	/// 受付・発車・停車・降車をくり返す
	/// </summary>
	IEnumerator _Routine()
	{
		for (;;) {
			foreach (var train in trains)
				train.ResetSitParam();
			acceptable = true;
			float limit = 0f;
			// With no riders this waits indefinitely. After the first rider arrives, limit counts
			// up, and acceptance closes after acceptTime seconds or as soon as every train is
			// full.
			while (charas.Count == 0 || (limit < acceptTime && trains.Any(train => !train.Full))) {
				if (charas.Count > 0)
					limit += Time.deltaTime;
				yield return null;
			}
			acceptable = false;

			// Waits until every listed rider reports DoesGetOn.
			while (!charas.All(chara => chara.DoesGetOn))
				yield return null;	// 全員乗るまで待つ

			Working = true;
			PlayBGM();
			foreach (var train in trains)
				train.StartWork();
			float runTime = Random.Range(minRunTime, maxRunTime);
			// The run ends early if every rider has released its seat. With angularForce 0.5 per
			// second, speed goes from 0 to full in 2 seconds.
			while (runTime > 0f && charas.Count > 0) {
				VelocityPersent = Mathf.Min(1f, VelocityPersent + angularForce * Time.deltaTime);
				runTime -= Time.deltaTime;
				yield return null;
			}
			Working = false;
			// Slows down at the same rate it sped up.
			while (VelocityPersent > 0f) {
				VelocityPersent = Mathf.Max(0f, VelocityPersent - angularForce * Time.deltaTime);
				yield return null;
			}
			StopBGM();
			foreach (var train in trains)
				train.StopWork();

			// Tells each rider to get off; the loop below waits until all of them have released
			// their seats.
			foreach (var chara in charas)
				chara.GetOff();
			while (charas.Count > 0)
				yield return null;	// 全員降りるまで待つ
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
			return null;
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		foreach (var entryPoint in GetEntryPoints()) {
			if ((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
			// The parameter is empty here; seat details are filled in later by Assign.
			return CreateParam(CharacterState.Decoparts_TrainMini, new RoutineParam());
		}
		return null;
	}
}
