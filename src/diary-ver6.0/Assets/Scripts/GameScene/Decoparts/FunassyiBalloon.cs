/*
 * Manages a two-seat balloon ride. IsUsable claims the first free entry point within reach by
 * setting its bit in used, and returns a RoutineParam whose characterIndex equals that entry
 * index. The character state registers itself with Assign and can look up the state in the other
 * seat with GetPartner. It leaves through Release and Finish, and Finish clears both the bit and
 * the seat. LidSetDefault puts the balloon, its shadow and the sprite offset back to their resting
 * values.
 */
using UnityEngine;
using System.Collections.Generic;//list使うよんようにつけた

public class FunassyiBalloon : DecopartsManager
{
    [SerializeField]
    //入口位置（プレハブのピボットから見たローカル
    private Vector3[] m_EntryPoints;

    //バルーン飛び位置（プレハブのピボットから見たローカル
    [SerializeField]
    private Vector3[] m_JumpPoints;

    //バルーン乗り位置（プレハブのピボットから見たローカル
    [SerializeField]
    private Vector3[] m_RidePoints;
      
    //最大待ち時間
    [SerializeField]
    public float maxWaitTime = 10.0f;

    //2つのバルーン間の待ち時間
    [SerializeField]
    public float waitActionInterval = 0.5f;

    //キャラクターのバルーン上の位置のオフセット
    [SerializeField]
    public float charaOffset=2.0f; 


    //各アニメーションコンポーネント
    //バルーン上昇下降アニメーション
    [SerializeField]
    private Animation m_BalloonAnimation;

    //バルーンと影のゲームオブジェクト
    [SerializeField]
    private Transform m_BalloonObjects;


    //各ゲームオブジェクトコンポーネント
    //シャドゥ
    [SerializeField]
    private exSprite m_Shadow;

    private Vector3 BalloonDefaultLocalPosition = new Vector3(0,0,0);
    private Vector2 ShadowDefaultScale = new Vector2(0.03f,0.03f);
    /// <summary>
    /// Character state per entry index, sized to m_EntryPoints in Awake; a null slot means no state
    /// is registered there.
    /// </summary>
    private CharacterState_Decoparts_FunassyiBalloon[] charas;
    /// <summary>
    /// Bit i set means entry point i is claimed; e.g. both seats taken gives 3.
    /// </summary>
    private int used;

    //初期遷移ステート
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_FunassyiBalloon;

