/*
 * Runs one order-shop visitor as a per-frame state machine: Update dispatches on m_CharaState to
 * handlers that walk it along a waypoint queue, idle with a random facing, or play a clear or
 * farewell motion before walking on. SetFunaParam must run first. It fills the queue, makes
 * WAITSHOP the state entered on arrival, and either keeps saved special presents or rolls one
 * through FunassyiSettings. Each handler calls SetCatAnimationVector to pick a sprite clip from
 * direction and motion type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrderShopFunassyiManager : OrderShopCharaManager {

	/// <summary>
	/// Delay in seconds between a successful item request and the OK dialog opening.
	/// </summary>
	private const float TOUCH_ACTION_TIME = 1.0f;

	/// <summary>
	/// Repeat count and gap in seconds for the two head-banging sound coroutines; with 2 and 1.0,
	/// the clip plays at 0 s and 1 s.
	/// </summary>
	[SerializeField]
	private int HEADBANGING_SE_HYAHHA_COUNT = 2;

	[SerializeField]
	private float HEADBANGING_SE_HYAHHA_INTERVAL = 1.0f;

	[SerializeField]
	private int HEADBANGING_SE_SYU_COUNT = 4;

	[SerializeField]
	private float HEADBANGING_SE_SYU_INTERVAL = 0.1f;

	/// <summary>
	/// Chances compared against one Random.value in an idle WAIT pick. With 0.1 and 0.2, a value
	/// below 0.1 head-bangs, 0.1 to 0.3 jumps and the rest stands; the default 0 disables both.
	/// </summary>
	[SerializeField]
	private float WAIT_HEADBANGING = 0;
	[SerializeField]
	private float WAIT_JUMPING = 0;

	private static System.Action mOpenedDialogCallback;

	public OrderShopModel.Funa GetSaveData() {
		OrderShopModel.Funa data = new OrderShopModel.Funa();
		data.id = m_OrderId;

		var pos = this.transform.localPosition;
		data.x = pos.x;
		data.y = pos.y;
		data.z = pos.z;

		data.specialItems = m_SpecialItemList;

		return data;
	}

	void Update() {

		switch(m_CharaState) {
			case State.WAITDEFAULT:			break;
			case State.MOVESTART:			MoveStart();			break;
			case State.WAITSHOP:			WaitShop();				break;
			case State.CLEARMOTION:			ClearMotion();			break;
			case State.BYEBYEMOTION:		ByeByeMotion();			break;
			case State.MOVEEND:				break;
			default:																	break;
		}
	}

	public void SetFunaParam(int orderId , OrderShopCharaManager.State state , List<Vector3> positions , List<OrderShopModel.SpecialPresent> specialPresents = null) {

		m_OrderId = orderId;
		m_CatLooks = new CatLooks(this);
		SetCharaState(state);
		m_LastPos = this.transform.localPosition;
		m_TargetPosList = positions;
		// positions must hold at least one point; its first entry becomes the current target and
		// is removed from the caller's list, which MoveStart keeps consuming.
		m_TargetPos = m_TargetPosList[0];
		m_TargetPosList.RemoveAt(0);
		m_AfterMoveState = State.WAITSHOP;

		// ピアファンランダム取得処理
		m_SpecialItemList.Clear();
		// The list is cleared just before this, so SetPearFunassyi sees it empty; saved presents
		// replace it outright.
		if (null == specialPresents) {
			SetPearFunassyi();
		} else {
			m_SpecialItemList = specialPresents;
		}

		// 乱数
		m_RndSeed = Mathf.CeilToInt((1000f) * Random.value);
	}

	

	protected void WaitShop() {
		m_AnimationTimer += Time.deltaTime;

		this.SetCatAnimationVector(this.transform.localPosition, m_RandomVector, AnimationType.WAIT);

		// The facing target is re-rolled every m_ChangeTime seconds, with the next interval drawn
		// from 2 to 10; the call above still used the previous vector.
		if (m_ChangeTime <= m_AnimationTimer) {
			m_AnimationTimer = 0f;
			m_ChangeTime = UnityEngine.Random.Range(2f, 10f);
			Vector3 currentPos = this.transform.localPosition;
			//先頭のお客さんならカメラの方を向く可能性を少しあげる
			if(ShopLineManager.sInstance.m_VisitCats.Count>0 &&name == ShopLineManager.sInstance.m_VisitCats[0].name)
			{
				// For the first visitor in line, each axis offset is +1 with 95% chance; for
				// others it is −1 with 95% chance.
				m_RandomVector = new Vector3(currentPos.x + (Random.value < 0.05f ? -1f : 1f), currentPos.y + (Random.value < 0.05f ? -1f : 1f), currentPos.z);
			}else
			{
				m_RandomVector = new Vector3(currentPos.x + (Random.value < 0.05f ? 1f : -1f), currentPos.y + (Random.value < 0.05f ? 1f : -1f), currentPos.z);
			}

		}
	}

	protected void ClearMotion() {
		m_AnimationTimer += Time.deltaTime;
		
		Vector3 currentPos = this.transform.localPosition;
		Vector3 standPos = new Vector3(currentPos.x - 1f, currentPos.y - 1f, currentPos.z);
		// standPos lies left of currentPos, so isRight is false and GLAD always plays
		// FunassyiJumpTurn.
		this.SetCatAnimationVector(currentPos, standPos, AnimationType.GLAD);
		
		if (4f <= m_AnimationTimer) {
			m_AnimationTimer = 0f;
			m_AfterMoveState = State.WAITDEFAULT;
			SetCharaState(State.MOVESTART);
		}
	}

	protected void ByeByeMotion() {
		m_AnimationTimer += Time.deltaTime;
		
		Vector3 currentPos = this.transform.localPosition;
		Vector3 standPos = new Vector3(currentPos.x - 1f, currentPos.y - 1f, currentPos.z);
		this.SetCatAnimationVector(currentPos, standPos, AnimationType.WAIT);
		
		if (3f <= m_AnimationTimer) {
			m_AnimationTimer = 0f;
			// Marks the next move as a farewell walk: MoveStart then uses speed 1 and WALK instead
			// of 3 and RUN, and clears the flag on arrival.
			m_ByeByeFlag = true;
			m_AfterMoveState = State.WAITDEFAULT;
			SetCharaState(State.MOVESTART);
		}
	}

	protected void MoveStart() {

		// m_AnimationTimer is the 0–1 lerp fraction of the current leg. Dividing by the leg's
		// length keeps speed at 3 units per second when running, or 1 when walking. Worked: a
		// 6-unit leg while running gains 0.5 per second and takes 2 seconds.
		m_AnimationTimer += Time.deltaTime * (m_ByeByeFlag?1:3) / Vector3.Distance(m_LastPos , m_TargetPos);

		this.transform.localPosition = Vector3.Lerp(m_LastPos , m_TargetPos , m_AnimationTimer);
		this.SetCatAnimationVector(m_LastPos, m_TargetPos, m_ByeByeFlag ? AnimationType.WALK : AnimationType.RUN);
		
		if (1.0f <= m_AnimationTimer) {
			// When there is no next waypoint, the state becomes m_AfterMoveState: WAITSHOP after
			// SetFunaParam, or WAITDEFAULT after a clear or farewell.
			if (0 < m_TargetPosList.Count) {
				m_LastPos = m_TargetPos;
				m_TargetPos = m_TargetPosList[0];
				m_TargetPosList.RemoveAt(0);
				SetCharaState(State.MOVESTART);
			} else {
				m_TargetPos = new Vector2();
				m_RandomVector = new Vector3(this.transform.localPosition.x - 1f, this.transform.localPosition.y - 1f, m_LastPos.z);
				// 一時的に残りの移動地点がなくなった時はシークエンスにいるものに合わせる
				State state = State.WAITDEFAULT;
				state = m_AfterMoveState;
				SetCharaState(state);
				m_ByeByeFlag = false;
			}

			m_SpriteAnimation.Stop();
			m_AnimationTimer = 0f;
		}
	}

	protected void SetCatAnimationVector(Vector3 pos1, Vector3 pos2, AnimationType type) {
		
		// Returns while m_SpriteAnimation.IsPlaying(string.Empty) is true, so a new clip starts
		// only after the current one ends or MoveStart stops it.
		if (m_SpriteAnimation.IsPlaying(string.Empty)) {
			return;
		}
		
		// 座標順1位かどうか
		bool frontCatCheck = false;
		if(0 < ShopLineManager.sInstance.m_VisitCats.Count)
		{
			// The front visitor waiting at the shop has isRight forced false, so it takes the
			// non-right variant.
			frontCatCheck = (ShopLineManager.sInstance.m_VisitCats[0] == this.gameObject) && (m_CharaState == State.WAITSHOP);
		}
		// 方向
		bool isRight = (pos1.x < pos2.x && !frontCatCheck);
		// Worked: pos1 (0, 0) to pos2 (1, −1) sets both isRight and isFront, so the standing WAIT
		// clip is FunassyiWaitFront. Back-facing moves to the right use the Turn clip, the reverse
		// of the front pairing.
		bool isFront = (pos1.y > pos2.y);
		string animationName = string.Empty;

		switch(type) {
		case AnimationType.WAIT:
			// InGame画面かどうか定義
			if((null == Singleton<DialogManager>.I.ForefrontPanel) && this.renderer.isVisible) {
				float rndValue = UnityEngine.Random.value;
				if(rndValue < WAIT_HEADBANGING) {
					if (isRight) {
						animationName = "FunassyiHeadbanging";
					} else {
						animationName = "FunassyiHeadbangingTurn";
					}
				} else if(rndValue < WAIT_HEADBANGING + WAIT_JUMPING) {
					if (isRight) {
						animationName = "FunassyiJump";
					} else {
						animationName = "FunassyiJumpTurn";
					}
				} else {
					if (isFront && isRight) {									// 正面向いて右
						animationName = "FunassyiWaitFront";
					} else if (isFront && !isRight) {							// 正面向いて左
						animationName = "FunassyiWaitFrontTurn";
					} else if (!isFront && isRight) {							// 後ろ向いて右
						animationName = "FunassyiWaitBackTurn";
					} else if (!isFront && !isRight) {							// 後ろ向いて左
						animationName = "FunassyiWaitBack";
					}
				}
			} else {
				if (isFront && isRight) {									// 正面向いて右
					animationName = "FunassyiWaitFront";
				} else if (isFront && !isRight) {							// 正面向いて左
					animationName = "FunassyiWaitFrontTurn";
				} else if (!isFront && isRight) {							// 後ろ向いて右
					animationName = "FunassyiWaitBackTurn";
				} else if (!isFront && !isRight) {							// 後ろ向いて左
					animationName = "FunassyiWaitBack";
				}
			}
			break;
		case AnimationType.WALK:
			if (isFront && isRight) {									// 正面向いて右
				animationName = "FunassyiWalkFront";
			} else if (isFront && !isRight) {							// 正面向いて左
				animationName = "FunassyiWalkFrontTurn";
			} else if (!isFront && isRight) {							// 後ろ向いて右
				animationName = "FunassyiWalkBackTurn";
			} else if (!isFront && !isRight) {							// 後ろ向いて左
				animationName = "FunassyiWalkBack";
			}
			break;
		case AnimationType.RUN:
			if (isFront && isRight) {									// 正面向いて右
				animationName = "FunassyiRunFront";
			} else if (isFront && !isRight) {							// 正面向いて左
				animationName = "FunassyiRunFrontTurn";
			} else if (!isFront && isRight) {							// 後ろ向いて右
				animationName = "FunassyiRunBackTurn";
			} else if (!isFront && !isRight) {							// 後ろ向いて左
				animationName = "FunassyiRunBack";
			}
			break;
		case AnimationType.GLAD:
			if (isRight) {
				animationName = "FunassyiJump";
			} else {
				animationName = "FunassyiJumpTurn";
			}
			break;
		default:
			if (isFront && isRight) {									// 正面向いて右
				animationName = "FunassyiWaitFront";
			} else if (isFront && !isRight) {							// 正面向いて左
				animationName = "FunassyiWaitFrontTurn";
			} else if (!isFront && isRight) {							// 後ろ向いて右
				animationName = "FunassyiWaitBackTurn";
			} else if (!isFront && !isRight) {							// 後ろ向いて左
				animationName = "FunassyiWaitBack";
			}
			break;
		}

		m_SpriteAnimation.Play(animationName);
		this.SetOptionVector(isFront, isRight, animationName);
	}

	private IEnumerator _HeadBangingSEHyahha() {
		for (int i = 0; i < HEADBANGING_SE_HYAHHA_COUNT; i++) {
			EL_Singleton<SoundManager>.GetInstance().Play(FunassyiSettings.I.GetSEHeadBanging1());
			yield return new WaitForSeconds(HEADBANGING_SE_HYAHHA_INTERVAL);
		}
		yield break;
	}

	private IEnumerator _HeadBangingSESyu() {
		for (int i = 0; i < HEADBANGING_SE_SYU_COUNT; i++) {
			EL_Singleton<SoundManager>.GetInstance().Play(FunassyiSettings.I.GetSEHeadBanging2());
			yield return new WaitForSeconds(HEADBANGING_SE_SYU_INTERVAL);
		}
		yield break;
	}

	public void TapFunassyi() {
		if (FriendIslandController.In()) {
			// Each branch draws a new Random.value, so the four clips have odds of 0.3, 0.35,
			// 0.175 and 0.175.
			if (Random.value > 0.7f) {
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Funassyi01);
			} else if (Random.value > 0.5f) {
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Funassyi07);
			} else if (Random.value > 0.5f) {
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Funassyi21);
			} else {
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Funassyi23);
			}

			// Touch stays off until either callback runs; on success it is re-enabled at once,
			// while the dialog opens TOUCH_ACTION_TIME later.
			TouchController.m_TouchableFlag = false;
			WebRequest.sInstance.GetFunassyiItem((FunassyiGetItemModel result) => {
				// Display InfoDiablog
				this.StartCoroutine(this._DelayOpenOkDialog());
				TouchController.m_TouchableFlag = true;
			}, () => {
				TouchController.m_TouchableFlag = true;
			});
		}
	}

	private IEnumerator _DelayOpenOkDialog() {
		yield return new WaitForSeconds(TOUCH_ACTION_TIME);
		UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("FUNASSYIPEAR_GET_TEXT"));
	}

	private void SetPearFunassyi() {
		OrderList.InnerClass order = GameController.sInstance.m_OrderList.Param[m_OrderId];

		// ピアファンピア取得判定
		if (EventController.IsFunassyiPearEventEnable() && m_SpecialItemList.Count < 1 && Random.value < FunassyiSettings.ORDER_PEARFUNASSYI_RATE) {
			Pair<ItemList, int> item = FunassyiSettings.I.LotOrderPearFunassyi();
			m_SpecialItemList.Add(new OrderShopModel.SpecialPresent() { ItemId = (int)item.Key, ItemCount = item.Value });
		}

		// 前提アイテムなしダミー挿入
		if (m_SpecialItemList.Count == 0) {
			// ItemId −1 marks no present, so the list is never empty after this.
			m_SpecialItemList.Add(new OrderShopModel.SpecialPresent() { ItemId = -1 });
		}
	}
}
