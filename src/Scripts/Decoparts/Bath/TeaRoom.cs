/*
 * Runs a tea room decoration with a door, a window, lights and chimney smoke. It keeps a static
 * list of live instances so GetRandomDecoHouse can pick a fixed room that is not fully occupied.
 * Entry point 0 sends a character into the room and entry point 1 seats it. IsUsable claims that
 * index's bit in m_UseMask, counts the visitor in m_EnteringCount, and passes cloned, transformed
 * copies of the shared parameter objects in a RoutineParam. Finish later frees the bit and lowers
 * the count. Door opening is counted through m_OpenDoorRequestCount, and tap and idle animations
 * are held back while m_LockRequestCount is above zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TeaRoom : DecopartsManager {
	/// <summary>
	/// 座るときのパラメータ
	/// </summary>
	[System.Serializable]
	public class Sitting : System.ICloneable {
		// 入場ポイント
		public Vector3 thresholdPoint;
		// 座る場所
		public Vector3 sitPoint;
		// 窓入場ポイント
		public Vector3 windowFromPoint;
		// 窓敷居ポイント
		public Vector3 windowThresholdPoint;
		// 窓退出ポイント
		public Vector3 windowToPoint;
		// 最低時間
		public int minViewSec = 10;
		// 最高時間
		public int maxViewSec = 30;
		/// <summary>
		/// クローンを生成
		/// </summary>
		/// <returns>クローンインスタンス</returns>
		public object Clone() {
			// A shallow copy is enough because every field is a value type, so callers can rewrite
			// the points without touching the serialized original.
			return MemberwiseClone();
		}
	};

	/// <summary>
	/// 入場するときのパラメータ
	/// </summary>
	[System.Serializable]
	public class Entering : System.ICloneable {
		// 入室前のポイント
		public Vector3 thresholdPoint;
		// お茶する前の待機ポイント
		public Vector3 stayPoint;
		// お茶を飲む場所
		public Vector3 teaPoint;
		// 最低時間
		public int minStaySec = 3;
		// 最高時間
		public int maxStaySec = 5;
		// お茶を飲む
		public float sitTime = 0.1f;
		/// <summary>
		/// クローンを生成
		/// </summary>
		/// <returns>クローンインスタンス</returns>
		public object Clone() {
			// Shallow copy of value-type fields, used so IsUsable can transform the points of a
			// copy.
			return MemberwiseClone();
		}
	};

	/// <summary>
	/// 乗るときのパラメータ
	/// </summary>
	[System.Serializable]
	public class Riding : System.ICloneable {
		// 入室前のポイント
		public Vector3 thresholdPoint;
		// お茶する前の待機ポイント
		public Vector3 stayPoint;
		// お茶を飲む場所
		public Vector3 teaPoint;
		// 最低時間
		public int minSleepSec = 10;
		// 最高時間
		public int maxSleepSec = 30;
		// お茶を飲む
		public float sitTime = 0.1f;
		/// <summary>
		/// クローンを生成
		/// </summary>
		/// <returns>クローンインスタンス</returns>
		public object Clone() {
			// Shallow copy of value-type fields, used to make a per-visit copy of the serialized
			// settings.
			return MemberwiseClone();
		}
	};

	/// <summary>
	/// 動作種類
	/// </summary>
	public enum ActionType : int {
		// お茶に乗る
		RIDE = 0,
		// お茶会
		SIT,
		// 窓辺
		ENTERING,
	};

	/// <summary>
	/// ルーチンのパラメータ
	/// </summary>
	public class RoutineParam {
		/// <summary>
		/// IsUsable fills enteringParams for entry 0 and sittingParams for entry 1; the other
		/// parameter objects stay null.
		/// </summary>
		public int					index;
		public int					useMask;
		// 入場地点
		public Vector3				entryPoint;
		// 動作種類
		public ActionType			actionType;
		// お茶会パラメータ
		public Sitting				sittingParams;
		// 入場パラメータ
		public Entering				enteringParams;
		// 乗るパラメータ
		public Riding				ridingParams;
	}

	/// <summary>入場地点配列</summary>
	[SerializeField]
	private List<Vector3> m_EntryPoints;
	/// <summary>座るときのパラメータ</summary>
	[SerializeField]
	private Sitting m_SittingParam;
	/// <summary>入場するときのパラメータ</summary>
	[SerializeField]
	private Entering m_EnteringParam;
	/// <summary>乗るときのパラメータ</summary>
	[SerializeField]
	private Riding m_RidingParam;
	/// <summary>ドアを閉じた状態のオブジェクトリスト</summary>
	[SerializeField]
	private List<GameObject> m_CloseDoorObjects;
	/// <summary>ドアを開いた状態のオブジェクトリスト</summary>
	[SerializeField]
	private List<GameObject> m_OpenDoorObjects;
	/// <summary>明かりが点いた状態のオブジェクトリスト</summary>
	[SerializeField]
	private List<GameObject> m_LightOnObjects;
	/// <summary>明かりが消えた状態のオブジェクトリスト</summary>
	[SerializeField]
	private List<GameObject> m_LightOffObjects;
	/// <summary>煙</summary>
	[SerializeField]
	private List<ParticleEmitter> m_SmokeParticles;
	/// <summary>窓を閉じた状態のオブジェクトリスト</summary>
	[SerializeField]
	private List<GameObject> m_CloseWindowObjects;
	/// <summary>窓を開いた状態のオブジェクトリスト</summary>
	[SerializeField]
	private List<GameObject> m_OpenWindowObjects;
	/// <summary>ドアアニメーション</summary>
	[SerializeField]
	private Animation m_DoorAnimation;
	/// <summary>最大座る人数</summary>
	[SerializeField]
	private static int MAX_SITTING_COUNT = 1;
	/// <summary>最大同時入場人数</summary>
	[SerializeField]
	private static int MAX_ENTERING_COUNT = 1;
	/// <summary>最大同時乗る人数</summary>
	[SerializeField]
	private static int MAX_RIDING_COUNT = 0;
	/// <summary>最大行動数</summary>
	private static int MAX_ACTION_COUNT = MAX_SITTING_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;
	/// <summary>入り口が空になってから入れるようになるまでの時間</summary>
	[SerializeField]
	private float m_ExitRoomInterval = 1.0f;
	/// <summary>居室リスト</summary>
	private static List<TeaRoom> decoHouses = new List<TeaRoom>();
	/// <summary>
	/// Counts OpenDoor calls not yet matched by CloseDoor; the close clip is considered only when
	/// the count drops back to zero.
	/// </summary>
	private int m_OpenDoorRequestCount;
	/// <summary>
	/// Visitors admitted by IsUsable and not yet finished; SetLight and SetSmog switch off only
	/// when this is zero.
	/// </summary>
	private int m_EnteringCount;
	/// <summary>
	/// Above zero, PlayTapAnimation and PlayAnimation return without playing.
	/// </summary>
	private int m_LockRequestCount;
	/// <summary>
	/// Time.time of the last exit that CanExitRoom allowed.
	/// </summary>
	private float m_LastExitTime;
	/// <summary>
	/// Bit i is set while entry point i is occupied.
	/// </summary>
	private int m_UseMask;

	/// <summary>
	/// Door clip names are built as the object's name + "_Door" + "_Open" or "_Close", with
	/// "___turn" added when the part is turned, e.g. an object named Room plays
	/// Room_Door_Open___turn.
	/// </summary>
	private readonly string DOOR_ANIME_NAME = "_Door";
	private readonly string DOOR_OPEN = "_Open";
	private readonly string DOOR_CLOSE = "_Close";
	private readonly string DOOR_TURN = "___turn";

	/// <summary>
	/// 入場地点配列の取得
	/// </summary>
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_EntryPoints.ToArray());
	}
	
	/// <summary>
	/// 使用可能か
	/// </summary>
	public override bool IsBusy() {
		return m_UseMask != 0 ? true : false;
	}

	/// <summary>
	/// 全部が使用不可能か
	/// </summary>
	public override bool IsAllBusy() {
		// One bit per entry point, e.g. two entries give (1 << 2) - 1 = 0b11.
		int allBits = (1 << (m_EntryPoints.Count)) - 1;
		return ((m_UseMask & allBits) == allBits);
	}
	
	/// <summary>
	/// 指定した入り口の状態
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return ((m_UseMask & (1 << entryPointIndex)) == 0 ? false : true);
	}
	
	/// <summary>
	/// 何かのアニメーション中かを返す（暗転時などに警告を返すために利用、とりあえずillchanだけ)
	/// </summary>
	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	/// <summary>
	/// 終わったときに呼ばれる
	/// </summary>
	public void Finish(int useMask) {
		m_UseMask &= ~useMask;
		// The count is lowered before SetLight and SetSmog run, so when the last visitor leaves
		// they see zero and switch off.
		--m_EnteringCount;
		SetLight(false);
		SetSmog(false);
	}

	/// <summary>
	/// 起動時処理
	/// </summary>
	protected override void Awake() {
		base.Awake();
		m_UseMask = 0;
		m_EnteringCount = 0;
		// Registers this room in the shared list that GetRandomDecoHouse searches; OnDestroy
		// removes it again.
		decoHouses.Add(this);
	}

	/// <summary>
	/// 削除時処理
	/// </summary>
	private void OnDestroy() {
		decoHouses.Remove(this);
	}

	/// <summary>
	/// 使えるインスタンスからランダムでインスタンスを返す
	/// </summary>
	public static TeaRoom GetRandomDecoHouse() {
		if (decoHouses.Count == 0) {
			return null;
		}

		// Keeps only rooms that still exist, have an object manager, report IsFixed, and have at
		// least one free entry.
		TeaRoom[] useableHouse = decoHouses
			.Where((house) => {
				if (house == null || house.objManager == null) {
					return false;
				}
				if (house.objManager.IsFixed() == false) {
					return false;
				}
				return house.IsAllBusy() == false;
			})
			.ToArray();
		if (useableHouse.Length <= 0) {
			return null;
		}
		// The integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can
		// be chosen.
		return useableHouse[Random.Range(0, useableHouse.Length)];
	}

	/// <summary>
	/// 使用可能なチェックと使用開始にともないパラメータを変更する
	/// </summary>
	protected override Param IsUsable(Character chara) {
		// A full room skips the entry search.
		if (IsAllBusy() == true) {
			return null;
		}
		Vector3 chara2Local = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Count; ++i) {
			if (IsBusyByEntryPoint(i) == true) {
				continue;
			}
			// The distance check uses the turn-corrected local point, while the stored entry point
			// goes through TransformPoint.
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);		
			if ((entryPoint - chara2Local).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			RoutineParam param = new RoutineParam();
			param.useMask = 1 << i;
			// 入場地点
			param.entryPoint = TransformPoint(m_EntryPoints[i]);
			// Only indices 0 and 1 get an action; any later entry point is still claimed, with
			// actionType left at RIDE and no parameter object.
			switch (i) {
			// 居室に入る
			case 0:
				// 種別
				param.actionType = ActionType.ENTERING;
				// The shared setting is cloned so the transformed points go into a copy, and
				// m_EnteringParam stays unchanged for the next visitor.
				param.enteringParams = (Entering)m_EnteringParam.Clone();
				param.enteringParams.thresholdPoint = TransformPoint(param.enteringParams.thresholdPoint);
				param.enteringParams.stayPoint = TransformPoint(param.enteringParams.stayPoint);
				param.enteringParams.teaPoint = TransformPoint(param.enteringParams.teaPoint);
				break;
			// 居室のイスに座る
			case 1:
				// 種別
				param.actionType = ActionType.SIT;
				// The clone keeps the serialized m_SittingParam unchanged while its points are
				// transformed for this visit.
				param.sittingParams = (Sitting)m_SittingParam.Clone();
				param.sittingParams.thresholdPoint = TransformPoint(param.sittingParams.thresholdPoint);
				param.sittingParams.sitPoint = TransformPoint(param.sittingParams.sitPoint);
				break;
			}
			// 使用ビットを設定
			m_UseMask |= param.useMask;
			// Paired with the decrement in Finish; the lights and smoke check this count before
			// switching off.
			++m_EnteringCount;
			// パラメータボディに変更するパラメータをセット
			return CreateParam(CharacterState.Decoparts_TeaRoom, param);
		}
		// 使用できなかった
		return null;
	}
#region アニメーション再生系関数類
	/// <summary>
	/// 誰もいないか
	/// </summary>
	public override bool IsAnimationEnable() {
		// Animation is allowed only while no entry bit is set.
		return IsBusy() == false;
	}

	/// <summary>
	/// アニメーションロックリクエスト
	/// </summary>
	public void RequestLockAnimation(bool isLock) {
		// Lock and unlock requests must be paired; the animations stay held back while more locks
		// than unlocks remain.
		if (isLock == true) {
			++m_LockRequestCount;
		} else {
			--m_LockRequestCount;
		}
	}

	/// <summary>
	/// ドアを開く
	/// </summary>
	public IEnumerator OpenDoor() {
		string doorAnimationName = transform.name + DOOR_ANIME_NAME + DOOR_OPEN;
		if (objManager.TurnFlag == true) {
			doorAnimationName += DOOR_TURN;
		}
		// The count rises even when the door is already animating, so each OpenDoor must be
		// matched by a CloseDoor.
		++m_OpenDoorRequestCount;
		// If any door clip is already running, no new clip starts, and the loop below waits only
		// while the open clip of this name is playing.
		if (m_DoorAnimation.isPlaying == false) {
			m_DoorAnimation.Play(doorAnimationName);
			yield return null;
		}
		while (m_DoorAnimation.IsPlaying(doorAnimationName) == true) {
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// ドアを閉める
	/// </summary>
	public IEnumerator CloseDoor() {
		--m_OpenDoorRequestCount;
		// Only the last matching close starts the close clip, and only if no door clip is running
		// at that moment.
		if (m_OpenDoorRequestCount == 0) {
			string doorAnimationName = transform.name + DOOR_ANIME_NAME + DOOR_CLOSE;
			if (objManager.TurnFlag == true) {
				doorAnimationName += DOOR_TURN;
			}
			if (m_DoorAnimation.isPlaying == false) {
				m_DoorAnimation.Play(doorAnimationName);
				yield return null;
			}
		}
		yield return null;
	}
	/// <summary>
	/// ドアのアニメーションを初期化
	/// </summary>
	public void ResetDoor() {
		// Clears the open count and ignores m_EnteringCount, forcing the lights and smoke off
		// whoever is inside.
		m_OpenDoorRequestCount = 0;
		m_DoorAnimation.Stop();
		m_DoorAnimation.transform.localPosition = Vector3.zero;
		SetLightForce(false);
		SetSmogForce(false);
	}

	/// <summary>
	/// 窓開く
	/// </summary>
	public void OpenWindow() {
		// The window is shown by switching between two object sets, closed ones off and open ones
		// on.
		m_CloseWindowObjects.ForEach((o) => {
			o.SetActive(false);
		});
		m_OpenWindowObjects.ForEach((o) => {
			o.SetActive(true);
		});
	}

	/// <summary>
	/// 窓閉める
	/// </summary>
	public void CloseWindow() {
		m_CloseWindowObjects.ForEach((o) => {
			o.SetActive(true);
		});
		m_OpenWindowObjects.ForEach((o) => {
			o.SetActive(false);
		});
	}

	/// <summary>
	/// 明かりを設定
	/// </summary>
	/// <param name="isEnable">true:点灯 false:消灯</param>
	public void SetLight(bool isEnable) {
		if (isEnable == true) {
			m_LightOnObjects.ForEach((o) => {
				o.SetActive(true);
			});
			m_LightOffObjects.ForEach((o) => {
				o.SetActive(false);
			});
		}
		else if (isEnable == false && m_EnteringCount == 0) {
			m_LightOnObjects.ForEach((o) => {
				o.SetActive(false);
			});
			m_LightOffObjects.ForEach((o) => {
				o.SetActive(true);
			});
		}
	}
	/// <summary>
	/// 明かりを強制的に設定
	/// </summary>
	/// <param name="isEnable">true:点灯 false:消灯</param>
	private void SetLightForce(bool isEnable) {
		// Unlike SetLight, this ignores the visitor count; ResetDoor uses it.
		m_LightOnObjects.ForEach((o) => {
			o.SetActive(isEnable);
		});
		m_LightOffObjects.ForEach((o) => {
			o.SetActive(!isEnable);
		});
	}

	/// <summary>
	/// 煙を設定
	/// </summary>
	/// <param name="isEnable">true:点灯 false:消灯</param>
	public void SetSmog(bool isEnable) {
		// Turning on always takes effect, while turning off applies only when no visitors are
		// counted.
		m_SmokeParticles.ForEach((smoke) => {
			if (isEnable == true) {
				smoke.emit = true;
			}
			else if (isEnable == false && m_EnteringCount == 0) {
				smoke.emit = false;
			}
		});
	}
	/// <summary>
	/// 煙を強制的に設定
	/// </summary>
	/// <param name="isEnable">true:点灯 false:消灯</param>
	private void SetSmogForce(bool isEnable) {
		// Sets every emitter directly, without checking the visitor count.
		m_SmokeParticles.ForEach((smoke) => {
			smoke.emit = isEnable;
		});
	}
	
	/// <summary>
	/// 入口から出れるか？
	/// </summary>
	public bool CanExitRoom() {
		// Allows at most one exit per m_ExitRoomInterval seconds and records the time when it
		// allows one; e.g. with 1.0, an exit at 5.0 blocks further exits until after 6.0.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	/// <summary>
	/// 部屋をタップされた際のアニメーションを再生
	/// </summary>
	public void PlayTapAnimation() {
		// Nothing plays while a room animation is running or a lock is held.
		if (IsAnimating() == true || IsLockingAnimation() == true) {
			return;
		}
		// Each tap clip is played only if the component has a clip of that name.
		if (animation.GetClip("DecopartsTap") != null) {
			animation.Play("DecopartsTap");
		}
		if (animation.GetClip("DecopartsTap2") != null) {
			animation.Play("DecopartsTap2");
		}
	}

	/// <summary>
	/// 部屋のアニメーションをランダムに再生
	/// </summary>
	public void PlayAnimation() {
		if (IsAnimating() == true || IsLockingAnimation() == true) {
		    return;
	    }
		// Clip names follow the DecoHouse<n> pattern; the integer Random.Range excludes its upper
		// bound, e.g. four clips give an index from 0 to 2.
		int animIdex = Random.Range(0, animation.GetClipCount() - 1);
		animation.Play("DecoHouse" + animIdex);
	}

	/// <summary>
	/// アニメーション中か
	/// </summary>
	public bool IsAnimating() {
		return (animation.isPlaying);
	}

	/// <summary>
	/// アニメーションをロック中に再生しないように
	/// </summary>
	private bool IsLockingAnimation() {
		// True while more lock requests than unlock requests have been made.
		return (m_LockRequestCount > 0);
	}
#endregion
}