    [SerializeField]
    protected List<SoundManager.SE> tapSE;
    [SerializeField]
    protected List<SoundManager.SE> actionSE;
    [SerializeField]
    private Renderer objectRenderer;
    /// <summary>
    /// エントリーポイントを取得する.
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }

    /// <summary>
    /// 使用中かどうか取得する.
    /// </summary>
    public override bool IsBusy()
    {
        return !(used == 0);
    }

    /// <summary>
    /// エントリーポイントを使用中かどうか取得する.
    /// </summary>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return !((1 << entryPointIndex & used) == 0);
    }

    /// <summary>
    /// 遊び中かどうか.
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        // Relies on the inherited IsAllBusy, since this class does not override it.
        return IsAllBusy();
    }

    /// <summary>
    /// 使用終了通知.
    /// </summary>
    public void Finish(FunassyiBalloon.RoutineParam param)
    {
        int chara_idx = param.characterIndex;
        // Clears this seat's bit and its slot unconditionally; the & 31 keeps the shift count
        // within an int's 32 bits.
        used &= ~(1 << (chara_idx & 31));
        charas[chara_idx] = null;
    }

    /// <summary>
    /// 起動時処理.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        charas = new CharacterState_Decoparts_FunassyiBalloon[m_EntryPoints.Length];
        used = 0;
    }

    /// <summary>
    /// 動作処理.
    /// </summary>
    public override void TapAction() {
        // Random.Range with ints excludes the upper bound, so idx runs from 0 to Count-1 and tapSE
        // must not be empty.
        int idx = Random.Range(0, tapSE.Count);
        SoundManager.GetInstance().Play(tapSE[idx]);
        return;
    }
    public void PlaySE() {
        int idx = Random.Range(0, actionSE.Count);
        if(objectRenderer.isVisible){
        SoundManager.GetInstance().Play(actionSE[idx]);
        }
        return;
    }
    /// <summary>
    /// ステートのアサイン
    /// </summary>
    public void Assign(CharacterState_Decoparts_FunassyiBalloon chara, FunassyiBalloon.RoutineParam param)
    {
        charas[param.characterIndex] = chara;
    }

    /// <summary>
    /// ステートのリリース
    /// </summary>
    public void Release(CharacterState_Decoparts_FunassyiBalloon chara, FunassyiBalloon.RoutineParam param)
    {
        Debug.Log("index:" + param.characterIndex);
        int chara_idx = param.characterIndex;
        // Clears the slot only if it still holds this state, so a late release cannot remove a
        // state that has since taken the seat.
        if (charas[chara_idx] == chara){
            charas[chara_idx] = null;
        }
    }
    public CharacterState_Decoparts_FunassyiBalloon GetPartner(FunassyiBalloon.RoutineParam param)
    {
        int chara_idx = param.characterIndex;
        // Pairs seat 0 with seat 1 and the reverse, so this assumes exactly two entry points. The
        // result is null when the other seat has no registered state.
        return charas[1 - chara_idx];
    }
    /// <summary>
    /// 使用可能かどうか.
    /// </summary>
    protected override Param IsUsable(Character chara)
    {

        // Unlike the sibling parts, the turn adjustment is applied to the character's offset here,
        // and the raw entry points are compared with it.
        Vector3 charaPosition = RevisionTurn(chara.transform.localPosition - transform.localPosition);

        // There is no simultaneous-use check: any free entry within ENTRY_DISTANCE_LIMIT_SQR can
        // be claimed, one per call.
        for (int i = 0; i < m_EntryPoints.Length; i++)
        {
            int new_eidx = 1 << i;

            // 使用中
            if ((new_eidx & used) != 0)
            {
                continue;
            }
            // 入口から
            if ((m_EntryPoints[i] - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }
            // 使用中に
            used |= new_eidx;

            // Param生成.
            var param = new FunassyiBalloon.RoutineParam();

            param.entryPoint = TransformPoint(m_EntryPoints[i]);
            param.jumpPoint = TransformPoint(m_JumpPoints[i]);
            param.ridePoint = TransformPoint(m_RidePoints[i]);
            // Both seats get the same balloon animation and transform, so each routine drives the
            // same objects.
            param.balloonAnimation = m_BalloonAnimation;
            param.balloonObjects = m_BalloonObjects;
            param.characterIndex = i;
            param.charaOffset = charaOffset;

            return CreateParam(changeState, param);
        }

        return null;
    }

    //遊んでいる途中かどうか
    public bool IsAnimating()
    {
            // Reads this object's own animation component, not m_BalloonAnimation.
            return animation.isPlaying;
    }

    //バルーンを初期状態に戻す
    public void LidSetDefault()
    {
        m_BalloonAnimation.Stop();

        // Resets the position to the origin and the shadow scale to 0.03 on both axes, the values
        // held in the default fields.
        m_BalloonObjects.localPosition = BalloonDefaultLocalPosition;

        m_Shadow.scale = ShadowDefaultScale;

        exSprite temp_sprite = GetComponent<exSprite>();
        if (temp_sprite != null)
        {
            temp_sprite.offset = new Vector2(0.0f, 1.0f);
        }
    }

    /// <summary>
    /// ルーチンに渡すパラメータ.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 jumpPoint;
        public Vector3 ridePoint;
        public float charaOffset;

        public int characterIndex;

        public Animation balloonAnimation;
        public Transform balloonObjects;
    };
}
