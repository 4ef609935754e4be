/*
 * Animates one short-lived floating sprite in two phases, each a list of small updater objects
 * that Update runs every frame. Start picks a lifetime of 2 to 4 seconds and a random tint, then
 * installs a colour setter and a stretch-in scaler. Once any updater's IsChange reports true, the
 * list is replaced by a fade, a grow and a straight-line mover. The object destroys itself when
 * its timer passes the lifetime or when it is disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class LikeEffect : MonoBehaviour {
	
	public exAtlas FriendAtlas;

	/// <summary>
	/// The base Update does nothing and IsChange never asks for a phase change.
	/// </summary>
	class CUpdate {
		public virtual void Update() {
		}
		public virtual bool IsChange() {
			return false;
		}
	}

	[SerializeField]
	List< Color > m_Colors;

	class CSpriteColorBase : CUpdate {
		protected exSprite m_Sprite;
		/// <summary>
		/// Applies the colour once at construction and then does nothing per frame.
		/// </summary>
		internal CSpriteColorBase( exSprite sp ,Color initColor ){
			m_Sprite = sp;
			m_Sprite.color = initColor;
			m_Sprite.Commit();
		}
	}
		
	class CSpriteColor : CUpdate {
		protected exSprite m_Sprite;
		public float m_Delta = -0.5f;
		internal CSpriteColor( exSprite sp ,float deadTime ) {
			m_Sprite = sp;
			// The rate takes alpha from its current value to zero in 80% of deadTime. For example,
			// alpha 1 and deadTime 3 gives -1/2.4, about -0.417 per second.
			m_Delta = ( -m_Sprite.color.a ) / ( deadTime * 0.8f );
		}
		public override void Update() {
			Color col = m_Sprite.color;
			col.a += m_Delta * Time.deltaTime;
			m_Sprite.color = col;
			m_Sprite.Commit();
		}
	}

	class CScaleBase : CUpdate {
		internal float m_InitScale;
		protected exSprite m_Sprite;
		protected float m_DeltaScale = 10.0f;
		internal CScaleBase(exSprite sp) {
			m_Sprite = sp;
		}
	}

	class CScaleFirst : CScaleBase {
		internal CScaleFirst(exSprite sp ,float deadTime) : base(sp) {
			// Width is fixed between 0.9 and 1.4 while height grows from 0 to the same value in
			// 10% of deadTime. For example, 1.2 over a 3-second life grows at 4 per second and is
			// full after 0.3 s.
			m_InitScale = 0.9f + Random.value * 0.5f;
			m_Sprite.scale = new Vector2( m_InitScale ,0f );
			m_DeltaScale = m_InitScale / ( deadTime * 0.1f );
		}
		public override void Update() {
			Vector2 scale = m_Sprite.scale;
			scale.y += m_DeltaScale * Time.deltaTime;
			if( m_InitScale <= scale.y ) {
				m_Sprite.scale = new Vector2( m_InitScale ,m_InitScale );
				m_Sprite.Commit();
				return;
			}
			m_Sprite.scale = scale;
			m_Sprite.Commit();
		}
		/// <summary>
		/// Tests whether one more step of this frame's size would reach full height. Because Update
		/// runs first, the switch can come while the height is still within one step of full.
		/// </summary>
		public override bool IsChange() {
			Vector2 scale = m_Sprite.scale;
			scale.y += m_DeltaScale * Time.deltaTime;
			return m_InitScale <= scale.y;
		}
	}
	class CScaleSecond : CScaleBase {
		private float m_GoalScale;
		internal CScaleSecond( exSprite sp ,float deadTime ) : base( sp ) {
			// Grows from the current width to five times it over 80% of deadTime, adding the same
			// amount to x and y.
			m_InitScale = m_Sprite.scale.x;
			m_GoalScale = m_Sprite.scale.x * 5.0f;
			m_DeltaScale = ( m_GoalScale - m_InitScale ) / ( deadTime * 0.8f );
		}
		public override void Update() {
			Vector2 scale = m_Sprite.scale;
			scale.x += m_DeltaScale * Time.deltaTime;
			scale.y += m_DeltaScale * Time.deltaTime;
			m_Sprite.scale = scale;
			m_Sprite.Commit();
		}
	}
	class CMoving : CUpdate {
		private Vector3 m_Direction;
		private float m_Speed = 600.0f;
		private Vector3 m_DeltaPos;
		private Transform m_MoveObj;
		internal CMoving( Vector3 dir ,Transform movingObj ) {
			m_MoveObj = movingObj;
			m_Direction = dir;
			// The speed varies randomly between 570 and 610 units per second along the chosen
			// direction.
			m_DeltaPos = m_Direction * ( m_Speed + Random.Range( -30.0f ,10.0f ) );
		}

		public override void Update() {
			Vector3 pos = m_MoveObj.localPosition;
			pos += m_DeltaPos * Time.deltaTime;
			m_MoveObj.localPosition = pos;
		}
	}
	Color m_InitColor = Color.white;
	Vector3 m_Direction = Vector3.up;
	float m_DeadTimer;
	float m_DeadTime = 1.0f;
	exSprite m_Sprite;
	List< CUpdate > m_Update = new List< CUpdate >();
	
	void Start() {
		// For any language other than JP, the sprite is swapped for an English one from
		// FriendAtlas.
		if ((int)Property.LanguageIndex != (int)Property.LANGUAGES.JP)
		{
			if(this.FriendAtlas != null)
			{
				var sprite = GetComponent<exSprite>();
				if(sprite != null) {
					sprite.SetSprite(this.FriendAtlas, this.FriendAtlas.GetIndexByName("like_text_tate_en"));
				}
			}
		}

		m_DeadTime = 2.0f + Random.value * 2.0f;
		m_DeadTimer = 0.0f;
		m_Sprite = GetComponent< exSprite >();
		// SetData must run before CSpriteColorBase is built so the chosen tint is the one applied.
		SetData();
		m_Update.Add(new CSpriteColorBase(m_Sprite ,m_InitColor));
		m_Update.Add(new CScaleFirst(m_Sprite , m_DeadTime));
		InitDir();
	}

	private void InitDir() {
		float rot = Random.Range( 40f ,15f );
		// Tilts the up vector by a random angle about z and rotates the object so its up axis
		// faces the direction of travel.
		m_Direction = Quaternion.Euler( 0 ,0 ,rot ) * m_Direction;
		m_Direction.Normalize();
		transform.localRotation = Quaternion.FromToRotation( Vector3.up , m_Direction );
	}
	
	void Update() {
		if( CheckDestroy() ) {
			return;
		}

		foreach( var u in m_Update ) {
			u.Update();
		}
		ChangeNextState();
	}

	private bool CheckDestroy() {
		// The timer is compared before it is incremented, so destruction happens on the first
		// frame after it exceeds m_DeadTime.
		if( m_DeadTimer > m_DeadTime ) {
			Destroy( gameObject );
			return true;
		}
		m_DeadTimer += Time.deltaTime;
		return false;
	}

	private void ChangeNextState() {

		if( !IsChange() ) {
			return;
		}
		ChangeMovingState();
	}

	private bool IsChange() {
		foreach( var u in m_Update ) {
			if( u.IsChange() ) {
				return true;
			}
		}
		return false;
	}

	private void ChangeMovingState() {
		// Clearing drops the phase-one updaters, and none of the new ones overrides IsChange, so
		// this switch happens only once.
		m_Update.Clear();
		m_Update.Add( new CSpriteColor( m_Sprite ,m_DeadTime ) );
		m_Update.Add( new CScaleSecond( m_Sprite ,m_DeadTime ) );
		m_Update.Add( new CMoving( m_Direction ,transform ) );
	}

	void OnDisable() {
		Destroy( gameObject );
	}

	public void SetData() {
		if( m_Colors == null || m_Colors.Count == 0 ) {
			m_InitColor = Color.white;
		} else {
			// The integer Range excludes its upper bound, so every listed colour can be picked.
			int ind = Random.Range( 0 ,m_Colors.Count );
			m_InitColor = m_Colors[ ind ];
		}
	}
}
