/*
 * A floating meow sprite that lives for a random 2–4 seconds and then destroys itself. Its
 * behaviour is a list of CUpdate steps run each frame. The first phase sets the colour and grows
 * the sprite's height. Once the grow-in reports IsChange, the list is swapped for a phase that
 * fades alpha, doubles the scale and moves along a direction tilted at random from up. SetData
 * only has an effect if it is called before Start, because Start applies m_InitColor.
 */
using UnityEngine;

using System.Collections.Generic;

public class MeowingEffect : MonoBehaviour {

	public exAtlas FriendAtlas;

	private exSprite m_Sprite;
	private float m_DeadTimer = 0;
	private Color m_InitColor = Color.white;

	private Vector3 m_Direction = Vector3.up;
	private float m_DeadTime = 1;

	private List<CUpdate> m_Update = new List<CUpdate>();

	private void Start() {
		// Any non-zero language index swaps in the English sprite from FriendAtlas.
		if(Property.LanguageIndex != 0 && FriendAtlas != null) {
			exSprite sp = GetComponent<exSprite>();
			if(sp != null) {
				sp.SetSprite(FriendAtlas, FriendAtlas.GetIndexByName("fr_nyankoVoice_en"), true);
			}	
		}

		// Random.value lies in 0..1, so the lifetime is 2–4 seconds; a value of 0.5 gives 3.
		m_DeadTime  = 2 + Random.value * 2;
		m_DeadTimer = 0;

		m_Sprite = GetComponent<exSprite>();
		m_Update.Add(new CSpriteColorBase(m_Sprite, m_InitColor));
		m_Update.Add(new CScaleFirst(m_Sprite, m_DeadTime));
		//最初の方向を決定
		InitDir();
	}

	/// <summary>
	/// 最初の方向を決定.
	/// </summary>
	private void InitDir() {
		//回転する角度乱数で生成
		float angle = Random.Range(-15.1F, 15.1F);

		//角度変更
		m_Direction = Quaternion.Euler(0,0,angle) * m_Direction;
		// The angle stays within ±15.1 degrees of up. Keeping the direction at unit length lets
		// CMoving's speed count directly as units per second.
		m_Direction.Normalize();

		//Z回転を再設定
		transform.localRotation = Quaternion.FromToRotation(Vector3.up,m_Direction);

	}

	private void Update() {
		// The destroy check comes first, so no step runs on the frame the object is destroyed.
		if(CheckDestroy()) {
			//もうすでに破棄するので続行しない.
			return;
		}

		foreach(CUpdate u in m_Update) {
			u.Update();
		}

		//変身判定
		ChangeNextState();
	}
	
	/// <summary>
	/// 削除をチェック
	/// </summary>
	private bool CheckDestroy() {
		// The timer is compared before it is incremented, so destruction happens on the frame
		// after the timer first passes m_DeadTime.
		if(m_DeadTimer > m_DeadTime) {
			Destroy(gameObject);
			return true;
		}

		m_DeadTimer += Time.deltaTime;
		return false;
	}

	private void ChangeNextState() {
		if(!IsChange()) {
			return;
		}
		ChangeMovingState();
	}

	private bool IsChange() {
		foreach(CUpdate u in m_Update) {
			// Any single step reporting a change is enough. In the first phase only CScaleFirst
			// overrides IsChange.
			if(u.IsChange()) {
				return true;
			}
		}
		return false;
	}

	private void ChangeMovingState() {
		// None of the three second-phase steps override IsChange, so the switch happens only once.
		m_Update.Clear();
		m_Update.Add(new CSpriteColor(m_Sprite, m_DeadTime));
		m_Update.Add(new CScaleSecond(m_Sprite, m_DeadTime));
		m_Update.Add(new CMoving(m_Direction, this.transform));
	}


	private void OnDisable() {
		// Disabling the effect ends it for good, not just pauses it.
		Destroy (this.gameObject);
	}

	public void SetData(Color c) {
		m_InitColor = c;
	}

	internal class CUpdate {
		/// <summary>
		/// Both defaults do nothing, so subclasses override only what they need.
		/// </summary>
		public virtual bool IsChange() {return false;}
		public virtual void Update() {}
	}

	/// <summary>
	/// スプライトの色を変更(初期設定).
	/// </summary>
	internal class CSpriteColorBase : CUpdate {
		protected exSprite m_Sprite;

