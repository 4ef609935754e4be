/*
 * Lets characters board a balloon from several entry points. A bitmask records which entry points
 * are taken. IsUsable claims the first free point near the character and returns a RoutineParam
 * with world-space points plus the shared animation and objects, and Finish frees the bit again.
 * The charas array is filled by Assign and emptied by Release or Finish, and lets each rider find
 * the other through GetPartner.
 */
using UnityEngine;

public class Balloon : DecopartsManager {

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 ridePoint;
		public float charaOffset;
		public int characterIndex;	// どちらのキャラが乗ったか 0 or 1
		public Animation balloonAnimation;
		public Transform balloonObjects;
	}

	// 入場する位置を指定

	[SerializeField]
	private Vector3[] m_EntryPoints;
	[SerializeField]
	private Vector3[] m_JumpPoints;
	[SerializeField]
	private Vector3[] m_RidePoints;


	// 誰が入ってるか
	private CharacterState_Decoparts_Balloon[] charas;
	/// <summary>
	/// Bit i is set while entry point i is claimed; the shifts assume fewer than 32 entry points.
	/// </summary>
	private int used;	// フラグ

	[SerializeField]
	private Animation m_BalloonAnimation;
	[SerializeField]
	private Transform m_BalloonObjects;

	[SerializeField]
	private exSprite m_Shadow;

	[SerializeField]
	public float maxWaitTime = 10f;

	[SerializeField]
	public float waitActionInterval = 0.5f;


	[SerializeField]
	public float charaOffset = 2f;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Balloon;

	private Vector3 BalloonDefaultLocalPosition = new Vector3(0f, 0f, 0f);

	private Vector2 ShadowDefaultScale = new Vector2(0.03f, 0.03f);

	// エントリ位置を取得
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( m_EntryPoints );
	}

	// 誰かいるか
	public override bool IsBusy() {
		return used != 0;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return ( (1 << entryPointIndex) & used ) != 0;
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	public void Finish(RoutineParam param){
		int index = param.characterIndex;
		// Clears the rider's bit and its slot whichever character is stored there; the index is
		// masked to 0–31 to keep the shift in range.
		used &= ~(0x01 << (index & 0x1f));
		charas[index] = null;
	}

	protected override void Awake() {
		base.Awake();
		charas = new CharacterState_Decoparts_Balloon[m_EntryPoints.Length];
		used = 0;
	}

	// 開始処理(誰がどこのエントリポイントにいるか)
	public void Assign(CharacterState_Decoparts_Balloon chara, RoutineParam param) {
		charas[param.characterIndex] = chara;
	}

	// 終了処理(誰がどこのエントリポイントから出たか)
	public void Release(CharacterState_Decoparts_Balloon chara, RoutineParam param) {
		Debug.Log("index:" + param.characterIndex );
		int index = param.characterIndex;
		// A character that no longer owns the slot is ignored, so its release leaves a different
		// occupant of that slot in place.
		if(charas[index] != chara	) {
			return;
		}
		charas[index] = null;
	}

	// 開始時パートナーについて
	public CharacterState_Decoparts_Balloon GetPartner(RoutineParam param) {
		int index = param.characterIndex;

		// Pairs slot 0 with slot 1 and slot 1 with slot 0, which relies on there being exactly two
		// entry points; returns null while the other slot is empty.
		return charas[1 - index];
	}

	// 利用可能か？
	protected override DecopartsManager.Param IsUsable(Character chara) {
		// The character's offset is turned and compared with the raw entry points, while the
		// points handed on are converted with TransformPoint. m_JumpPoints and m_RidePoints must
		// have at least as many entries as m_EntryPoints.
		Vector3 pos = RevisionTurn(chara.transform.localPosition - this.transform.localPosition);
		for (int i = 0; i < m_EntryPoints.Length; i++) {
			int bit = 1 << i;
			if ((bit & used) != 0) {
				continue;
			}
			if((m_EntryPoints[i] - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			// The bit is claimed at admission, before the character arrives, so no second
			// character can be admitted to the same point in the meantime.
			used |= bit;

			var param = new RoutineParam();
			param.entryPoint = TransformPoint(m_EntryPoints[i]);
			param.jumpPoint = TransformPoint(m_JumpPoints[i]);
			param.ridePoint = TransformPoint(m_RidePoints[i]);
			param.balloonAnimation = m_BalloonAnimation;
			param.balloonObjects = m_BalloonObjects;
			param.characterIndex = i;
			param.charaOffset = this.charaOffset;
			return CreateParam(changeState, param);
		}
		return null;
	}

	public bool IsAnimating() {
		return animation.isPlaying;
	}

	/// <summary>
	/// Returns the balloon to rest: stops its animation, moves the drawn objects back to the local
	/// origin, resets the shadow scale, and sets the sprite offset if this object has an exSprite.
	/// </summary>
	public void LidSetDefault() {
		// アニメーションを止める
		m_BalloonAnimation.Stop();
		// 描画座標とシャドウスケールをローカル初期化
		m_BalloonObjects.localPosition = BalloonDefaultLocalPosition;
		m_Shadow.scale = ShadowDefaultScale;
		exSprite sprite = GetComponent<exSprite>();
		if (sprite != null) {
			sprite.offset = new Vector2(0f, 1f);
		}
	}

}
