/*
 * Coordinates a wedding ceremony among up to 15 characters: slot 0 is the groom, 1 the bride, 2
 * the priest and slots 3–14 are guests. IsUsable gives the lowest free slot to a character near
 * either entry point, records it as a bit in m_UseMask and returns that single bit in a
 * RoutineParam so that Finish can release it. Update advances m_State each frame by polling flags
 * on the assigned role characters, and drops back to NONE whenever no slot is taken. The Request
 * methods expose BGM, heart animation and effect playback to callers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 教会.
/// </summary>
public class WeddingPlace : DecopartsManager {
    // 席固定
    public const int SEAT_CAPACITY = 2;
    // 司会者最大
    public const int HOST_MAX_COUNT = 3;
    // ソファ左右での最大人数
    public const int GUEST_MAX_COUNT = SEAT_CAPACITY * 6;

    /// <summary>
    /// 担っている役割別のタイプ.
    /// </summary>
    public enum RoleType {
        /// <summary>
        /// Enum values double as slot indices: GROOM, BRIDE and PRIEST equal TYPE_GROOM, TYPE_BRIDE
        /// and TYPE_PRIEST (0–2), and GUEST is 3, the first guest slot.
        /// </summary>
        GROOM,
        BRIDE,
        PRIEST,
        GUEST
    };

    /// <summary>
    /// 各タイプのインデックス.
    /// </summary>
    private const int TYPE_GROOM = 0;
    private const int TYPE_BRIDE = 1;
    private const int TYPE_PRIEST = 2;

    /// <summary>
    /// Ceremony phase. Update moves to the next value only when that phase's condition holds, and
    /// any frame with no slot in use resets it to NONE.
    /// </summary>
    public enum State
    {
        NONE,                       // 初期値
        GO_TO_STARTPOINT,           // 司会者準備
        WAIT_SITDOWN,               // 客を座らせる
        TO_TURN_POINT_GROOM_BRIDE,  // 新郎新婦ランダム待機後ターンポイントへ移動
        ENTERING_GROOM_BRIDE,       // エントリーポイントからメインポートへ移行
        READY_BGM,                  // 神父登場まち
        PLAYING_BGM,                // 旋律スタート
        OUT_GROOM_BRIDE,            // 新郎新婦が教会スタート
        EXIT                        // 最後の新郎新婦が立ち去ろうとしている
    };

    /// <summary>
    /// 司会者(新郎)のパラメータ.
    /// </summary>
    [Serializable]
    public class Groom {
        /// <summary>
        /// 出発地点.
        /// </summary>
        public Vector3 startPoint;

        /// <summary>
        /// 方向転換地点.
        /// </summary>
        public Vector3 turnPoint;

        /// <summary>
        /// メイン地点.
        /// </summary>
        public Vector3 mainPoint;

        /// <summary>
        /// 帰着地点.
        /// </summary>
        public Vector3 endPoint;
    }

    /// <summary>
    /// 司会者(新婦)のパラメータ.
    /// </summary>
    [Serializable]
    public class Bride {
        /// <summary>
        /// 出発地点.
        /// </summary>
        public Vector3 startPoint;

        /// <summary>
        /// 方向転換地点.
        /// </summary>
        public Vector3 turnPoint;

        /// <summary>
        /// メイン地点.
        /// </summary>
        public Vector3 mainPoint;

        /// <summary>
        /// 帰着地点.
        /// </summary>
        public Vector3 endPoint;
    }

    /// <summary>
    /// 司会者(牧師)のパラメータ.
    /// </summary>
    [Serializable]
    public class Priest {
        /// <summary>
        /// 出発地点.
        /// </summary>
        public Vector3 startPoint;

        /// <summary>
        /// ターン地点.
        /// </summary>
        public List<Vector3> thresholdPoints;

        /// <summary>
        /// メイン地点.
        /// </summary>
        public Vector3 mainPoint;

        /// <summary>
        /// 帰着地点.
        /// </summary>
        public Vector3 endPoint;
    }

    /// <summary>
    /// ゲストのパラメータ.
    /// </summary>
    [Serializable]
    public class Guest {
        /// <summary>
        /// 左の出発地点.
        /// </summary>
        public Vector3 startPointLeft;

        /// <summary>
        /// 左のターン地点.
        /// </summary>
        public List<Vector3> turnPointsLeft;

        /// <summary>
        /// 左の席前地点.
        /// </summary>
        public List<Vector3> seatFrontLeft;

        /// <summary>
        /// 右の出発地点.
        /// </summary>
        public Vector3 startPointRight;

        /// <summary>
        /// 右のターン地点.
        /// </summary>
        public List<Vector3> turnPointsRight;

        /// <summary>
        /// 右の席前地点.
        /// </summary>
        public List<Vector3> seatFrontRight;

        /// <summary>
        /// 椅子に座っている時間.
        /// </summary>
        public float sitTime;
    }

    /// <summary>
    /// 司会者パラメーター.
    /// </summary>
    public Groom m_GroomParam;

    /// <summary>
    /// 司会者パラメーター.
    /// </summary>
    public CharacterState_Decoparts_WeddingPlace m_GroomChara;

    /// <summary>
    /// 司会者パラメーター.
    /// </summary>
    public Bride m_BrideParam;

    /// <summary>
    /// 司会者パラメーター.
    /// </summary>
    public CharacterState_Decoparts_WeddingPlace m_BrideChara;

    /// <summary>
    /// 司会者パラメーター.
    /// </summary>
    public Priest m_PriestParam;

    /// <summary>
    /// 司会者パラメーター.
    /// </summary>
    public CharacterState_Decoparts_WeddingPlace m_PriestChara;

    /// <summary>
    /// ゲストパラメータ.
    /// </summary>
    public Guest m_GuestParam;

    /// <summary>
    /// 制御キャラ.
    /// </summary>
    public List<CharacterState_Decoparts_WeddingPlace> m_GuestCharas;

    /// <summary>
    /// バラ設置後の合図エフェクト.
    /// </summary>
    [SerializeField]
    public WeddingEffect m_WeddingEffect;

    /// <summary>
    /// ハートエフェクト.
    /// </summary>
    [SerializeField]
    public Animation m_HeartEffect;

    /// <summary>
    /// フロント注視点（上）.
    /// </summary>
    [SerializeField]
    public Vector3 m_LookTargetFrontUpPoint;

    /// <summary>
    /// フロント注視点（下）.
    /// </summary>
    [SerializeField]
    public Vector3 m_LookTargetFrontDownPoint;

    /// <summary>
    /// バック注視点（上）.
    /// </summary>
    [SerializeField]
    public Vector3 m_LookTargetBackUpPoint;

    /// <summary>
    /// バック注視点（下）.
    /// </summary>
    [SerializeField]
    public Vector3 m_LookTargetBackDownPoint;

    /// <summary>
    /// エントリーポイント左.
    /// </summary>
    [SerializeField]
    public Vector3 m_EntryPointLeft;

    /// <summary>
    /// エントリーポイント右.
    /// </summary>
    [SerializeField]
    public Vector3 m_EntryPointRight;

    /// <summary>
    /// 座る位置.
    /// </summary>
    [SerializeField]
    public List<Vector3> m_SitPoints;

    /// <summary>
    /// 座るポイント補正値.
    /// </summary>
    [SerializeField]
    public Vector3 m_SitOffset;

    /// <summary>
    /// 教会使用中のビットフラグ.
    /// </summary>
    private int m_UseMask;

    /// <summary>
    /// BGMが再生されてから終了するまでの時間.
    /// </summary>
    [SerializeField]
    public float m_BGMTime = 10.0f;

    /// <summary>
    /// 座ってから演奏開始までにかける時間.
    /// </summary>
    [SerializeField]
    public float m_WaitSitDownTime = 25.0f;

    /// <summary>
    /// 新婦が歩きだす時間.
    /// </summary>
    [SerializeField]
    public float m_BrideWalkStopTime = 1.0f;

    /// <summary>
    /// Current ceremony phase; Update reassigns it every frame.
    /// </summary>
    public State m_State;

    /// <summary>
    /// ルーチン用パラメータ.
    /// </summary>
    public class RoutineParam {
        /// <summary>
        /// The single bit of m_UseMask owned by this character. Passing it back to Finish frees
        /// exactly that slot.
        /// </summary>
        public int useMask;
        public RoleType roleType;
        /// <summary>
        /// Set only for guests: true for guest indices 0–5 and false for 6–11.
        /// </summary>
        public bool isRight;
        /// <summary>
        /// Slot index minus 3, so slot 3 is guest 0 and slot 14 is guest 11.
        /// </summary>
        public int guestIndex;
    };

    public bool HasArrivedHosts() {
        // True only when all three hosts are assigned and each has reached its start point. A
        // missing host keeps the ceremony in GO_TO_STARTPOINT.
        return m_GroomChara != null && m_GroomChara.m_HasArrivedStartPoint &&
            m_BrideChara != null && m_BrideChara.m_HasArrivedStartPoint &&
            m_PriestChara != null && m_PriestChara.m_HasArrivedStartPoint;
    }

    public bool HasSitDownGuests() {
        // An empty guest list passes this check, so with no guests the ceremony moves on as soon
        // as the hosts have arrived.
        for (int i = 0; i < m_GuestCharas.Count; i++) {
            if (!m_GuestCharas[i].m_HasSitDown) {
                return false;
            }
        }
        return true;
    }

    public bool HasReadyToPlayBGM() {
        // The same all-three check as HasArrivedHosts, applied to the ready-to-play flag.
        return m_GroomChara != null && m_GroomChara.m_HasReadyToPlayBGM &&
            m_BrideChara != null && m_BrideChara.m_HasReadyToPlayBGM &&
            m_PriestChara != null && m_PriestChara.m_HasReadyToPlayBGM;
    }

    public bool HasFinishBGM() {
        return m_GroomChara != null && m_GroomChara.m_HasFinishBGM &&
            m_BrideChara != null && m_BrideChara.m_HasFinishBGM &&
            m_PriestChara != null && m_PriestChara.m_HasFinishBGM;
    }

    public bool HasFinishWedding() {
        // Only the groom and bride must reach the exit; the priest is not checked.
        return m_GroomChara != null && m_GroomChara.m_HasArrivedExitPoint &&
            m_BrideChara != null && m_BrideChara.m_HasArrivedExitPoint;
    }

    /// <summary>
    /// Public wrappers so that other code can start and stop the place's BGM through the inherited
    /// PlayBGM and StopBGM.
    /// </summary>
    public void RequestPlayBGM() {
        PlayBGM();
    }

    public void RequestStopBGM() {
        StopBGM();
    }

    public void RequestHeartAnimation() {
        // ハート表示
        m_HeartEffect.Play();
    }

    public void RequestEffect(Vector3 position) {
        m_WeddingEffect.EffectStart(position);
    }

    public override Vector3[] GetEntryPoints() {
        // Fifteen entries, one per slot bit, alternating left and right so that
        // IsBusyByEntryPoint(i) lines up with slot i. Every slot shares the same two points.
        Vector3[] points = new Vector3[] {
            m_EntryPointLeft,
            m_EntryPointRight,
            m_EntryPointLeft,
            m_EntryPointRight,
            m_EntryPointLeft,
            m_EntryPointRight,
            m_EntryPointLeft,
            m_EntryPointRight,
            m_EntryPointLeft,
            m_EntryPointRight,
            m_EntryPointLeft,
            m_EntryPointRight,
            m_EntryPointLeft,
            m_EntryPointRight,
            m_EntryPointLeft
        };

        return RevisionTurn(points);
    }

    /// <summary>
    /// 使用されているか.
    /// </summary>
    /// <returns>使用中</returns>
    public override bool IsBusy() {
        // Any claimed slot, host or guest, makes the place busy.
        return (m_UseMask != 0);
    }
    public override bool IsAllBusy() {
        // 0x7fff covers the low 15 bits, one per slot (3 hosts + 12 guests), so the place is full
        // only when every slot is taken.
        int BIG_MASK = 0x7fff;
        return (m_UseMask & BIG_MASK) == BIG_MASK;
    }

    public override bool IsPlayingAnimation() {
        return IsAllBusy();
    }

    public override bool IsBusyByEntryPoint(int index) {
        // Tests slot bit index, which follows the layout returned by GetEntryPoints.
        return ((1 << index) & m_UseMask) != 0;
    }

    protected override void Awake() {
        base.Awake();
        m_UseMask = 0;
        // m_GuestCharas is replaced with a new empty list, discarding anything assigned to it in
        // the inspector.
        m_GuestCharas = new List<CharacterState_Decoparts_WeddingPlace>();
    }

    protected override void Update() {
        base.Update();
        // With no claimed slot, the phase falls back to NONE before the switch, so the next
        // ceremony starts from the beginning.
        if (!IsBusy()) {
            m_State = State.NONE;
        }

        switch (m_State) {
            case State.NONE:
                // The ceremony starts as soon as the first slot is claimed.
                m_State = IsBusy() ? State.GO_TO_STARTPOINT : m_State;
                break;

            case State.GO_TO_STARTPOINT:
                m_State = HasArrivedHosts() ? State.WAIT_SITDOWN : m_State;
                break;

            case State.WAIT_SITDOWN:
                m_State = HasSitDownGuests() ? State.TO_TURN_POINT_GROOM_BRIDE : m_State;
                break;

            case State.TO_TURN_POINT_GROOM_BRIDE:
                m_State = m_GroomChara.m_HasArrivedTurnPoint && m_BrideChara.m_HasArrivedTurnPoint ? State.ENTERING_GROOM_BRIDE : m_State;
                break;

            case State.ENTERING_GROOM_BRIDE:
                m_State = m_GroomChara.m_HasArrivedMainPoint && m_BrideChara.m_HasArrivedMainPoint ? State.READY_BGM : m_State;
                break;

            case State.READY_BGM:
                m_State = HasReadyToPlayBGM() ? State.PLAYING_BGM : m_State;
                break;

            case State.PLAYING_BGM:
                m_State = HasFinishBGM() ? State.OUT_GROOM_BRIDE : m_State;
                break;

            case State.OUT_GROOM_BRIDE:
                m_State = HasFinishWedding() ? State.EXIT : m_State;
                break;

            case State.EXIT:
                // Leaves EXIT only once m_GroomChara has been cleared, returning to NONE for the
                // next ceremony.
                m_State = m_GroomChara == null ? State.NONE : m_State;
                break;
        }
    }

    /// <summary>
    /// 使用中でないことを明示.
    /// </summary>
    public void Finish(int useFlag) {
        // Clears only the bits in useFlag, so other slots stay claimed. Passing the useMask from a
        // RoutineParam frees that one slot.
        m_UseMask &= ~useFlag;
    }

    /// <summary>
    /// 開始できるか.
    /// </summary>
    /// <param name="chara">調査キャラ</param>
    /// <returns>開始パラメータ</returns>
    protected override Param IsUsable(Character chara) {
        // Character position relative to the place, in the same local space as the entry points.
        var scale = chara.transform.localPosition - this.transform.localPosition;

        // Loops over 3 + 12 = 15 slots in order, so the lowest free slot wins: the first three
        // characters accepted become groom, bride and priest, and later ones become guests.
        for (int index = 0; index < (int)RoleType.GUEST + GUEST_MAX_COUNT; index++) {
            // 使用フラグを確認する値を取得する
            int use = 1 << index;
            // 使用中だったら.
            if ((use & m_UseMask) != 0) {
                continue;
            }

            // ポイント取得.
            bool isRight = false;
            Vector3 entryPointLeft = RevisionTurn(m_EntryPointLeft);
            Vector3 entryPointRight = RevisionTurn(m_EntryPointRight);

            // Being close enough to either entry point is sufficient; the side does not decide the
            // slot.
            if (ENTRY_DISTANCE_LIMIT_SQR < (entryPointLeft - scale).sqrMagnitude &&
                ENTRY_DISTANCE_LIMIT_SQR < (entryPointRight - scale).sqrMagnitude
            ) {
                // The distance does not depend on the slot, so once this check fails every later
                // slot fails too and the method returns null.
                continue;
            }

            // ビットを立たせる.
            m_UseMask |= use;

            // キャラクターパラメーター設定
            RoutineParam routineParam = new RoutineParam();
            routineParam.useMask = use;

            // 役割別でデータ処理.
            switch (index) {
                case TYPE_GROOM:
                    routineParam.roleType = RoleType.GROOM;
                    break;
                case TYPE_BRIDE:
                    routineParam.roleType = RoleType.BRIDE;
                    break;
                case TYPE_PRIEST:
                    routineParam.roleType = RoleType.PRIEST;
                    break;
                default:
                    // Example: slot 9 gives guest index 9 − 3 = 6.
                    routineParam.guestIndex = index - (int)RoleType.GUEST;
                    routineParam.roleType = RoleType.GUEST;
                    // GUEST_MAX_COUNT / 2 is 6, so guests 0–5 are on the right and guest 6 from
                    // the example is not.
                    routineParam.isRight = routineParam.guestIndex < (WeddingPlace.GUEST_MAX_COUNT / 2);
                    break;
            }
            // Only one slot is claimed per call, and its bit is already set in m_UseMask.
            return CreateParam(CharacterState.Decoparts_WeddingPlace, routineParam);
        }
        // Reached when no slot is free or the character is too far from both entry points.
        return null;
    }
}