		internal CSpriteColorBase(exSprite sp, Color initColor) {
			m_Sprite = sp;
			// The colour is applied at construction. Commit is called after every change to push
			// it to the sprite.
			m_Sprite.color = initColor;
			m_Sprite.Commit();
		}

	}	
	/// <summary>
	/// スプライトの色を変更.
	/// </summary>
	internal class CSpriteColor : CUpdate {
		protected exSprite m_Sprite;
		public float m_Delta = -1;

		internal CSpriteColor(exSprite sp, float deadTime) {
			m_Sprite = sp;
			// Alpha reaches zero after 80% of the lifetime. For example, alpha 1 and a deadTime of
			// 3 give −0.4167 per second, which is 2.4 seconds of fading.
			m_Delta = (-m_Sprite.color.a) / (deadTime * 0.8F);
		}

		public override void Update() {
			Color c = m_Sprite.color;
			//Alphaを徐々に小さくしていく
			c.a += m_Delta * Time.deltaTime;
			m_Sprite.color = c;
			m_Sprite.Commit();
		}
	}

	/// <summary>
	/// 大きさ変更.
	/// </summary>
	internal class CScaleBase : CUpdate {
		protected float m_DeltaScale;
		protected exSprite m_Sprite;
		internal float m_InitScale = 0;
	
		internal CScaleBase(exSprite sp) {
			m_Sprite = sp;
		}
	}

	/// <summary>
	/// 大きさ変更.
	/// </summary>
	internal class CScaleFirst : CScaleBase {
		internal CScaleFirst(exSprite sp, float deadTime): base(sp) {
			// The width is fixed between 0.9 and 1.4, and the height starts at 0.
			m_InitScale = 0.9F + Random.value * 0.5f;

			m_Sprite.scale = new Vector2(m_InitScale, 0);
			// The height reaches full size in 10% of the lifetime: 1.2 over a deadTime of 3 grows
			// at 4 per second, taking 0.3 seconds.
			m_DeltaScale = m_InitScale / (deadTime * 0.1f);
		}

		public override void Update() {
			Vector2 s = m_Sprite.scale;
			s.y += m_DeltaScale * Time.deltaTime;
			// On reaching the target the scale is snapped to a square of m_InitScale.
			if(s.y >= m_InitScale) {
				m_Sprite.scale = new Vector2(m_InitScale, m_InitScale);
				m_Sprite.Commit();
				return;
			}
			m_Sprite.scale = s;

			m_Sprite.Commit();
		}

		public override bool IsChange() {
			Vector2 s = m_Sprite.scale;
			// Predicts the next increment without changing the sprite. It returns true once the
			// height is already at the target or one more frame would reach it.
			s.y += m_DeltaScale * Time.deltaTime;
			return s.y >= m_InitScale;
		}
	}
	
	/// <summary>
	/// 大きさ変更.
	/// </summary>
	internal class CScaleSecond : CScaleBase {
		float m_GoalScale;
		internal CScaleSecond(exSprite sp, float deadTime): base(sp) {
			m_InitScale = m_Sprite.scale.x;
			m_GoalScale = m_Sprite.scale.x * 2.0f;
			// Both axes grow at the same rate, which would double the width over 80% of the
			// lifetime.
			m_DeltaScale = (m_GoalScale - m_InitScale) / (deadTime * 0.8f);
		}

		public override void Update() {
			Vector2 s = m_Sprite.scale;
			s.x += m_DeltaScale * Time.deltaTime;
			s.y += m_DeltaScale * Time.deltaTime;
			m_Sprite.scale = s;
			m_Sprite.Commit();
		}
	}

	/// <summary>
	/// 移動.
	/// </summary>
	internal class CMoving : CUpdate {
		Vector3 m_Direction;
		Vector3 m_DeltaPos;
		float m_Speed = 300;

		Transform m_MoveObj;

		internal CMoving(Vector3 dir, Transform movingObj) {
			m_MoveObj = movingObj;
			m_Direction = dir;
			// The speed is 270–310 local units per second along the tilted direction.
			m_DeltaPos = m_Direction * (m_Speed + Random.Range(-30f, 10f));
		}

		public override void Update() {
			Vector3 pos = m_MoveObj.localPosition;
			pos += m_DeltaPos * Time.deltaTime;
			m_MoveObj.localPosition = pos;
		}
	}
}
