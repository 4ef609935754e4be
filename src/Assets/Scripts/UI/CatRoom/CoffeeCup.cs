/*
 * Runs a coffee-cup ride. Entry and usability are delegated to a QueueSystem. Riders' states call
 * Assign to get a seat in a random free cup and Release to give it back, and the charas map
 * records who holds which seat. Routine repeats a fixed cycle: open boarding, close it, wait until
 * everyone is aboard, spin up and run for a random time, slow to a stop, order everyone off, and
 * wait until every seat is released. Update places each cup from the shared angle every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// コーヒーカップ
/// 順番待ち(QueueSystem)から猫をカップに乗せて回る
/// </summary>
public class CoffeeCup : DecopartsManager
{
	public class RoutineParam
	{
		public Cup cup;
		public int sitIndex;
		public float sitAngleOffset;
	}

	/// <summary>
	/// カップの向きごとの画像と猫の座り方
	/// </summary>
	[Serializable]
	public class ImageDef
	{
		public float angle;
		public bool turned;
		public string[] imageName;
		public Vector3[] position;
		public CharaAnime charaAnime;
		public Vector3 charaOffset;
	}

	[SerializeField]
	public ImageDef[] defs;
	[SerializeField]
	public Vector3[] exitPoints;				// 降りる位置(デコパーツからの相対位置)
	[SerializeField]
	public float[] CupVelocity = { 30f, 60f, 90f, 120f };	// カップの回転速度の候補
	[SerializeField]
	public int handShakePersent1 = 30;			// 握手できるカップになる確率
	[SerializeField]
	public int handShakePersent2 = 50;			// 握手する確率
	[SerializeField]
	public float charaScaleInCup = 0.8f;
	[SerializeField]
	public float cupMoveRadius = 1.5f;
	[SerializeField]
	public Vector3 rotateCenter = Vector3.zero;
	[SerializeField]
	public Vector3 cupOffset = Vector3.zero;
	[SerializeField]
	public Vector3 cupCenterOffset = Vector3.zero;
	[SerializeField]
	public Vector3 cupPositionScale = new Vector3(1, 1, 0.25f);
	[SerializeField]
	public Vector3 charaSitOffset = new Vector3(0.3f, 0, 0);
	[SerializeField]
	public Vector3 charaPositionScale = new Vector3(1, 1, 0.25f);
	[SerializeField]
	public Vector3 charaPositonOffset = Vector3.zero;
	[SerializeField]
	public float angularForce = 3.0f;			// 角運動量
	[SerializeField]
	public float maxAngularVelocity = 30.0f;	// 最大角運動量
	[SerializeField]
	private float minRotateTime = 20f;
	[SerializeField]
	private float maxRotateTime = 30f;

	public Quaternion eyeRotate = Quaternion.Euler(-30f, 0, 0);

	/// <summary>
	/// Current spin speed as a fraction of maxAngularVelocity, from 0 to 1.
	/// </summary>
	public float VelocityPersent { get; private set; }

	private QueueSystem queue;
	private Cup[] cups;
	private bool acceptable;
	/// <summary>
	/// Boarding closes once there are riders and this deadline has passed; each new rider pushes it
	/// back.
	/// </summary>
	private long acceptLimit;
	/// <summary>
	/// Shared ride angle in degrees, kept within [0, 360).
	/// </summary>
	private float angle;
	/// <summary>
	/// Maps each handed-out seat to its rider, so Release can check ownership and GetOff can reach
	/// every rider.
	/// </summary>
	private Dictionary<RoutineParam, CharacterState_Decoparts_CoffeeCup> charas = new Dictionary<RoutineParam, CharacterState_Decoparts_CoffeeCup>();

	public override bool IsBusyByEntryPoint(int entryPointIndex) { return queue.IsBusyByEntryPoint(entryPointIndex); }
	public override Vector3[] GetEntryPoints() { return queue.GetEntryPoints(); }
	public override bool UsedQueueSystem() { return true; }
	protected override Param IsUsable(Character chara) { return queue.IsUsable(chara); }
	/// <summary>
	/// The queue is only served while boarding is open and at least one cup has room.
	/// </summary>
	public override bool AcceptableFromQueue() { return acceptable && cups.Any(cup => !cup.Full); }
	public override bool IsBusy() { return false; }
	public override bool IsAllBusy() { return false; }
	public override bool IsPlayingAnimation() { return false; }
	/// <summary>
	/// The idle animation is allowed only with no riders on board.
	/// </summary>
	public override bool IsAnimationEnable() { return charas.Count == 0; }

	protected override void Awake()
	{
		base.Awake();
		queue = GetComponent<QueueSystem>();
		cups = GetComponentsInChildren<Cup>();
	}

	void Start()
	{
		StartCoroutine(Routine());
	}

	/// <summary>
	/// 空いているカップに乗せる
	/// </summary>
	/// <returns>乗れなければnull</returns>
	public RoutineParam Assign(CharacterState_Decoparts_CoffeeCup chara)
	{
		var free = cups.Where(cup => !cup.Full).ToList();
		// Returns null when boarding has closed or every cup is full.
		if (!acceptable || free.Count == 0) return null;

		var param = new RoutineParam();
		// A random free cup fills in the parameters with a seat.
		free.RandomElement().Assign(param);
		charas.Add(param, chara);
		// The boarding deadline moves to GetAfterTime(7) from this assignment.
		acceptLimit = GameController.GetAfterTime(7);
		return param;
	}

	public void Release(RoutineParam param)
	{
		// A null or unknown parameter is ignored, so releasing the same seat twice does nothing
		// the second time.
		if (param == null || !charas.Remove(param)) return;

		param.cup.Release(param);
	}

	/// <summary>
	/// カップの横まで行く経路
	/// </summary>
	public MovePath GetGetOnPath(RoutineParam param)
	{
		MovePath path = new MovePath();
		path.points = new[] { new MovePath.Point(_GetNearExitPoint(param.cup), MovePath.Type.Running) };
		return path;
	}

	/// <summary>
	/// カップから降りて出口まで行く経路(最初の点に飛び降りる)
	/// </summary>
	public MovePath GetGetOffPath(RoutineParam param)
	{
		MovePath path = new MovePath();
		path.points = new[] { new MovePath.Point(_GetNearExitPoint(param.cup), MovePath.Type.Walk) };
		return path;
	}

	private Vector3 _GetNearExitPoint(Cup cup)
	{
		// The cup centre is taken into the part's unturned local frame to match exitPoints, and
		// the nearest exit is converted back to an absolute position.
		var center = RevisionTurn(cup.GetCupCenter() - transform.localPosition);
		return TransformPoint(Util.GetNearPoint(center, exitPoints));
	}

	protected override void Update()
	{
		base.Update();
		foreach (var cup in cups)
		{
			// Every cup is placed from the same angle, including while boarding and slowing down.
			cup.UpdateTransform(angle);
		}
		// Stops the music while the ride is lifted off the map.
		if (objManager != null && objManager.IsFixed() == false)
		{
			StopBGM();
		}
	}

	/// <summary>
	/// 乗せて、回して、降ろす
	/// </summary>
	protected IEnumerator Routine()
	{
		VelocityPersent = 0;

		while (true)
		{
			foreach (var cup in cups)
			{
				// Seat settings are reset at the start of each cycle.
				cup.ResetSitParam();
			}

			acceptable = true;
			while (true)
			{
				// Boarding ends once at least one rider is aboard and the deadline has passed, or
				// when every cup is full.
				if (charas.Count > 0 && GameController.GetDiffTime(acceptLimit) > 0) break;
				if (cups.All(cup => cup.Full)) break;
				yield return null;
			}
			acceptable = false;

			// All over an empty collection is true, so no rider means no wait here.
			while (charas.Values.All(chara => chara.DoesGetOn) == false)
				yield return null;	// 全員乗るまで待つ

			float angularVelocity = 0;
			// Random run time, 20 to 30 s by default.
			float rotateTime = UnityEngine.Random.Range(minRotateTime, maxRotateTime);

			Working = true;
			foreach (var cup in cups)
			{
				cup.StartWork();
			}
			PlayBGM();
			// The spin also stops early if every rider has already been released.
			while (rotateTime > 0 && charas.Count > 0)
			{
				var dt = Time.deltaTime;
				// Speeds up by angularForce per second up to the cap: with 3 and 30 the cap is
				// reached after 10 s, and the angle then grows by 30 degrees per second.
				angularVelocity = Mathf.Min(angularVelocity + angularForce * dt, maxAngularVelocity);
				VelocityPersent = angularVelocity / maxAngularVelocity;
				angle = (angle + angularVelocity * dt) % 360;
				rotateTime -= dt;
				yield return null;
			}

			Working = false;

			// Slows at the same rate, so from 30 with force 3 it takes 10 s to stop.
			while (angularVelocity > 0)
			{
				var dt = Time.deltaTime;
				angularVelocity = Mathf.Max(0, angularVelocity - angularForce * dt);
				VelocityPersent = angularVelocity / maxAngularVelocity;
				angle = (angle + angularVelocity * dt) % 360;
				yield return null;
			}

			StopBGM();
			foreach (var cup in cups)
			{
				cup.StopWork();
			}

			foreach (var chara in charas.Values)
			{
				// Each rider is told to get off; riders call Release as they leave.
				chara.GetOff();
			}

			while (charas.Count > 0) yield return null;	// 全員降りるまで待つ
		}
	}
}
