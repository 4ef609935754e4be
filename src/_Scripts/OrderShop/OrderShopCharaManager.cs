/*
 * Moves and animates one shop-queue character through a small state machine that Update polls each
 * frame. A caller supplies waypoints through SetCharaParam or AddTargetPos. MOVESTART walks them
 * one by one at constant speed, then switches to m_AfterMoveState, usually WAITSHOP, where the
 * character idles and glances around. CLEARMOTION and BYEBYEMOTION play a timed motion, then send
 * the character back into MOVESTART with WAITDEFAULT as the end state. SetCatAnimationVector picks
 * the clip and facing from the direction of travel and mirrors them onto the option sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// お店のキャラクラス
/// </summary>
public class OrderShopCharaManager : MonoBehaviour
{
    /// <summary>
    /// WAITDEFAULT and MOVEEND do nothing in Update; a character in either state stays still until
    /// its state is changed from outside.
    /// </summary>
    public enum State
    {
        NONE = -1,
        WAITDEFAULT,    //待機（行列の外側）
        MOVESTART,  //行列に並ぶ
        WAITSHOP,   //お店の行列に並んでいる
        MOVEEND,
        CLEARMOTION,    //買い物終了後の嬉しいモーション
        BYEBYEMOTION,   //さよならモーション

    };

    protected enum AnimationType
    {
        NONE = -1,
        WAIT,
        WALK,
        RUN,
        GLAD
    }

    private const float m_GetAxRate = 0.04f;
    private const float m_GetPickaxeRate = 0.04f;

    [SerializeField]
    private SoundManager.SE m_VoidId;
    public SoundManager.SE VoidId { get { return this.m_VoidId; } }




    public OrderShopCharaManager.State m_CharaState = State.NONE;
    public int m_OrderId = -1;
    public int m_Id = 0;
    public bool m_IsFishOrder = false;
    public bool m_IsFlowerOrder = false;
    public Transform m_OptionList;
    protected exSprite m_Sprite;
    protected exSpriteAnimation m_SpriteAnimation;

    protected Vector3 m_LastPos;
    protected Vector3 m_TargetPos;

    protected State m_AfterMoveState = State.WAITSHOP;

    /// <summary>
    /// Waypoints still to visit; the current target is held in m_TargetPos and has already been
    /// removed from this list.
    /// </summary>
    protected List<Vector3> m_TargetPosList = new List<Vector3>();

    /// <summary>
    /// Seconds until the next glance in WAITSHOP; starts at 5 and is re-rolled between 2 and 10.
    /// </summary>
    protected float m_ChangeTime = 5.0f;

    public CatLooks m_CatLooks;

    public List<OrderShopModel.SpecialPresent> m_SpecialItemList = new List<OrderShopModel.SpecialPresent>();

    /// <summary>
    /// Serves as the lerp fraction in MOVESTART and as elapsed seconds in the other states; it is
    /// reset at each state change made by the state handlers.
    /// </summary>
    protected float m_AnimationTimer = 0.0f;

    /// <summary>
    /// Selects slow movement at 1 unit per second instead of 3, and the walk clip instead of run.
    /// </summary>
    protected bool m_ByeByeFlag = false;

    /// <summary>
    /// Point the idle character looks toward; only its direction from the current position matters.
    /// </summary>
    protected Vector3 m_RandomVector;

    public int m_RndSeed = 0;

    public static bool m_certainlyGetSpecialItem = false;

    public State CharaState
    {
        get { return m_CharaState; }
    }

    private exSpriteAnimClip m_NowPlaying = null;

    private void Awake()
    {
        m_Sprite = GetComponent<exSprite>();
        m_SpriteAnimation = GetComponent<exSpriteAnimation>();
    }

    private void Update()
    {
        switch( m_CharaState )
        {
            case State.WAITDEFAULT:
                break;

            case State.MOVESTART:   //行列に並ぶ
                MoveStart();
                break;

            case State.WAITSHOP:    //お店の機械を待つ
                WaitShop();
                break;

            case State.CLEARMOTION: //お店を出るウレシモーション
                ClearMotion();
                break;

            case State.BYEBYEMOTION:    //通行人用さよならモーション
                ByeByeMotion();
                break;

            case State.MOVEEND:
                break;
        }
    }

    /// <summary>
    /// 行列の位置を登録
    /// </summary>
    public void AddTargetPos( Vector3 position, bool noNormalize = false )
    {
        if (!noNormalize)
        {
            position = CharacterStateBase.NormalizePosition(position);
        }
        m_TargetPosList.Add( position );
    }

    /// <summary>
    /// Consumes the first entry of positions as the current target, so the list must not be empty,
    /// and it is modified. A bye-bye start selects slow walking and reveals special options;
    /// otherwise the path ends in WAITSHOP. In the bye-bye case m_AfterMoveState keeps its previous
    /// value.
    /// </summary>
    public void SetCharaParam( State state, List<Vector3> positions )
    {
        m_AnimationTimer = 0.0f;

        //キャラテーブルデータ
        SetCharaState( state );
        m_LastPos = transform.localPosition;
        m_TargetPosList = positions;
        m_TargetPos = m_TargetPosList[0];
        m_TargetPosList.RemoveAt( 0 );

        if( state == State.BYEBYEMOTION )
        {
            m_ByeByeFlag = true;

            Transform t = m_OptionList.FindChild( "MABUTA" );
            if( t != null )
            {
                t.GetComponent< CatOptionManager >().m_ViewSpecialFlag = true;
            }
        }
        else
        {
            m_AfterMoveState = State.WAITSHOP;
        }
    }

    /// <summary>
    /// Each switch to WAITSHOP refreshes the UI order line, including the arrival at the end of a
    /// path.
    /// </summary>
    protected void SetCharaState( State state )
    {
        m_CharaState = state;

        if( m_CharaState == State.WAITSHOP )
        {//行列セット
            UIController.SetOrderLineList();
        }
    }

    public static void SetCertainlyGetSpecialItem() {
        m_certainlyGetSpecialItem = true;
    }

    /// <summary>
    /// 行列に並ぶ
    /// </summary>
    protected void MoveStart()
    {
        // Dividing by the segment length keeps the speed constant: at 3 units per second, a 6-unit
        // segment takes 2 seconds. Vector3.Lerp clamps the fraction, so an overshoot on the last
        // frame still ends on the target.
        m_AnimationTimer += Time.deltaTime * ( m_ByeByeFlag ? 1.0f : 3.0f ) / Vector3.Distance( m_LastPos, m_TargetPos );
        transform.localPosition = Vector3.Lerp( m_LastPos, m_TargetPos, m_AnimationTimer );
        SetCatAnimationVector( m_LastPos, m_TargetPos, (m_ByeByeFlag ? AnimationType.WALK : AnimationType.RUN ) );

        if( m_AnimationTimer >= 1.0f )
        {
            // On each arrival the next waypoint is taken, and the target just reached becomes the
            // start of the next segment.
            if( m_TargetPosList.Count > 0 )
            {//次の行列
                m_LastPos = m_TargetPos;
                m_TargetPos = m_TargetPosList[0];
                m_TargetPosList.RemoveAt( 0 );

                SetCharaState( State.MOVESTART );
            }
            else
            {//待機状態へ

                m_TargetPos = new Vector3();

                // The first glance target lies down and to the left, so the idle pose starts
                // facing front-left.
                m_RandomVector = new Vector3(
                    transform.localPosition.x - 1.0f,
                    transform.localPosition.y - 1.0f,
                    m_LastPos.z
                );

                SetCharaState( m_AfterMoveState );
                m_ByeByeFlag = false;
            }

            // Stopping the clip lets the next SetCatAnimationVector call choose a clip for the new
            // direction, since that method changes nothing while IsPlaying(string.Empty) is true.
            m_SpriteAnimation.Stop();
            m_AnimationTimer = 0.0f;
        }
    }

    /// <summary>
    /// お店のキャラクターを待つ
    /// </summary>
    protected void WaitShop()
    {
        m_AnimationTimer += Time.deltaTime;
        SetCatAnimationVector( transform.localPosition, m_RandomVector, AnimationType.WAIT );

        //アニメーション
        if( m_AnimationTimer >= m_ChangeTime )
        {
            m_AnimationTimer = 0.0f;
            m_ChangeTime = UnityEngine.Random.Range(2.0f, 10.0f);

            Vector3 lvPosition = transform.localPosition;

            // 先頭が右を見る
            if (ShopLineManager.sInstance.m_VisitCats.Count > 0 && base.name == ShopLineManager.sInstance.m_VisitCats[0].name)
            {
                m_RandomVector = new Vector3(lvPosition.x + (UnityEngine.Random.value < 0.05f ? -1.0f : 1.0f), lvPosition.y + (UnityEngine.Random.value < 0.05f ? -1.0f : 1.0f), lvPosition.z);
            } else {

                m_RandomVector = new Vector3(lvPosition.x + (UnityEngine.Random.value < 0.05f ? 1.0f : -1.0f), lvPosition.y + (UnityEngine.Random.value < 0.05f ? 1.0f : -1.0f), lvPosition.z);
            }
        }
    }

    protected void ClearMotion()
    {
        m_AnimationTimer += Time.deltaTime;
        Vector3 lvPosition = transform.localPosition;
        SetCatAnimationVector( lvPosition, new Vector3( lvPosition.x - 1.0f, lvPosition.y - 1.0f, lvPosition.z ), AnimationType.GLAD );

        //アニメーション
        if( m_AnimationTimer >= 4.0f )
        {
            m_AnimationTimer = 0.0f;
            m_AfterMoveState = State.WAITDEFAULT;
            SetCharaState( State.MOVESTART );
        }
    }

    protected void ByeByeMotion()
    {
        m_AnimationTimer += Time.deltaTime;
        Vector3 lvPosition = transform.localPosition;
        SetCatAnimationVector( lvPosition, new Vector3( lvPosition.x - 1.0f, lvPosition.y - 1.0f, lvPosition.z ), AnimationType.WAIT );

        //アニメーション
        if( m_AnimationTimer >= 3.0f )
        {
            m_AnimationTimer = 0.0f;
            m_ByeByeFlag = true;
            m_AfterMoveState = State.WAITDEFAULT;
            SetCharaState( State.MOVESTART );
        }
    }

    protected void SetCatAnimationVector( Vector3 pos1, Vector3 pos2, AnimationType type )
    {
        if( m_SpriteAnimation.IsPlaying( string.Empty ) )
        {
            return;
        }

        bool isLine = false;
        if( ShopLineManager.sInstance.m_VisitCats.Count > 0 )
        {
            isLine = ShopLineManager.sInstance.m_VisitCats[ 0 ] == gameObject &&
                m_CharaState == State.WAITSHOP;
        }

        // 右を向いているか
        bool isRight = pos1.x < pos2.x && isLine == false;
        // A negative x scale mirrors the sprite horizontally; SetOptionVector applies the same
        // scale to the options so they stay aligned.
        m_Sprite.scale = isRight ? new Vector2( 0.01062f, 0.01062f ) : new Vector2( -0.01062f, 0.01062f );

        // 前を向いているか
        bool isFront = pos1.y > pos2.y;

        // GLAD has no front or back variant, and unknown types fall back to the wait clips.
        string clipName = string.Empty;
        switch( type )
        {
            case AnimationType.WAIT:
                clipName = isFront ? "waitflont" : "waitback";
                break;
            case AnimationType.WALK:
                clipName = isFront ? "walk" : "backwalk";
                break;
            case AnimationType.RUN:
                clipName = isFront ? "runFlont" : "runBack";
                break;
            case AnimationType.GLAD:
                clipName = "glad";
                break;
            default:
                clipName = isFront ? "waitflont" : "waitback";
                break;
        }


        m_SpriteAnimation.Play( clipName );

        SetOptionVector( isFront, isRight, clipName );
    }

    /// <summary>
    /// Only children named in m_CatLooks.m_OptionList are touched. Those without a CatOptionManager
    /// are hidden, and SPECIAL parts follow the body only once m_ViewSpecialFlag is set, as
    /// SetCharaParam does in the bye-bye case.
    /// </summary>
    protected void SetOptionVector( bool isFront, bool isRight, string animationName )
    {
        foreach( Transform option in m_OptionList )
        {
            if( m_CatLooks.m_OptionList.Contains( option.name ) )
            {
                if( option.GetComponent< CatOptionManager >() != null )
                {
                    var catOption = option.GetComponent< CatOptionManager >();
                    if( catOption.m_OptionType != CatOptionManager.PartType.SPECIAL ||
                        catOption.m_ViewSpecialFlag )
                    {
                        catOption.SetAnimation( isFront, animationName );
                        option.GetComponent< exSprite >().scale = isRight ? new Vector2( 0.01062f, 0.01062f ) : new Vector2( -0.01062f, 0.01062f );
                    }
                }
                else
                {
                    option.gameObject.SetActive( false );
                }
            }
        }
    }

    private void SetOptionFrame( float second )
    {
    }

    /// <summary>
    /// Fisher–Yates shuffle in place: working down from the end, each slot n is swapped with a
    /// random index from 0 to n, and the same list object is returned.
    /// </summary>
    private List<SpecialPresentRateParam.InnerClass> ListShuffle( List<SpecialPresentRateParam.InnerClass> presentList )
    {
        // アイテム抽選リストをシャッフルする
        System.Random lvRand = new System.Random();
        int n = presentList.Count;
        while( n > 1 )
        {
            n--;
            int k = lvRand.Next( n + 1 );
            SpecialPresentRateParam.InnerClass lvPresent = presentList[ k ];
            presentList[ k ] = presentList[ n ];
            presentList[ n ] = lvPresent;
        }
        return presentList;
    }

    private void AnimeEvent()
    {
    }

    /// <summary>
    /// Prize-ball entries shared by every character; null until SetLotItemList fills them, which
    /// SetSpecialItem triggers itself if needed.
    /// </summary>
    public static List<ServerParameterModel.LotItem> LotItemList = null;
}
