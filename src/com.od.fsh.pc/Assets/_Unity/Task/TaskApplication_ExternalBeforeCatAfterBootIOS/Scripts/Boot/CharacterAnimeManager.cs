/*
 * Drives a character's sprite animation from a CharaAnime value. Static tables, built once in the
 * type initializer, map each value to one or two body clip names (front, then back). They also map
 * it to clips on named child objects, to per-frame sound effects and to clips for option objects.
 * The Play variants go through _Play, which stores the request, its repeat count and its
 * completion callback, then calls _SetAnime to start the body, tool and option clips together.
 * Each Update handles turns, repeats and looping, keeps tool clips on the body's time, and on each
 * new body frame fires sounds and toggles the shadow, nail, jidandaParticle and mabuta objects.
 * Option clips join these tables only between an ActiveOption call and its DeactiveOption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Awake fetches Character, exSpriteAnimation and exSprite from this same object. Only Character is
/// enforced by this attribute, yet the other two must also be present, because Awake, _SetSpriteLR
/// and _SetAnime use them without null checks.
/// </summary>
[RequireComponent(typeof(Character))]
public class CharacterAnimeManager : MonoBehaviour
{
    /// <summary>
    /// Percent chance, out of Random.Range(0, 100), that a Walk turns into EyeWalk. The 20 values 0
    /// to 19 out of 100 give EyeWalk, so about one walk cycle in five.
    /// </summary>
    private const int WalkToEyeWalkPersent = 20;

    /// <summary>
    /// Serialized choice that Awake uses to set the body sprite's renderCamera; values other than
    /// UI and Game leave the camera as it is.
    /// </summary>
    [SerializeField]
    private TargetCameraType targetCameraType;

    /// <summary>
    /// Direction seen on the previous _ChangeDirection call. Comparing it with the Character's
    /// current direction is the only way turns are detected here, since nothing pushes direction
    /// changes into this class.
    /// </summary>
    private Character.DIRECTION beforeDirection = Character.DIRECTION.Right;

    /// <summary>
    /// Body animation, body sprite and owning Character, all read from this object in Awake; tool
    /// and option animations live on child objects instead.
    /// </summary>
    private exSpriteAnimation spriteAnime;
    private exSprite sprite;//キャラ画像
    private Character chara;

    /// <summary>
    /// Animation currently requested, with None meaning idle. _Play compares against it to skip
    /// repeats, _UpdateGimik and _UpdateSound switch on it, and _Stop resets it to None.
    /// </summary>
    private CharaAnime anime = CharaAnime.None;

    /// <summary>
    /// Plays left before stopping; any negative value means loop. _Play stores 1 for Play, -1 for
    /// PlayLoop, or the caller's count.
    /// </summary>
    private int animeRepeat = -1;
    /// <summary>
    /// Body frame index handled last by Update. _Clear sets it back to -1 so that frame 0 of a new
    /// animation counts as a change and its sounds and _UpdateGimik run.
    /// </summary>
    private int beforeAnimeFrame = -1;
    /// <summary>
    /// Time.frameCount of the previous Update, used to tell whether Update also ran on the
    /// immediately preceding engine frame before any sound is played.
    /// </summary>
    private int beforeFrameCount = -1;
    /// <summary>
    /// State of the body clip started by _SetAnime. While it is null, _UpdateAnimeControll does
    /// nothing, which is how SetFrame holds a pose without repeats or completion.
    /// </summary>
    private exSpriteAnimState animeState;

    /// <summary>
    /// Completion callback for the current request. _CallOnPlayCompleted fires it at most once:
    /// either when the repeats run out in _Stop, or when another _Play interrupts.
    /// </summary>
    private Action onPlayCompleted;

    //-------------------------------------------------------

    //アニメ名の対応付け
    private static readonly Dictionary<CharaAnime, string[]> anime2names = new Dictionary<CharaAnime, string[]>();

    //optionの対応付け
    private static readonly Dictionary<string, List<KeyValuePair<CharaAnime, string[]>>> option2anime = new Dictionary<string, List<KeyValuePair<CharaAnime, string[]>>>();

    //-------------------------------------------------------

    //ツール用アニメーション管理
    private Dictionary<CharaAnime, Dictionary<exSpriteAnimation, string[]>> optionAnimeTable = new Dictionary<CharaAnime, Dictionary<exSpriteAnimation, string[]>>();
    /// <summary>
    /// optionAnimeTable maps each CharaAnime to the active option animations and their clip names.
    /// This field is the reverse index: it lists which CharaAnime entries each option animation was
    /// added under, so DeactiveOption can remove exactly those.
    /// </summary>
    private Dictionary<exSpriteAnimation, List<CharaAnime>> obj2optionAnime = new Dictionary<exSpriteAnimation, List<CharaAnime>>();

    //-------------------------------------------------------

    //ツール用アニメーション
    private struct TOOL_ANIME_DEF
    {
        /// <summary>
        /// Name of a child of the character, looked up with FindChild each time the animation
        /// starts; a name with no such child is skipped.
        /// </summary>
        public readonly string ToolName;
        /// <summary>
        /// Clip played on that child's exSpriteAnimation; unlike body clips, it has no separate
        /// front and back variant.
        /// </summary>
        public readonly string AnimeName;

        public TOOL_ANIME_DEF(string toolName, string animeName)
        {
            this.ToolName = toolName;
            this.AnimeName = animeName;
        }
    }

    /// <summary>
    /// Built once in the type initializer: for each CharaAnime, the ordered list of child objects
    /// and clips played alongside the body. An animation without an entry plays the body alone.
    /// </summary>
    private static readonly Dictionary<CharaAnime, List<TOOL_ANIME_DEF>> anime2toolAnimeDef = new Dictionary<CharaAnime, List<TOOL_ANIME_DEF>>();

    /// <summary>
    /// Tool animations started for the current request, in start order. _StopToolAnime stops and
    /// hides them, _SyncToolAnime aligns their time, and _SetOtherAnimeLR mirrors them.
    /// </summary>
    private List<exSpriteAnimation> playingToolAnime = new List<exSpriteAnimation>();

    /// <summary>
    /// Color overrides keyed only by tool object name. A color set for one animation therefore also
    /// applies to every other animation that starts a child of that name; it is applied when
    /// _PlayToolAnime starts the tool.
    /// </summary>
    private Dictionary<string, Color> toolColorSpecific = new Dictionary<string, Color>();

    //-------------------------------------------------------

    private Dictionary<int, Action> callbackTable = new Dictionary<int, Action>();

    //-------------------------------------------------------

    [SerializeField]
    private exSprite nail;

    /// <summary>
    /// Particle object that the Angry case of _UpdateGimik turns on at frame 0 and off at frame 14.
    /// That case uses it without a null check, so characters that play Angry need it assigned.
    /// </summary>
    [SerializeField]
    private ParticleEmitter jidandaParticle;

    /// <summary>
    /// Shadow object. It is hidden during the sitting, drum-set and tea animations, and the default
    /// case of _UpdateGimik shows it again unless skipShadow is set.
    /// </summary>
    [SerializeField]
    public GameObject shadow;

    /// <summary>
    /// Sprite shown and mirrored with the character during the Heartbroken animations and hidden
    /// again by the default case of _UpdateGimik.
    /// </summary>
    [SerializeField]
    private exSprite mabuta;

    /// <summary>
    /// When true, the default case of _UpdateGimik leaves the shadow hidden; SetActiveShadow keeps
    /// this the inverse of the flag it receives.
    /// </summary>
    [SerializeField]
    private bool skipShadow;

    //-------------------------------------------------------

    //音用
    private static readonly Dictionary<CharaAnime, Dictionary<int, SoundManager.SE>> soundDefTable = new Dictionary<CharaAnime, Dictionary<int, SoundManager.SE>>();

    /// <summary>
    /// Static flag shared by every instance. _PlayRunningSE sets it to true whenever an unmuted
    /// character is in Run, and nothing in this class sets it back to false.
    /// </summary>
    public static bool PlayRunningSE = false;

    //---------------------------------
    private const int GLAD_SE_BEGIN = 0;
    /// <summary>
    /// Bounds for PlayGladSE. Random.Range with int arguments excludes the upper bound, so it picks
    /// 0 to 4 and casts the result to SoundManager.SE. GLAD_SE_BEGIN also serves as the frame at
    /// which Glad triggers that sound.
    /// </summary>
    private const int GLAD_SE_END = 5;
    //---------------------------------

    static CharacterAnimeManager()
    {
        // Registration runs once, when the type is first used. Each CharaAnime may appear in
        // anime2names only once: Dictionary.Add throws on a duplicate key, and a throw here makes
        // the whole type unusable. Two names mean front then back, and _GetAnimeName picks between
        // them by direction.
        _RegisterAnime(CharaAnime.Wait, "waitflont", "waitback");
        _RegisterAnime(CharaAnime.Walk, "walk", "backwalk");
        _RegisterAnime(CharaAnime.EyeWalk, "eyewalk", "backwalk");
        _RegisterAnime(CharaAnime.Run, "runFlont", "runBack");
        _RegisterAnime(CharaAnime.Tumble, "tumbleflont", "tumbleback");
        _RegisterAnime(CharaAnime.Tumble1, "tumbleFront1", "tumbleback1");
        _RegisterAnime(CharaAnime.Tumble2, "tumbleFront2", "tumbleback2");

        // A single name means the same clip serves every direction, so these animations have no
        // separate back view.
        _RegisterAnime(CharaAnime.SleepBegin, "sleepBegin");
        _RegisterAnime(CharaAnime.SleepEnd, "sleepEnd");
        _RegisterAnime(CharaAnime.SleepChairBegin, "sleepChairBegin");
        _RegisterAnime(CharaAnime.SleepChairEnd, "sleepChairEnd");

        _RegisterAnime(CharaAnime.Sleeping, "sleeping");
        _RegisterAnime(CharaAnime.FarmCare, "farmCare");
        _RegisterAnime(CharaAnime.Watering, "watering");
        _RegisterAnime(CharaAnime.WateringLong, "wateringlong");
        _RegisterAnime(CharaAnime.WateringRepeat, "wateringrepeat");
        // Pickaxe, PickaxeNoSE and Kuwa share the body clip "destroy". They differ only in the
        // tool children registered below and in the frame-6 RockBreak sound, which is registered
        // for Pickaxe alone.
        _RegisterAnime(CharaAnime.Pickaxe, "destroy");
        _RegisterAnime(CharaAnime.PickaxeNoSE, "destroy");
        _RegisterAnime(CharaAnime.Kuwa, "destroy");
        _RegisterAnime(CharaAnime.Hammer, "build");
        // Food's body clip is combined with three tool children, FoodHand, Food and Rustling,
        // registered further down.
        _RegisterAnime(CharaAnime.Food, "foodbase");
        _RegisterAnime(CharaAnime.Chop, "chop");
        // Glad and GladMute share the "glad" clip. _UpdateSound calls PlayGladSE only while the
        // animation is Glad, and _UpdateAnimeControll switches a finished Glad to GladMute so that
        // later cycles are silent.
        _RegisterAnime(CharaAnime.Glad, "glad");
        _RegisterAnime(CharaAnime.GladMute, "glad");

        _RegisterAnime(CharaAnime.Angry, "angry");
        _RegisterAnime(CharaAnime.ShortAngry, "shortangry");

        _RegisterAnime(CharaAnime.Surprise, "surprise");

        _RegisterAnime(CharaAnime.Jump1, "jumpfront1", "jumpback1");
        _RegisterAnime(CharaAnime.Jump2, "jumpfront2", "jumpback2");
        _RegisterAnime(CharaAnime.Jump3, "jumpfront3", "jumpback3");

        _RegisterAnime(CharaAnime.Sit, "sit");
        _RegisterAnime(CharaAnime.Sitdown, "sitdown");
        _RegisterAnime(CharaAnime.Situp, "situp");

        _RegisterAnime(CharaAnime.Dive, "diveFront", "diveBack");

        _RegisterAnime(CharaAnime.Smoked, "smoked");

        _RegisterAnime(CharaAnime.FishingStart, "FishingStart");
        _RegisterAnime(CharaAnime.FishingWait, "FishingWait2");
        _RegisterAnime(CharaAnime.Fishing, "Fishing");
        _RegisterAnime(CharaAnime.Crouch, "crouch");
        _RegisterAnime(CharaAnime.SleepingOpenEye, "sleepingOpenEye");
        _RegisterAnime(CharaAnime.FishingFailed, "FishingFailed");
        _RegisterAnime(CharaAnime.FishingSuccess, "FishingSuccess");
        _RegisterAnime(CharaAnime.FishingSuccessWait, "FishingSuccessWait");
        _RegisterAnime(CharaAnime.FishingCatch, "FishingCatch");
        _RegisterAnime(CharaAnime.FishingCatch2, "FishingCatch2");
        _RegisterAnime(CharaAnime.FishingCatching, "FishingCatching");

        _RegisterAnime(CharaAnime.Drum, "drum_body");
        _RegisterAnime(CharaAnime.DrumNoTool, "drum_body");
        _RegisterAnime(CharaAnime.DrumSet_HH, "drumset_hh_body");
        _RegisterAnime(CharaAnime.DrumSet_HHSN, "drumset_hhsn_body");
        _RegisterAnime(CharaAnime.DrumSet_Move, "drumset_move_body");
        _RegisterAnime(CharaAnime.DrumSet_Fill, "drumset_Fill_body");
        _RegisterAnime(CharaAnime.DrumSet_Flam, "drumset_Flam_body");
        _RegisterAnime(CharaAnime.DrumSet_Pause, "drumset_Pause_body");

        _RegisterAnime(CharaAnime.RepairRod, "repair");
        _RegisterAnime(CharaAnime.FishWait, "fishWait");
        // The Heartbroken animations reuse wait and walk clips; what sets them apart is
        // _UpdateGimik showing the mabuta sprite on top.
        _RegisterAnime(CharaAnime.Heartbroken, "waitflont");
        _RegisterAnime(CharaAnime.HalfSitting, "halfSittingFront", "halfSittingBack");
        _RegisterAnime(CharaAnime.Turn, "turn");
        _RegisterAnime(CharaAnime.Sit2, "sit", "sitback");
        _RegisterAnime(CharaAnime.Sitdown2, "sitdown", "sitdownback");
        _RegisterAnime(CharaAnime.Situp2, "situp", "situpback");
        _RegisterAnime(CharaAnime.GladMute2, "glad", "glad_back");
        _RegisterAnime(CharaAnime.Gathering, "gathering");
        _RegisterAnime(CharaAnime.GatheringFast, "gathering_fast");
        _RegisterAnime(CharaAnime.HammerNoTool, "build");
        _RegisterAnime(CharaAnime.HeartbrokenWalk, "walk", "backwalk");
        _RegisterAnime(CharaAnime.Kine, "kine");
        _RegisterAnime(CharaAnime.Kone, "pickupAndPut");
        _RegisterAnime(CharaAnime.FastDrumNoTool, "drum_body_fast");
        _RegisterAnime(CharaAnime.FastTurn, "turn_fast");
        _RegisterAnime(CharaAnime.Touch, "touch");
        _RegisterAnime(CharaAnime.Dance, "dance");
        _RegisterAnime(CharaAnime.FastDance, "dance_fast");
        _RegisterAnime(CharaAnime.Sing, "sing");
        _RegisterAnime(CharaAnime.Piano, "piano");
        _RegisterAnime(CharaAnime.Heartbroken2, "waitflont", "waitback");
        _RegisterAnime(CharaAnime.SurpriseMute, "surprise");
        _RegisterAnime(CharaAnime.SitFront, "sit_front");
        _RegisterAnime(CharaAnime.SitBack, "sit_back");
        _RegisterAnime(CharaAnime.SitSide, "sit_side");
        _RegisterAnime(CharaAnime.Sit3, "sit_front", "sit_back");
        _RegisterAnime(CharaAnime.HalloweenPan, "facility00body");
        _RegisterAnime(CharaAnime.SitSide_ShakeHand, "sit_side_shake_hand");
        _RegisterAnime(CharaAnime.SitSide_WithoutTail, "sit_side");
        _RegisterAnime(CharaAnime.SitSide_ShakeHandWithoutTail, "sit_side_shake_hand");
        _RegisterAnime(CharaAnime.Tamaire, "tamaire_body");
        _RegisterAnime(CharaAnime.GladPose, "glad_pose");
        _RegisterAnime(CharaAnime.SwingDownArms, "swingDownArmFront", "swingDownArmBack");
        _RegisterAnime(CharaAnime.KeepSwingUpArms, "KeepSwingUpArmsFront", "KeepSwingUpArmsBack");
        _RegisterAnime(CharaAnime.TeaPourBegin, "tea_pour_body_begin");
        _RegisterAnime(CharaAnime.TeaPourMiddle, "tea_pour_body_middle");
        _RegisterAnime(CharaAnime.TeaPourEnd, "tea_pour_body_end");
        _RegisterAnime(CharaAnime.SigPose, "sig_pose");
        _RegisterAnime(CharaAnime.SigPoseReserve, "sig_pose_reserve");
        _RegisterAnime(CharaAnime.SitShake, "tea_shake_body");
        _RegisterAnime(CharaAnime.Paint, "paint_back");
        _RegisterAnime(CharaAnime.EatBegin, "eat_body_front_begin");
        _RegisterAnime(CharaAnime.EatMiddle, "eat_body_front_middle");
        _RegisterAnime(CharaAnime.EatEnd, "eat_body_front_end");
        _RegisterAnime(CharaAnime.EatWait, "eat_body_front_wait");
        _RegisterAnime(CharaAnime.BackFlip, "backflip");
        _RegisterAnime(CharaAnime.EatFood, "bbqbaseNonLoop");
        _RegisterAnime(CharaAnime.EatFoodWait, "bbqbaseNonLoop");
        _RegisterAnime(CharaAnime.Ride, "ride");
        _RegisterAnime(CharaAnime.RingBell, "joya");
        _RegisterAnime(CharaAnime.Lay, "lay", "layBack");
        _RegisterAnime(CharaAnime.SwingWoodenHammerBegin, "joyaBegin");
        _RegisterAnime(CharaAnime.SwingWoodenHammer, "joya_pre");
        _RegisterAnime(CharaAnime.SwingWoodenHammerAct, "joya_performance");
        _RegisterAnime(CharaAnime.Rickshaw, "rickshaw_anim");
        _RegisterAnime(CharaAnime.Standby_Rickshaw, "standby_rickshaw");
        _RegisterAnime(CharaAnime.LieProne, "lieprone");
        _RegisterAnime(CharaAnime.Pickup, "pickup");
        _RegisterAnime(CharaAnime.Put, "put");
        // SkiTurnLeft and SkiTurnRight register identical body and tool clips, so within this
        // class they behave the same. Mirroring follows the Character's direction, not which of
        // the two values was played.
        _RegisterAnime(CharaAnime.SkiTurnLeft, "ski_turn");
        _RegisterAnime(CharaAnime.SkiTurnRight, "ski_turn");
        _RegisterAnime(CharaAnime.SkiJump, "SkiJump");
        _RegisterAnime(CharaAnime.CrawlFront, "crawlFront");
        _RegisterAnime(CharaAnime.CrawlBack, "crawlBack");
        _RegisterAnime(CharaAnime.TumbleNow, "tumbleNow");
        _RegisterAnime(CharaAnime.SkiLeft, "ski_left");
        _RegisterAnime(CharaAnime.SkiRight, "ski_left");
        _RegisterAnime(CharaAnime.RopeClimbing, "ropeClimbing");
        _RegisterAnime(CharaAnime.TruckThrow, "truck_Base");
        _RegisterAnime(CharaAnime.TruckBegin, "truck_Base_Begin");
        _RegisterAnime(CharaAnime.TruckEnd, "truck_Base_End");
        _RegisterAnime(CharaAnime.JumpWithScoop1, "jumpfront1", "jumpback1");
        _RegisterAnime(CharaAnime.JumpWithScoop2, "jumpfront2", "jumpback2");
        _RegisterAnime(CharaAnime.JumpWithScoop3, "jumpfront3", "jumpback3");

        // Reflection entries play the ordinary body clip while the child named Reflection plays a
        // matching clip registered below. _SyncToolAnime keeps the two on the same time.
        _RegisterAnime(CharaAnime.ReflectionWaitFront, "waitflont");
        _RegisterAnime(CharaAnime.ReflectionWaitBack, "waitback");
        _RegisterAnime(CharaAnime.ReflectionWalkFront, "walk");
        _RegisterAnime(CharaAnime.ReflectionWalkBack, "backwalk");
        _RegisterAnime(CharaAnime.ReflectionGlad, "glad");
        _RegisterAnime(CharaAnime.ReflectionCrouch, "crouch");
        _RegisterAnime(CharaAnime.ReflectionSleepBegin, "sleepBegin");
        _RegisterAnime(CharaAnime.ReflectionSleepEnd, "sleepEnd");
        _RegisterAnime(CharaAnime.ReflectionSleeping, "sleeping");
        _RegisterAnime(CharaAnime.ReflectionSigPose, "sig_pose");
        _RegisterAnime(CharaAnime.ReflectionSigPoseReserve, "sig_pose_reserve");
        _RegisterAnime(CharaAnime.ReflectionJumpFront1, "jumpfront1");
        _RegisterAnime(CharaAnime.ReflectionJumpBack1, "jumpback1");
        _RegisterAnime(CharaAnime.ReflectionJumpFront2, "jumpfront2");
        _RegisterAnime(CharaAnime.ReflectionJumpBack2, "jumpback2");
        _RegisterAnime(CharaAnime.ReflectionJumpFront3, "jumpfront3");
        _RegisterAnime(CharaAnime.ReflectionJumpBack3, "jumpback3");
        _RegisterAnime(CharaAnime.ReflectionHalfSittingBack, "halfSittingBack");

        _RegisterAnime(CharaAnime.FunassyiWaitFront, "FunassyiWaitFront");                //funassyi他
        _RegisterAnime(CharaAnime.FunassyiWaitFront_Turn, "FunassyiWaitFrontTurn");                           //funassyi他
        _RegisterAnime(CharaAnime.FunassyiWaitBack, "FunassyiWaitBack");                    //funassyi他
        _RegisterAnime(CharaAnime.FunassyiWaitBack_Turn, "FunassyiWaitBackTurn");                               //funassyi他
        _RegisterAnime(CharaAnime.FunassyiWalkFront, "FunassyiWalkFront");                    //funassyi他
        _RegisterAnime(CharaAnime.FunassyiWalkFront_Turn, "FunassyiWalkFrontTurn");                           //funassyi他
        _RegisterAnime(CharaAnime.FunassyiWalkBack, "FunassyiWalkBack");                    //funassyi他
        _RegisterAnime(CharaAnime.FunassyiWalkBack_Turn, "FunassyiWalkBackTurn");                               //funassyi他
        _RegisterAnime(CharaAnime.FunassyiRunFront, "FunassyiRunFront");                    //funassyi他
        _RegisterAnime(CharaAnime.FunassyiRunFront_Turn, "FunassyiRunFrontTurn");                           //funassyi他
        _RegisterAnime(CharaAnime.FunassyiRunBack, "FunassyiRunBack");                     //funassyi他
        _RegisterAnime(CharaAnime.FunassyiRunBack_Turn, "FunassyiRunBackTurn");                                //funassyi他
        _RegisterAnime(CharaAnime.FunassyiJump, "FunassyiJump");                          //funassyi他
        _RegisterAnime(CharaAnime.FunassyiJump_Turn, "FunassyiJumpTurn");                                     //funassyi他
        _RegisterAnime(CharaAnime.FunassyiPose, "FunassyiPose");                          //funassyi他
        _RegisterAnime(CharaAnime.FunassyiPose_Turn, "FunassyiPoseTurn");                                     //funassyi他
        _RegisterAnime(CharaAnime.FunassyiHeadBanging, "FunassyiHeadBanging");                    //funassyi他
        _RegisterAnime(CharaAnime.FunassyiHeadBanging_Turn, "FunassyiHeadBangingTurn");                         //funassyi他
        _RegisterAnime(CharaAnime.FunassyiJumpNyanko, "FunassyiJumpNyanko");                      //funassyi他
        _RegisterAnime(CharaAnime.FunassyiPoseNyanko, "FunassyiPoseNyanko");                      //funassyi他
        _RegisterAnime(CharaAnime.FunassyiHeadBangingNyanko, "FunassyiHeadBangingNyanko");             //funassyi他
        _RegisterAnime(CharaAnime.FunassyiJumpNyankoSequence, "FunassyiJumpNyankoSequence");               //funassyi他
        _RegisterAnime(CharaAnime.BrideBow, "BrideBow");                       //花嫁体験

        //工場動作
        _RegisterAnime(CharaAnime.Facility_BAKERY, "bekary");
        // Facility animations often share body clips and are told apart only by the facility tool
        // children registered below. For example, Dairy and HalloweenPan both use
        // "facility00body", and IceCreamMaker and CakeOven both use "ice".
        _RegisterAnime(CharaAnime.Facility_DAIRY, "facility00body");
        _RegisterAnime(CharaAnime.Facility_FRYER, "flyer");
        _RegisterAnime(CharaAnime.Facility_FRYERStart, "flyerStart");
        _RegisterAnime(CharaAnime.Facility_SMOKING, "smoked");
        _RegisterAnime(CharaAnime.Facility_GRILL, "grill");
        _RegisterAnime(CharaAnime.Facility_BLENDER, "mixer");
        _RegisterAnime(CharaAnime.Facility_POT, "stewpan");
        _RegisterAnime(CharaAnime.Facility_ICECREAMMAKER, "ice");
        _RegisterAnime(CharaAnime.Facility_ICECREAMMAKERStart, "iceStart");
        _RegisterAnime(CharaAnime.Facility_KITCHEN, "cookingbase");
        _RegisterAnime(CharaAnime.Facility_CAKEOVEN, "ice");
        _RegisterAnime(CharaAnime.Facility_CAKEOVENStart, "iceStart");
        _RegisterAnime(CharaAnime.Facility_TOFUFACTORY, "tofu_main");
        _RegisterAnime(CharaAnime.Facility_STEAMER, "destroy_steamer");
        _RegisterAnime(CharaAnime.Facility_HAMBURGERSHOP, "humMain");
        _RegisterAnime(CharaAnime.Facility_PANCAKESHOP, "pancake");
        _RegisterAnime(CharaAnime.Facility_SMOOTHIE, "smoothie");
        _RegisterAnime(CharaAnime.Facility_FISHBAITFACTORY, "lure");
        _RegisterAnime(CharaAnime.Facility_BREADFACTORY, "nyan");
        _RegisterAnime(CharaAnime.Facility_BBQGRILL, "bbqbase");
        _RegisterAnime(CharaAnime.Facility_SUSHISHOP, "sushi");
        _RegisterAnime(CharaAnime.Facility_SANDWICHFACTORY, "sandwich");
        _RegisterAnime(CharaAnime.Facility_ODENSTAND, "oden");
        _RegisterAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "ChoclateFondueBody");
        _RegisterAnime(CharaAnime.Facility_FLORIST, "floristMain");
        _RegisterAnime(CharaAnime.Facility_SCOOPFACTORY, "nyan");
        _RegisterAnime(CharaAnime.Facility_JEWELRYSTUDIO, "cookingbase");

        // Tool registrations append to a per-animation list, so one animation can drive several
        // children. The same animation can also be registered in separate groups: Fishing gets
        // FishingHand here and FishingHandR further down, and both play together.
        _RegisterToolAnime(CharaAnime.Watering, "WateringCan", "wateringcan");
        _RegisterToolAnime(CharaAnime.Watering, "Water", "water");
        _RegisterToolAnime(CharaAnime.WateringLong, "WateringCan", "wateringcanlong");
        _RegisterToolAnime(CharaAnime.WateringLong, "Water", "waterlong");
        _RegisterToolAnime(CharaAnime.WateringRepeat, "WateringCan", "wateringcanrepeat");
        _RegisterToolAnime(CharaAnime.WateringRepeat, "Water", "waterrepeat");

        _RegisterToolAnime(CharaAnime.Pickaxe, "pickax", "pickax");
        _RegisterToolAnime(CharaAnime.PickaxeNoSE, "pickax", "pickax");
        _RegisterToolAnime(CharaAnime.Kuwa, "kuwa", "kuwa");

        _RegisterToolAnime(CharaAnime.Hammer, "hamme", "hamme");
        _RegisterToolAnime(CharaAnime.Food, "FoodHand", "foodhand");
        _RegisterToolAnime(CharaAnime.Food, "Food", "food");
        _RegisterToolAnime(CharaAnime.Food, "Rustling", "rustling");
        _RegisterToolAnime(CharaAnime.Chop, "ax", "ax");

        _RegisterToolAnime(CharaAnime.Smoked, "smokedFan", "smokedFan");

        _RegisterToolAnime(CharaAnime.FishingStart, "FishingHand", "FishingStart_Hand");
        _RegisterToolAnime(CharaAnime.Fishing, "FishingHand", "Fishing_HandL");
        _RegisterToolAnime(CharaAnime.FishingFailed, "FishingHand", "FishingFailed_Hand");
        _RegisterToolAnime(CharaAnime.FishingSuccess, "FishingHand", "FishingSuccess_Hand");
        _RegisterToolAnime(CharaAnime.FishingSuccessWait, "FishingHand", "FishingSuccessWait_Hand");
        _RegisterToolAnime(CharaAnime.FishingCatch, "FishingHand", "FishingCatch_HandL");
        _RegisterToolAnime(CharaAnime.FishingCatch2, "FishingHand", "FishingCatch2_HandL");
        _RegisterToolAnime(CharaAnime.FishingCatching, "FishingHand", "FishingCatching_HandL");

        _RegisterToolAnime(CharaAnime.Fishing, "FishingHandR", "Fishing_HandR");
        _RegisterToolAnime(CharaAnime.FishingCatch, "FishingHandR", "FishingCatch_HandR");
        _RegisterToolAnime(CharaAnime.FishingCatch2, "FishingHandR", "FishingCatch2_HandR");
        _RegisterToolAnime(CharaAnime.FishingCatching, "FishingHandR", "FishingCatching_HandR");

        _RegisterToolAnime(CharaAnime.Drum, "BachiLeft", "BachiLeft");
        _RegisterToolAnime(CharaAnime.Drum, "BachiRight", "BachiRight");
        _RegisterToolAnime(CharaAnime.Drum, "drum_leftHand", "drum_leftHand");
        _RegisterToolAnime(CharaAnime.Drum, "drum_rightHand", "drum_rightHand");
        _RegisterToolAnime(CharaAnime.DrumSet_HH, "DrumSetStickLeft", "drumset_hh_stl");
        _RegisterToolAnime(CharaAnime.DrumSet_HH, "DrumSetStickRight", "drumset_hh_str");
        _RegisterToolAnime(CharaAnime.DrumSet_HH, "DrumSetHandLeft", "drumset_hh_tel");
        _RegisterToolAnime(CharaAnime.DrumSet_HH, "DrumSetHandRight", "drumset_hh_ter");
        _RegisterToolAnime(CharaAnime.DrumSet_HHSN, "DrumSetStickLeft", "drumset_hhsn_stl");
        _RegisterToolAnime(CharaAnime.DrumSet_HHSN, "DrumSetStickRight", "drumset_hhsn_str");
        _RegisterToolAnime(CharaAnime.DrumSet_HHSN, "DrumSetHandLeft", "drumset_hhsn_tel");
        _RegisterToolAnime(CharaAnime.DrumSet_HHSN, "DrumSetHandRight", "drumset_hhsn_ter");
        _RegisterToolAnime(CharaAnime.DrumSet_Move, "DrumSetStickLeft", "drumset_move_stl");
        _RegisterToolAnime(CharaAnime.DrumSet_Move, "DrumSetStickRight", "drumset_move_str");
        _RegisterToolAnime(CharaAnime.DrumSet_Move, "DrumSetHandLeft", "drumset_move_tel");
        _RegisterToolAnime(CharaAnime.DrumSet_Move, "DrumSetHandRight", "drumset_move_ter");
        _RegisterToolAnime(CharaAnime.DrumSet_Fill, "DrumSetStickLeft", "drumset_Fill_stl");
        _RegisterToolAnime(CharaAnime.DrumSet_Fill, "DrumSetStickRight", "drumset_Fill_str");
        _RegisterToolAnime(CharaAnime.DrumSet_Fill, "DrumSetHandLeft", "drumset_Fill_tel");
        _RegisterToolAnime(CharaAnime.DrumSet_Fill, "DrumSetHandRight", "drumset_Fill_ter");
        _RegisterToolAnime(CharaAnime.DrumSet_Flam, "DrumSetStickLeft", "drumset_Flam_stl");
        _RegisterToolAnime(CharaAnime.DrumSet_Flam, "DrumSetStickRight", "drumset_Flam_str");
        _RegisterToolAnime(CharaAnime.DrumSet_Flam, "DrumSetHandLeft", "drumset_Flam_tel");
        _RegisterToolAnime(CharaAnime.DrumSet_Flam, "DrumSetHandRight", "drumset_Flam_ter");
        _RegisterToolAnime(CharaAnime.DrumSet_Pause, "DrumSetStickLeft", "drumset_Pause_stl");
        _RegisterToolAnime(CharaAnime.DrumSet_Pause, "DrumSetStickRight", "drumset_Pause_str");
        _RegisterToolAnime(CharaAnime.DrumSet_Pause, "DrumSetHandLeft", "drumset_Pause_tel");
        _RegisterToolAnime(CharaAnime.DrumSet_Pause, "DrumSetHandRight", "drumset_Pause_ter");
        _RegisterToolAnime(CharaAnime.DrumNoTool, "drum_leftHand", "drum_leftHand");
        _RegisterToolAnime(CharaAnime.DrumNoTool, "drum_rightHand", "drum_rightHand");

        _RegisterToolAnime(CharaAnime.RepairRod, "FishingHand", "repairLeftHand");
        _RegisterToolAnime(CharaAnime.RepairRod, "FishingHandR", "repairRightHand");
        _RegisterToolAnime(CharaAnime.RepairRod, "repairRod", "repairPole");
        _RegisterToolAnime(CharaAnime.FishWait, "FishingHand", "fishWaitHandR");
        _RegisterToolAnime(CharaAnime.FishWait, "FishingHandR", "fishWaitHandL");

        _RegisterToolAnime(CharaAnime.Gathering, "kumade", "kumade");
        _RegisterToolAnime(CharaAnime.GatheringFast, "kumade", "kumade_fast");

        _RegisterToolAnime(CharaAnime.Kine, "kine", "kine");

        _RegisterToolAnime(CharaAnime.FastDrumNoTool, "drum_leftHand", "drum_leftHand_fast");
        _RegisterToolAnime(CharaAnime.FastDrumNoTool, "drum_rightHand", "drum_rightHand_fast");

        _RegisterToolAnime(CharaAnime.HalloweenPan, "DAIRY0", "facility00hand");
        _RegisterToolAnime(CharaAnime.HalloweenPan, "HALLOWEENPANROD", "facility00spatula");

        // These child names are matched verbatim by FindChild; they are ordinary object names and
        // nothing parses them.
        _RegisterToolAnime(CharaAnime.SitFront, "z-0.01A", "sit_front_leg_left");
        _RegisterToolAnime(CharaAnime.SitFront, "z-0.01B", "sit_front_leg_right");

        _RegisterToolAnime(CharaAnime.SitBack, "z-0.01A", "sit_back_tail");

        _RegisterToolAnime(CharaAnime.SitSide, "z-0.01A", "sit_side_hand");
        _RegisterToolAnime(CharaAnime.SitSide, "z-0.01B", "sit_side_leg");
        _RegisterToolAnime(CharaAnime.SitSide, "z-0.01C", "sit_side_tail");
        _RegisterToolAnime(CharaAnime.SitSide, "z+0.1A", "sit_side_leg_back");

        _RegisterToolAnime(CharaAnime.SitSide_ShakeHand, "z-0.01A", "sit_side_hand_shake");
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHand, "z-0.01B", "sit_side_leg_shake");
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHand, "z-0.01C", "sit_side_tail_shake");
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHand, "z+0.1A", "sit_side_leg_back_shake");

        // The WithoutTail variants register the same children as their SitSide counterparts except
        // z-0.01C, so that child is not started for them.
        _RegisterToolAnime(CharaAnime.SitSide_WithoutTail, "z-0.01A", "sit_side_hand");
        _RegisterToolAnime(CharaAnime.SitSide_WithoutTail, "z-0.01B", "sit_side_leg");
        _RegisterToolAnime(CharaAnime.SitSide_WithoutTail, "z+0.1A", "sit_side_leg_back");

        _RegisterToolAnime(CharaAnime.SitSide_ShakeHandWithoutTail, "z-0.01A", "sit_side_hand_shake");
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHandWithoutTail, "z-0.01B", "sit_side_leg_shake");
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHandWithoutTail, "z+0.1A", "sit_side_leg_back_shake");


        _RegisterToolAnime(CharaAnime.Tamaire, "TamaireHandLeft", "tamaire_tel");
        _RegisterToolAnime(CharaAnime.Tamaire, "TamaireHandRight", "tamaire_ter");
        _RegisterToolAnime(CharaAnime.Tamaire, "TamaireTama", "tamaire_tm");
        _RegisterToolAnime(CharaAnime.TeaPourBegin, "TeaPour", "tea_pour_ter_begin");
        _RegisterToolAnime(CharaAnime.TeaPourMiddle, "TeaPour", "tea_pour_ter_middle");
        _RegisterToolAnime(CharaAnime.TeaPourEnd, "TeaPour", "tea_pour_ter_end");
        _RegisterToolAnime(CharaAnime.SitShake, "TeaPour", "tea_shake_ter");
        _RegisterToolAnime(CharaAnime.Paint, "PaintBrush", "paint_back_brush");
        _RegisterToolAnime(CharaAnime.Paint, "PaintHand", "paint_back_hand");
        _RegisterToolAnime(CharaAnime.EatBegin, "TeaPour", "eat_ter_front_begin");
        _RegisterToolAnime(CharaAnime.EatMiddle, "TeaPour", "eat_ter_front_middle");
        _RegisterToolAnime(CharaAnime.EatEnd, "TeaPour", "eat_ter_front_end");
        _RegisterToolAnime(CharaAnime.EatWait, "TeaPour", "eat_ter_front_wait");
        _RegisterToolAnime(CharaAnime.EatFood, "BBQGRILL0", "bbqteNonLoop");
        _RegisterToolAnime(CharaAnime.EatFood, "BBQGRILL1", "bbqmeNonLoop");
        _RegisterToolAnime(CharaAnime.EatFoodWait, "BBQGRILL0", "bbqteWait");

        _RegisterToolAnime(CharaAnime.Ride, "Ride0", "ride_hand_right");
        _RegisterToolAnime(CharaAnime.Ride, "Ride1", "ride_hand_left");

        _RegisterToolAnime(CharaAnime.RingBell, "HandRightFront", "joyaHandFront");
        _RegisterToolAnime(CharaAnime.RingBell, "HandLeftBack", "joyaHandBack");
        _RegisterToolAnime(CharaAnime.RingBell, "LegFront", "joyaLegFront");
        _RegisterToolAnime(CharaAnime.RingBell, "TailBack", "joyaTail");
        _RegisterToolAnime(CharaAnime.RingBell, "HandTool", "joyaRope");

        _RegisterToolAnime(CharaAnime.SwingWoodenHammerBegin, "HandRightFront", "joyaBeginHandFront");
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerBegin, "LegFront", "joyaBeginLegFront");
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerBegin, "TailBack", "joyaBeginTail");
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerBegin, "HandTool", "joyaBeginRope");

        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "HandRightFront", "joya_preHandFront");
        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "HandLeftBack", "joya_preHandBack");
        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "LegFront", "joya_preLegFront");
        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "TailBack", "joya_preTail");
        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "HandTool", "joya_preRope");

        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "HandRightFront", "joyaHandFront_performance");
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "HandLeftBack", "joyaHandBack_performance");
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "LegFront", "joyaLegFront_performance");
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "TailBack", "joyaTail_performance");
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "HandTool", "joyaRope_performance");

        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiPlate", "skiPlateLeftTurn");
        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiBoot", "skiBootLeftTurn");
        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiArmFront", "skiArmFrontLeftTurn");
        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiStickBack", "skiStickBackTurn");
        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiStickFront", "skiStickFrontTurn");
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiPlate", "skiPlateLeftTurn");
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiBoot", "skiBootLeftTurn");
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiArmFront", "skiArmFrontLeftTurn");
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiStickBack", "skiStickBackTurn");
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiStickFront", "skiStickFrontTurn");
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiPlate", "skiPlateJump");
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiBoot", "skiBootJumpTurn");
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiArmFront", "skiArmFrontJump");
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiStickBack", "skiStickBackJump");
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiStickFront", "skiStickFrontJump");

        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiPlate", "skiPlateLeft");
        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiBoot", "skiBootLeft");
        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiArmFront", "skiArmFrontLeft");
        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiStickBack", "skiStickBack");
        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiStickFront", "skiStickFront");
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiPlate", "skiPlateLeft");
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiBoot", "skiBootLeft");
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiArmFront", "skiArmFrontLeft");
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiStickBack", "skiStickBack");
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiStickFront", "skiStickFront");

        _RegisterToolAnime(CharaAnime.TruckThrow, "TruckHand", "truck_FrontHand");
        _RegisterToolAnime(CharaAnime.TruckThrow, "TruckLeg", "truck_FrontLeg");
        _RegisterToolAnime(CharaAnime.TruckThrow, "TruckHelmet", "truck_Helmet");
        _RegisterToolAnime(CharaAnime.TruckThrow, "TruckTail", "truck_Tail");
        _RegisterToolAnime(CharaAnime.TruckThrow, "TruckEar", "truck_Ear");

        _RegisterToolAnime(CharaAnime.TruckBegin, "TruckHand", "truck_FrontHand_Begin");
        _RegisterToolAnime(CharaAnime.TruckBegin, "TruckLeg", "truck_FrontLeg_Begin");
        _RegisterToolAnime(CharaAnime.TruckBegin, "TruckHelmet", "truck_Helmet_Begin");
        _RegisterToolAnime(CharaAnime.TruckBegin, "TruckTail", "truck_Tail_Begin");
        _RegisterToolAnime(CharaAnime.TruckBegin, "TruckEar", "truck_Ear_Begin");

        _RegisterToolAnime(CharaAnime.TruckEnd, "TruckHand", "truck_FrontHand_End");
        _RegisterToolAnime(CharaAnime.TruckEnd, "TruckLeg", "truck_FrontLeg_End");
        _RegisterToolAnime(CharaAnime.TruckEnd, "TruckHelmet", "truck_Helmet_End");
        _RegisterToolAnime(CharaAnime.TruckEnd, "TruckEar", "truck_Ear_End");
        _RegisterToolAnime(CharaAnime.TruckEnd, "TruckHeadLight", "truck_HeadLight_End");

        _RegisterToolAnime(CharaAnime.JumpWithScoop1, "TruckScoop", "truck_Scoop");
        _RegisterToolAnime(CharaAnime.JumpWithScoop2, "TruckScoop", "truck_Scoop");
        _RegisterToolAnime(CharaAnime.JumpWithScoop3, "TruckScoop", "truck_Scoop");

        // Each Reflection tool entry names the same clip as its body entry above, except
        // ReflectionGlad, which plays glad_reflection on the child.
        _RegisterToolAnime(CharaAnime.ReflectionWaitFront, "Reflection", "waitflont");
        _RegisterToolAnime(CharaAnime.ReflectionWaitBack, "Reflection", "waitback");
        _RegisterToolAnime(CharaAnime.ReflectionWalkFront, "Reflection", "walk");
        _RegisterToolAnime(CharaAnime.ReflectionWalkBack, "Reflection", "backwalk");
        _RegisterToolAnime(CharaAnime.ReflectionGlad, "Reflection", "glad_reflection");
        _RegisterToolAnime(CharaAnime.ReflectionCrouch, "Reflection", "crouch");
        _RegisterToolAnime(CharaAnime.ReflectionSleepBegin, "Reflection", "sleepBegin");
        _RegisterToolAnime(CharaAnime.ReflectionSleepEnd, "Reflection", "sleepEnd");
        _RegisterToolAnime(CharaAnime.ReflectionSleeping, "Reflection", "sleeping");
        _RegisterToolAnime(CharaAnime.ReflectionSigPose, "Reflection", "sig_pose");
        _RegisterToolAnime(CharaAnime.ReflectionSigPoseReserve, "Reflection", "sig_pose_reserve");
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront1, "Reflection", "jumpfront1");
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack1, "Reflection", "jumpback1");
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront2, "Reflection", "jumpfront2");
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack2, "Reflection", "jumpback2");
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront3, "Reflection", "jumpfront3");
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack3, "Reflection", "jumpback3");
        _RegisterToolAnime(CharaAnime.ReflectionHalfSittingBack, "Reflection", "halfSittingBack");

        //工場ツール動作
        _RegisterToolAnime(CharaAnime.Facility_BAKERY, "BAKERY0", "bekaryPeel");
        // Facility tool children are named after the facility plus an index; a character without a
        // given child simply plays the remaining layers.
        _RegisterToolAnime(CharaAnime.Facility_DAIRY, "DAIRY0", "facility00hand");
        _RegisterToolAnime(CharaAnime.Facility_DAIRY, "DAIRY1", "facility00spatula");
        _RegisterToolAnime(CharaAnime.Facility_FRYER, "FRYER0", "flyerNet");
        _RegisterToolAnime(CharaAnime.Facility_FRYERStart, "FRYER0", "flyerNetStart");
        _RegisterToolAnime(CharaAnime.Facility_SMOKING, "SMOKING0", "smokedFan");
        _RegisterToolAnime(CharaAnime.Facility_GRILL, "GRILL0", "spatula");
        _RegisterToolAnime(CharaAnime.Facility_GRILL, "GRILL1", "grillhand");
        _RegisterToolAnime(CharaAnime.Facility_BLENDER, "BLENDER0", "mixerFoot");
        _RegisterToolAnime(CharaAnime.Facility_BLENDER, "BLENDER1", "mixerPedal");
        _RegisterToolAnime(CharaAnime.Facility_POT, "POT0", "wood");
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKER, "ICECREAMMAKER0", "bowl");
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKER, "ICECREAMMAKER1", "icehand");
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKERStart, "ICECREAMMAKER0", "bowlStart");
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKERStart, "ICECREAMMAKER1", "icehandStart");
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "KITCHEN0", "hand_left");
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "KITCHEN1", "hand_right");
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "KITCHEN2", "potato_back");
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "KITCHEN3", "knife");
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "KITCHEN4", "potato_flont");
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVEN, "CAKEOVEN0", "bowl");
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVEN, "CAKEOVEN1", "icehand");
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVENStart, "CAKEOVEN0", "bowlStart");
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVENStart, "CAKEOVEN1", "icehandStart");
        _RegisterToolAnime(CharaAnime.Facility_TOFUFACTORY, "TOFUFACTORY0", "bar");
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "STEAMER0", "kuwa_steamer");
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "STEAMER1", "firewood_back");
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "STEAMER2", "firewood_flont");
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "STEAMER3", "firewood_scum");
        _RegisterToolAnime(CharaAnime.Facility_HAMBURGERSHOP, "HAMBURGERSHOP0", "hb");
        _RegisterToolAnime(CharaAnime.Facility_HAMBURGERSHOP, "HAMBURGERSHOP1", "te");
        _RegisterToolAnime(CharaAnime.Facility_HAMBURGERSHOP, "HAMBURGERSHOP2", "hr");
        _RegisterToolAnime(CharaAnime.Facility_PANCAKESHOP, "PANCAKESHOP0", "kaiten");
        _RegisterToolAnime(CharaAnime.Facility_PANCAKESHOP, "PANCAKESHOP1", "pancakete");
        _RegisterToolAnime(CharaAnime.Facility_PANCAKESHOP, "PANCAKESHOP2", "pancake_hera");
        _RegisterToolAnime(CharaAnime.Facility_SMOOTHIE, "SMOOTHIE0", "smoothie_right");
        _RegisterToolAnime(CharaAnime.Facility_SMOOTHIE, "SMOOTHIE1", "smoothie_left");
        _RegisterToolAnime(CharaAnime.Facility_SMOOTHIE, "SMOOTHIE2", "smoothieAnime");
        _RegisterToolAnime(CharaAnime.Facility_FISHBAITFACTORY, "FISHBAITFACTORY0", "blush");
        _RegisterToolAnime(CharaAnime.Facility_BREADFACTORY, "BREADFACTORY0", "pan");
        _RegisterToolAnime(CharaAnime.Facility_BREADFACTORY, "BREADFACTORY1", "men");
        _RegisterToolAnime(CharaAnime.Facility_BREADFACTORY, "BREADFACTORY2", "right");
        _RegisterToolAnime(CharaAnime.Facility_BREADFACTORY, "BREADFACTORY3", "left");
        _RegisterToolAnime(CharaAnime.Facility_BBQGRILL, "BBQGRILL0", "bbqte");
        _RegisterToolAnime(CharaAnime.Facility_BBQGRILL, "BBQGRILL1", "bbqme");
        _RegisterToolAnime(CharaAnime.Facility_BBQGRILL, "BBQGRILL2", "bbqbq");
        _RegisterToolAnime(CharaAnime.Facility_SUSHISHOP, "SUSHISHOP0", "ter");
        _RegisterToolAnime(CharaAnime.Facility_SUSHISHOP, "SUSHISHOP1", "tel");
        _RegisterToolAnime(CharaAnime.Facility_SUSHISHOP, "SUSHISHOP2", "net");
        _RegisterToolAnime(CharaAnime.Facility_SUSHISHOP, "SUSHISHOP3", "sya");
        _RegisterToolAnime(CharaAnime.Facility_SANDWICHFACTORY, "SANDWICHFACTORY0", "sandwich_cheese");
        _RegisterToolAnime(CharaAnime.Facility_SANDWICHFACTORY, "SANDWICHFACTORY1", "sandwich_cheeseBunch");
        _RegisterToolAnime(CharaAnime.Facility_SANDWICHFACTORY, "SANDWICHFACTORY2", "sandwich_handBack");
        _RegisterToolAnime(CharaAnime.Facility_SANDWICHFACTORY, "SANDWICHFACTORY3", "sandwich_handFront");
        _RegisterToolAnime(CharaAnime.Facility_ODENSTAND, "ODENSTAND0", "oden_chikuwa");
        _RegisterToolAnime(CharaAnime.Facility_ODENSTAND, "ODENSTAND1", "oden_chopsticks");
        _RegisterToolAnime(CharaAnime.Facility_ODENSTAND, "ODENSTAND2", "odenHandBackMask");
        _RegisterToolAnime(CharaAnime.Facility_ODENSTAND, "ODENSTAND3", "odenHandFront");
        _RegisterToolAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "CHOCOLATEFACTORY0", "HandBack");
        _RegisterToolAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "CHOCOLATEFACTORY1", "LegFront");
        _RegisterToolAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "CHOCOLATEFACTORY2", "Fork");
        _RegisterToolAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "CHOCOLATEFACTORY3", "HandFront");
        _RegisterToolAnime(CharaAnime.Facility_FLORIST, "FLORIST0", "floristFlower");
        _RegisterToolAnime(CharaAnime.Facility_FLORIST, "FLORIST1", "floristArmFront");
        _RegisterToolAnime(CharaAnime.Facility_FLORIST, "FLORIST2", "floristArmBack");
        _RegisterToolAnime(CharaAnime.Facility_FLORIST, "FLORIST3", "floristLegFront");
        _RegisterToolAnime(CharaAnime.Facility_SCOOPFACTORY, "SCOOPFACTORY0", "right");
        _RegisterToolAnime(CharaAnime.Facility_SCOOPFACTORY, "SCOOPFACTORY1", "left");
        _RegisterToolAnime(CharaAnime.Facility_SCOOPFACTORY, "SCOOPFACTORY2", "plane");
        _RegisterToolAnime(CharaAnime.Facility_SCOOPFACTORY, "SCOOPFACTORY3", "chip");
        _RegisterToolAnime(CharaAnime.Facility_JEWELRYSTUDIO, "JEWELRYSTUDIO0", "hand_left");
        _RegisterToolAnime(CharaAnime.Facility_JEWELRYSTUDIO, "JEWELRYSTUDIO1", "jewelry_hand_right");
        _RegisterToolAnime(CharaAnime.Facility_JEWELRYSTUDIO, "JEWELRYSTUDIO3", "jewelry_hammer");

        // 再生音まとめ
        _RegisterPlaySound(CharaAnime.Angry, 0, SoundManager.SE.CatTapAngry);
        // Sound entries key a frame index, as returned by GetCurFrameIndex, to an effect. A second
        // entry for the same animation and frame would throw from Dictionary.Add.
        _RegisterPlaySound(CharaAnime.ShortAngry, 0, SoundManager.SE.CatTapAngry);
        _RegisterPlaySound(CharaAnime.Surprise, 0, SoundManager.SE.CatTap);

        // Frame 6 of Pickaxe plays RockBreak. PickaxeNoSE shares the clip and the tools but has no
        // entry, so it stays silent.
        _RegisterPlaySound(CharaAnime.Pickaxe, 6, SoundManager.SE.RockBreak);

        // Chop plays TreeRemove at frames 3, 9 and 15. PlaySE skips any of these while the
        // previous TreeRemove is still sounding, because overlap defaults to false.
        _RegisterPlaySound(CharaAnime.Chop, 3, SoundManager.SE.TreeRemove);
        _RegisterPlaySound(CharaAnime.Chop, 9, SoundManager.SE.TreeRemove);
        _RegisterPlaySound(CharaAnime.Chop, 15, SoundManager.SE.TreeRemove);

        // Option clips are keyed by the child object name that ActiveOption builds from
        // CharaOption.ToString(), and they take effect only after ActiveOption for that option.
        // With a single name, the same clip plays for front and back.
        _RegisterOptionAnime(CharaAnime.Wait, "Apron", "APRON_waitfront");
        _RegisterOptionAnime(CharaAnime.Run, "Apron", "APRON_runBack");
        _RegisterOptionAnime(CharaAnime.Glad, "Apron", "APRON_glad");
        _RegisterOptionAnime(CharaAnime.GladMute, "Apron", "APRON_glad");
    }

    /// <summary>
    /// Reports on the body animation only; tool and option animations are not consulted.
    /// </summary>
    public bool IsPlaying()
    {
        return spriteAnime.IsPlaying();
    }

    /// <summary>
    /// Walk and EyeWalk are the two values that _Play and _UpdateAnimeControll swap between at
    /// random. Callers testing for walking should use this instead of comparing with Walk alone.
    /// </summary>
    public static bool IsWalkAnime(CharaAnime anime)
    {
        return (anime == CharaAnime.Walk || anime == CharaAnime.EyeWalk);
    }

    /// <summary>
    /// Plays once. With repeat 1, _UpdateAnimeControll calls _Stop, and so completed, the first
    /// time the clip ends. Returns false and does nothing when the same animation is already
    /// current, unless force is true.
    /// </summary>
    public bool Play(CharaAnime anime, Action completed = null, bool force = false)
    {
        return _Play(anime, 1, completed, null, force);
    }

    /// <summary>
    /// Like Play, but each CALLBACK_INFO is registered under its frame index and run by AnimeEvent
    /// for that frame. Two entries with the same frame throw from Dictionary.Add.
    /// </summary>
    public bool PlayWithCallbacks(CharaAnime anime, Action completed = null, CALLBACK_INFO[] callbacks = null, bool force = false)
    {
        return _Play(anime, 1, completed, callbacks, force);
    }

    /// <summary>
    /// Loops with repeat -1 and no completion callback; it runs until another _Play or SetFrame
    /// replaces it.
    /// </summary>
    public bool PlayLoop(CharaAnime anime, bool force = false)
    {
        return _Play(anime, -1, null, null, force);
    }

    /// <summary>
    /// Plays repeat times before completed runs. With 3, the clip ends and restarts twice, and
    /// _Stop follows the third end. A repeat of 0 drops to -1 in _UpdateAnimeControll and is then
    /// handled like a loop on later updates.
    /// </summary>
    public bool Play(CharaAnime anime, int repeat, Action completed = null, bool force = false)
    {
        return _Play(anime, repeat, completed, null, force);
    }

    /// <summary>
    /// Treats Walk and EyeWalk as one animation, so a Walk request during the random EyeWalk cycle,
    /// or the reverse, does not restart it.
    /// </summary>
    private bool _IsSameAnime(CharaAnime a, CharaAnime b)
    {
        if (a == b ||
            ((a == CharaAnime.Walk || a == CharaAnime.EyeWalk) &&
            (b == CharaAnime.Walk || b == CharaAnime.EyeWalk)))
            return true;
        return false;
    }

    /// <summary>
    /// Looks up the clip name for the current direction, so for two-name entries the answer can
    /// change after the character turns between front and back.
    /// </summary>
    public float GetAnimeLength(CharaAnime anime)
    {
        return spriteAnime.GetAnimation(_GetAnimeName(anime, this.Direction)).length;
    }

    /// <summary>
    /// Frame count of that same direction-dependent clip, taken from the length of its frameTimes
    /// list.
    /// </summary>
    public int GetFrameCount(CharaAnime anime)
    {
        return spriteAnime.GetAnimation(_GetAnimeName(anime, this.Direction)).frameTimes.Count;
    }

    /// <summary>
    /// Shared path of all Play variants, and the order of its steps matters. The random
    /// Walk-to-EyeWalk swap happens before the same-animation test. The previous completion
    /// callback fires before any new state is stored. The body sprite is mirrored before _SetAnime,
    /// so the first frame already faces the right way.
    /// </summary>
    private bool _Play(CharaAnime anime, int repeat, Action completed, CALLBACK_INFO[] callbacks, bool force)
    {
        // Random.Range(0, 100) returns 0 to 99, and any value below 20 replaces Walk with EyeWalk
        // for this cycle.
        if (anime == CharaAnime.Walk &&
            UnityEngine.Random.Range(0, 100) < WalkToEyeWalkPersent)
        {//目つぶりは歩いてるモーションから発生させる
            anime = CharaAnime.EyeWalk;
        }

        // Because of _IsSameAnime, Play(Walk) while EyeWalk is current also returns false.
        if ((force == false) &&
            _IsSameAnime(this.anime, anime) == true)
        {//同じのを再生してるので
            return false;
        }

        // The interrupted request's callback runs here. If it calls Play itself, the remaining
        // steps of this call then overwrite the state that nested call set.
        _CallOnPlayCompleted();

        // _Clear resets beforeAnimeFrame and empties the frame callbacks before the new ones are
        // added, so callbacks from the previous request never fire on the new clip.
        _Clear();
        _SetCallbackTable(callbacks);

        // The mirroring is set once here; afterwards _ChangeDirection mirrors again only when a
        // left/right turn is seen.
        _SetSpriteLR(sprite);//画像の左右切り替え用
        this.anime = anime;//再生中アニメ
        this.animeRepeat = repeat;//繰り返し回数
        this.onPlayCompleted = completed;

        // _SetAnime reads this.anime and Direction, so the fields above must be set before it
        // runs.
        _SetAnime();

        return true;
    }

    //再生中アニメ
    public CharaAnime CurrentAnime { get { return anime; } }

    /// <summary>
    /// Exposes the body animation component for callers that need to query or drive it directly.
    /// </summary>
    public exSpriteAnimation exSpriteAnime
    {
        get { return this.spriteAnime; }
    }

    /// <summary>
    /// 画像描画用
    /// </summary>
    public void UpdateImage()
    {
        // Direction comes first, so a turn swaps clips before repeat handling checks whether the
        // body is still playing. Tool sync comes last, so it copies the time of whatever clip is
        // current by then.
        _ChangeDirection();
        _UpdateAnimeControll();
        _SyncToolAnime();
    }

    /// <summary>
    /// Runs every engine frame. Besides UpdateImage, it watches the body's frame index and acts
    /// only when that index changes, so sounds and _UpdateGimik run once per animation frame, not
    /// once per engine frame.
    /// </summary>
    public void Update()
    {
        UpdateImage();

        // Without a body animation, frame tracking is skipped, but the engine frame count and the
        // running flag are still updated below.
        if (this.spriteAnime != null)
        {
            int frame = spriteAnime.GetCurFrameIndex();

            if (this.beforeAnimeFrame != frame)
            {// フレームの切り替わり時
                // Sounds play only if Update also ran on the immediately preceding engine frame.
                // After a gap, such as the object being inactive, the frame change is still
                // recorded and _UpdateGimik still runs, but no sound is played for that frame.
                if (this.beforeFrameCount + 1 == Time.frameCount)
                {// フレームレートが一致しているかどうか
                    _UpdateSound(frame);
                }
                _UpdateGimik(frame);
                this.beforeAnimeFrame = frame;
            }
        }
        // Recorded on every Update, whether or not the animation frame changed.
        this.beforeFrameCount = Time.frameCount;

        // 走りSEを引く場合を管理
        if (this.anime == CharaAnime.Run)
        {
            // Raised on every engine frame while Run is current, not only on frame changes.
            _PlayRunningSE();
        }
    }

    /// <summary>
    /// Copies the body clip's time onto each tool animation, so tools stay on the body's frame even
    /// if they started later. Null tools and tools without a current clip are skipped.
    /// </summary>
    private void _SyncToolAnime()
    {
        if (this.spriteAnime == null)
        {
            return;
        }

        // The body's current clip state; without one, there is no time to copy.
        exSpriteAnimState myState = this.spriteAnime.GetCurrentAnimation();
        if (myState == null)
        {
            return;
        }
        float time = myState.time;
        foreach (exSpriteAnimation curToolAnime in this.playingToolAnime)
        {
            if (curToolAnime == null)
            {
                continue;
            }
            myState = curToolAnime.GetCurrentAnimation();
            if (myState == null)
            {
                continue;
            }
            // Each tool's playback time is overwritten with the body's on every UpdateImage.
            myState.time = time;
        }
    }

    /// <summary>
    /// 画像方向を切り替えたら
    /// </summary>
    private void _ChangeDirection()
    {
        // No turn since the last call, so there is nothing to do.
        if (beforeDirection == Direction)
        {
            return;//関係なし
        }

        var beforeDir = beforeDirection;
        beforeDirection = Direction;//変更を検知

        // A change between front and back needs a different clip name, so _SetAnime restarts the
        // body, tool and option animations with the new names.
        if (!Character.IsEqualFrontBack(Direction, beforeDir))
        {//表裏切り替え
            _SetAnime();
        }

        // A change between left and right only mirrors the existing sprites; the clips keep
        // playing.
        if (!Character.IsEqualLeftRight(Direction, beforeDir))
        {//左右切り替え
            _SetSpriteLR(sprite);//画像の左右切り替え用
            _SetOtherAnimeLR();//他オブジェクトの左右切り替え
        }
    }

    /** 画像を左右反転 */
    private void _SetSpriteLR(exSprite sprite)
    {
        // Flips when the facing and the sign of scale.x disagree. Facing left with scale.x 1
        // flips. Facing left with a negative scale.x, or facing right with a non-negative one, is
        // left unchanged.
        var scale = sprite.scale;
        if (Character.IsLeft(Direction) ^ (scale.x < 0))
        {// 符号が異なれば
            sprite.HFlip();
        }
    }

    private void _SetTransformPositionLR(Transform trans)
    {
        // Same rule as _SetSpriteLR, applied to a position. Facing left, a local x of 0.3 becomes
        // -0.3; facing right, -0.3 becomes 0.3. y and z are kept.
        var localPosition = trans.localPosition;
        if (Character.IsLeft(Direction) ^ (localPosition.x < 0))
        {// 符号が異なれば
            trans.localPosition = Vector3.Scale(localPosition, new Vector3(-1f, 1f, 1f));
        }
    }

    /// <summary>
    /// Caches the components used everywhere else and resets beforeDirection to Right. The first
    /// _ChangeDirection for a character facing another way therefore treats it as a turn.
    /// </summary>
    void Awake()
    {
        spriteAnime = this.GetComponent<exSpriteAnimation>();
        sprite = this.GetComponent<exSprite>();
        chara = this.GetComponent<Character>();
        beforeDirection = Character.DIRECTION.Right;

        // Only the UI and Game targets set a camera, and the sprite must exist here because
        // renderCamera is set without a null check.
        switch (targetCameraType)
        {
            case TargetCameraType.UI:
                sprite.renderCamera = UICamera.Get();
                break;
            case TargetCameraType.Game:
                sprite.renderCamera = GameCamera.Get();
                break;
        }
    }

    /// <summary>
    /// Always the Character's current direction; this class keeps no copy of it other than
    /// beforeDirection.
    /// </summary>
    Character.DIRECTION Direction
    {
        get { return chara.Direction; }
    }

    /// <summary>
    /// アニメーションを切り替え（無理矢理
    /// </summary>
    /// <param name="anime"></param>
    /// <param name="frame"></param>
    public void SetFrame(CharaAnime anime, int frame)
    {
        // _Stop ends the current request first, which also runs its completion callback, hides the
        // tools and sets anime to None. Only then is the chosen frame shown on the body, tools and
        // options.
        _Stop();
        string animeName = _GetAnimeName(anime, this.Direction);
        this.spriteAnime.SetFrame(animeName, frame);
        // ツール
        _SetToolAnimeFrame(anime, frame);
        // オプション
        _SetOptionAnimeFrame(anime, frame);
        // A null animeState keeps _UpdateAnimeControll idle, so the pose stays on this frame
        // instead of advancing or completing.
        this.animeState = null;
    }

    /// <summary>
    /// Starts the current animation on every layer. Tools from the previous clip are stopped and
    /// hidden before the new tools and options start. _GetAnimeName throws for a CharaAnime that
    /// was never registered.
    /// </summary>
    private void _SetAnime()
    {
        var anime = this.anime;
        string currentAnimeName = _GetAnimeName(anime, Direction);
        _StopOtherAnime();
        _PlayOtherAnime();
        // The body clip starts after the tool and option clips, and the state fetched by name here
        // is what _UpdateAnimeControll replays.
        this.spriteAnime.Play(currentAnimeName);
        this.animeState = this.spriteAnime.GetAnimation(currentAnimeName);
    }

    /// <summary>
    /// アニメ再生制御
    /// </summary>
    private void _UpdateAnimeControll()
    {
        // Nothing to control before the first Play, or after SetFrame has cleared the state.
        if ((this.spriteAnime == null) || (this.animeState == null))
        {
            return;
        }

        // While the clip is still playing, nothing happens; repeats and looping are decided only
        // once the body clip has stopped.
        if (this.spriteAnime.IsPlaying() == true)
        {
            return;//再生中
        }

        // A negative repeat means the clip has ended but the request loops.
        if (animeRepeat < 0)
        {//無限ループ
            // An EyeWalk cycle always returns to Walk, which may roll EyeWalk again inside _Play.
            if (this.anime == CharaAnime.EyeWalk)
            {//目つぶり終了
                this.PlayLoop(CharaAnime.Walk, true);
            }
            else if (this.anime == CharaAnime.Walk &&
                     UnityEngine.Random.Range(0, 100) < WalkToEyeWalkPersent)
            {//目つぶりは歩いてるモーションから発生させる
                // A Walk that has finished gets the same 20 percent chance of an EyeWalk cycle as
                // a fresh Walk request.
                this.PlayLoop(CharaAnime.EyeWalk, true);
            }
            else if (this.anime == CharaAnime.Glad)
            {// 走りはいる前に
                // A looping Glad plays its sound cycle once and then continues as GladMute.
                this.PlayLoop(CharaAnime.GladMute, true);
            }
            else
            {//リプレイ
                // Plays the same clip again by name, then starts the tool and option clips again
                // alongside it.
                this.spriteAnime.Play(this.animeState.name);
                _PlayOtherAnime();
            }
        }
        else
        {
            // One play has finished, so the remaining count moves toward zero.
            this.animeRepeat--;

            if (this.animeRepeat > 0)
            {//再生回数あるので再生
                if (this.anime == CharaAnime.Glad)
                {// 走りはいる前に
                    // Only the value changes here and the "glad" clip is replayed unchanged, but
                    // later cycles no longer reach the Glad branch in _UpdateSound.
                    this.anime = CharaAnime.GladMute;
                }
                this.spriteAnime.Play(this.animeState.name);
                _PlayOtherAnime();
            }
            else if (this.animeRepeat == 0)
            {//終了
                // Last play done: _Stop clears the request and fires the completion callback.
                _Stop();
            }
        }
    }

    /// <summary>
    /// Order matters here: anime becomes None before the callback runs, so a callback that calls
    /// Play is not rejected as a repeat of the animation that just finished.
    /// </summary>
    private void _Stop()
    {
        this.spriteAnime.Stop();
        _StopOtherAnime();
        this.anime = CharaAnime.None;
        _Clear();
        _CallOnPlayCompleted();
    }

    private void _Clear()
    {
        this.beforeAnimeFrame = -1;
        this.callbackTable.Clear();
    }

    /// <summary>
    /// The field is cleared before invoking, so a callback that starts another Play cannot run
    /// itself again through that call's own _CallOnPlayCompleted.
    /// </summary>
    private void _CallOnPlayCompleted()
    {
        if (this.onPlayCompleted == null)
        {
            return;
        }
        var action = this.onPlayCompleted;
        this.onPlayCompleted = null;
        action();
    }

    //--------------------------------------------------

    //アニメ名の対応付け
    private static void _RegisterAnime(CharaAnime anime, string animeName)
    {
        // Single-name registration; Dictionary.Add throws if anime already has an entry.
        anime2names.Add(anime, new[] { animeName });
    }

    private static void _RegisterAnime(CharaAnime anime, string animeName1, string animeName2)
    {
        anime2names.Add(anime, new[] { animeName1, animeName2 });
    }

    /// <summary>
    /// None maps to null. A one-name entry serves every direction. Otherwise index 0 is used when
    /// Character.IsFront(direction) holds and index 1 when it does not, so Walk gives "walk" facing
    /// front and "backwalk" otherwise. Values never registered throw KeyNotFoundException.
    /// </summary>
    private static string _GetAnimeName(CharaAnime anime, Character.DIRECTION direction)
    {
        if (anime == CharaAnime.None)
            return null;

        var array = anime2names[anime];
        if (array.Length == 1)
            return array[0];

        return array[Character.IsFront(direction) ? 0 : 1];
    }

    //--------------------------------------------------
    //Option

    public void ActiveOption(CharaOption option)
    {
        // Enables the child named after the option. If that child has an exSpriteAnimation and
        // clips are registered for its name, it is added to optionAnimeTable and obj2optionAnime
        // so that later _PlayOptionAnime calls drive it. Otherwise it returns early, leaving the
        // child active but not indexed.
        string optionName = option.ToString();
        var optionTransform = this.transform.FindChild(optionName);

        if (optionTransform == null)
        {//optionを持たない
            return;
        }

        var optionObj = optionTransform.gameObject;
        optionObj.SetActive(true);

        exSpriteAnimation optionAnimation = optionObj.GetComponent<exSpriteAnimation>();
        if (optionAnimation == null)
        {//optionアニメなし
            return;
        }

        List<KeyValuePair<CharaAnime, string[]>> list;
        if (option2anime.TryGetValue(optionName, out list) == false)
        {//optionアニメなし
            return;
        }

        foreach (var info in list)
        {
            Dictionary<exSpriteAnimation, string[]> obj2animes;
            if (optionAnimeTable.TryGetValue(info.Key, out obj2animes) == false)
            {
                obj2animes = new Dictionary<exSpriteAnimation, string[]>();
                optionAnimeTable.Add(info.Key, obj2animes);
            }
            // Dictionary.Add throws if this option is already indexed under that animation. Each
            // ActiveOption must therefore be followed by DeactiveOption before the same option is
            // activated again.
            obj2animes.Add(optionAnimation, info.Value);

            List<CharaAnime> animeList;
            if (obj2optionAnime.TryGetValue(optionAnimation, out animeList) == false)
            {
                animeList = new List<CharaAnime>();
                obj2optionAnime.Add(optionAnimation, animeList);
            }
            // Recording the animation under the option is what lets DeactiveOption remove exactly
            // these entries.
            animeList.Add(info.Key);
        }
    }

    public void DeactiveOption(CharaOption option)
    {
        // Hides the option child and removes its animation from both indexes, deleting an
        // animation's table once no option is left under it.
        var optionTransform = this.transform.FindChild(option.ToString());

        if (optionTransform == null)
        {//optionを持たない
            return;
        }

        var optionObj = optionTransform.gameObject;
        optionObj.SetActive(false);

        exSpriteAnimation optionAnimation = optionObj.GetComponent<exSpriteAnimation>();

        List<CharaAnime> animeList;
        // An option that was never indexed, because it has no animation component or no registered
        // clips, is only hidden.
        if (optionAnimation == null || obj2optionAnime.TryGetValue(optionAnimation, out animeList) == false)
        {
            return;
        }

        foreach (var anime in animeList)
        {
            Dictionary<exSpriteAnimation, string[]> obj2animes;
            if (optionAnimeTable.TryGetValue(anime, out obj2animes) == false)
            {
                continue;
            }

            obj2animes.Remove(optionAnimation);
            // Empty tables are removed, so _GetOptionAnimeInfo yields nothing for that animation.
            if (obj2animes.Count == 0)
            {
                optionAnimeTable.Remove(anime);
            }
        }

        // Last step; after it, the option can be activated again without Add throwing.
        obj2optionAnime.Remove(optionAnimation);
    }

    //--------------------------------------------------

    private static void _RegisterOptionAnime(CharaAnime anime, string obj, string animeName)
    {
        // One-name form: the same option clip is used whichever way the character faces.
        _RegisterOptionAnime(anime, obj, new[] { animeName });
    }

    private static void _RegisterOptionAnime(CharaAnime anime, string obj, string animeName1, string animeName2)
    {
        _RegisterOptionAnime(anime, obj, new[] { animeName1, animeName2 });
    }

    /// <summary>
    /// Appends to the per-object list without checking for duplicates; ActiveOption copies every
    /// pair in this list into the instance tables.
    /// </summary>
    private static void _RegisterOptionAnime(CharaAnime anime, string obj, string[] playAnime)
    {
        List<KeyValuePair<CharaAnime, string[]>> list;
        if (option2anime.TryGetValue(obj, out list) == false)
        {
            list = new List<KeyValuePair<CharaAnime, string[]>>();
            option2anime.Add(obj, list);
        }

        list.Add(new KeyValuePair<CharaAnime, string[]>(anime, playAnime));
    }

    /// <summary>
    /// Lazily yields the active option animations for anime, or nothing when none are indexed. It
    /// enumerates the live dictionary, so the table must not change while a caller is still
    /// iterating.
    /// </summary>
    private IEnumerable<KeyValuePair<exSpriteAnimation, string[]>> _GetOptionAnimeInfo(CharaAnime anime)
    {
        Dictionary<exSpriteAnimation, string[]> animeTable;
        if (optionAnimeTable.TryGetValue(anime, out animeTable) == false)
        {
            yield break;
        }

        foreach (var obj2animes in animeTable)
        {
            yield return obj2animes;
        }
    }

    private void _PlayOptionAnime()
    {
        foreach (var pair in _GetOptionAnimeInfo(anime))
        {
            // Chooses index 1 only when two names exist and the character faces back; otherwise it
            // uses the first name.
            pair.Key.Play(pair.Value[pair.Value.Length >= 2 && Character.IsBack(Direction) ? 1 : 0]);
        }
    }

    /// <summary>
    /// Stops only the option animations indexed under the current anime value.
    /// </summary>
    private void _StopOptionAnime()
    {
        foreach (var pair in _GetOptionAnimeInfo(anime))
        {
            pair.Key.Stop();
        }
    }

    /// <summary>
    /// Uses the same name choice as _PlayOptionAnime, but jumps each option to a fixed frame for
    /// SetFrame.
    /// </summary>
    private void _SetOptionAnimeFrame(CharaAnime anime, int frame)
    {
        foreach (var pair in _GetOptionAnimeInfo(anime))
        {
            string anim_name = pair.Value[pair.Value.Length >= 2 && Character.IsBack(Direction) ? 1 : 0];
            pair.Key.SetFrame(anim_name, frame);
        }
    }

    //--------------------------------------------------

    //ツール用アニメ

    private void _PlayOtherAnime()
    {
        // Tools first, then options, both keyed by the current anime value.
        _PlayToolAnime();
        _PlayOptionAnime();
    }

    private void _StopOtherAnime()
    {
        // Only tool animations are stopped and hidden here.
        _StopToolAnime();
    }

    /// <summary>
    /// Mirrors every playing tool and every indexed option animation to match the body after a
    /// left/right turn. Indexed options that are not playing are mirrored as well, so they already
    /// face the right way when they start.
    /// </summary>
    private void _SetOtherAnimeLR()
    {
        foreach (var animation in this.playingToolAnime)
        {
            _SetSpriteLR(animation.GetComponent<exSprite>());
        }

        foreach (var animation in this.obj2optionAnime.Keys)
        {
            _SetSpriteLR(animation.GetComponent<exSprite>());
        }
    }

    /// <summary>
    /// Records the color under toolName alone, so it applies to any animation that starts a child
    /// of that name from the next _PlayToolAnime on. Setting it again replaces the earlier color.
    /// </summary>
    public void SetToolColor(CharaAnime anime, string toolName, Color color)
    {
        if (this.toolColorSpecific.ContainsKey(toolName))
        {
            this.toolColorSpecific[toolName] = color;
        }
        else
        {
            this.toolColorSpecific.Add(toolName, color);
        }
    }

    /// <summary>
    /// For each registered tool of the current animation that exists as a child, it applies any
    /// color override, activates the child, matches its facing to the body and starts its clip. The
    /// child needs both an exSpriteAnimation and an exSprite, since both are used without null
    /// checks.
    /// </summary>
    private void _PlayToolAnime()
    {
        foreach (var pair in _GetToolAnimeDefs(this.anime))
        {
            var toolAnimeDef = pair.Key;
            var toolTransform = pair.Value;

            var go = toolTransform.gameObject;
            var ansp = go.GetComponent<exSpriteAnimation>();
            var sprp = ansp.GetComponent<exSprite>();
            if (this.toolColorSpecific.ContainsKey(toolAnimeDef.ToolName))
            {
                sprp.color = this.toolColorSpecific[toolAnimeDef.ToolName];
            }

            go.SetActive(true);
            _SetSpriteLR(sprp);
            ansp.Play(toolAnimeDef.AnimeName);

            // Tracking the tool here is what lets _StopToolAnime hide the child when the next
            // animation starts.
            this.playingToolAnime.Add(ansp);
        }
    }

    /// <summary>
    /// Lazily pairs each registration for anime with the child found by name, in registration
    /// order, skipping names this character lacks. One table can therefore serve characters with
    /// different sets of children.
    /// </summary>
    private IEnumerable<KeyValuePair<TOOL_ANIME_DEF, Transform>> _GetToolAnimeDefs(CharaAnime anime)
    {
        List<TOOL_ANIME_DEF> animeDefList;
        if (anime2toolAnimeDef.TryGetValue(anime, out animeDefList) == false)
        {
            yield break;
        }

        foreach (var toolAnimeDef in animeDefList)
        {
            var toolTransform = this.transform.FindChild(toolAnimeDef.ToolName);
            if (toolTransform == null)
            {
                continue;
            }

            yield return new KeyValuePair<TOOL_ANIME_DEF, Transform>(toolAnimeDef, toolTransform);
        }
    }

    /// <summary>
    /// SetFrame counterpart of _PlayToolAnime: it shows each tool at a fixed frame and tracks it so
    /// a later _Stop hides it. Color overrides are not applied on this path.
    /// </summary>
    private void _SetToolAnimeFrame(CharaAnime anime, int frame)
    {
        foreach (var pair in _GetToolAnimeDefs(anime))
        {
            var toolAnimeDef = pair.Key;
            var toolTransform = pair.Value;

            var go = toolTransform.gameObject;
            var ansp = go.GetComponent<exSpriteAnimation>();

            go.SetActive(true);
            _SetSpriteLR(ansp.GetComponent<exSprite>());
            ansp.SetFrame(toolAnimeDef.AnimeName, frame);

            this.playingToolAnime.Add(ansp);
        }
    }

    /// <summary>
    /// ツール(オブジェクト名で)再生中アニメを取得する
    /// </summary>
    private exSpriteAnimation _GetToolAnimation(string name)
    {
        // Returns the first tracked tool animation whose GameObject name equals name, or null when
        // none matches.
        var anmies = this.playingToolAnime.Where((animesp) => { return animesp.name.Equals(name); }).ToArray();
        return (anmies.Length > 0) ? anmies[0] : null;
    }

    /// <summary>
    /// Stops and hides only the tools that are still active, then forgets every tracked tool,
    /// active or not.
    /// </summary>
    private void _StopToolAnime()
    {
        foreach (var ansp in this.playingToolAnime)
        {
            if (ansp.gameObject.activeSelf == false)
            {
                continue;
            }

            ansp.Stop();
            ansp.gameObject.SetActive(false);
        }
        this.playingToolAnime.Clear();
    }

    //アニメ名の対応付け
    private static void _RegisterToolAnime(CharaAnime anime, string toolObjName, string animeName)
    {
        // Appends in call order. Unlike body names, an animation may gain any number of tool
        // entries, and duplicates are not checked.
        List<TOOL_ANIME_DEF> list;
        if (anime2toolAnimeDef.TryGetValue(anime, out list) == false)
        {
            list = new List<TOOL_ANIME_DEF>();
            anime2toolAnimeDef.Add(anime, list);
        }

        list.Add(new TOOL_ANIME_DEF(toolObjName, animeName));
    }

    public class CALLBACK_INFO
    {
        /// <summary>
        /// Frame number compared with the one AnimeEvent receives; action runs when they match.
        /// </summary>
        public int animeFrame;
        public System.Action action;

        public CALLBACK_INFO(int frame_, System.Action action_)
        {
            animeFrame = frame_;
            action = action_;
        }
    }

    /// <summary>
    /// Null means no callbacks. Entries are added after _Clear has emptied the table, so only the
    /// new request's frames are present.
    /// </summary>
    private void _SetCallbackTable(CALLBACK_INFO[] callbacks)
    {
        if (callbacks == null) return;

        foreach (var info in callbacks)
        {
            this.callbackTable.Add(info.animeFrame, info.action);
        }
    }

    /// <summary>
    /// Forwards the frame to _UpdateCallback; nothing in this class calls it.
    /// </summary>
    private void AnimeEvent(int frame)
    {
        _UpdateCallback(frame);
    }

    /// <summary>
    /// Runs the action registered for frame, if any. The entry is not removed, so the same frame
    /// number arriving again during the request runs it again.
    /// </summary>
    private void _UpdateCallback(int frame)
    {
        Action action;
        if (this.callbackTable.TryGetValue(frame, out action))
        {
            action();
        }
    }

    /// <summary>
    /// Sets the shadow now and records the choice in skipShadow, so the default case of
    /// _UpdateGimik does not turn a hidden shadow back on. The sitting cases still hide the shadow
    /// regardless of this flag.
    /// </summary>
    public void SetActiveShadow(bool flag)
    {
        this.shadow.SetActive(flag);
        skipShadow = !flag;
    }

    /// <summary>
    /// Called once per body frame change, with the current animation. Each listed group forces its
    /// side objects into the state it needs. Every other animation, including None after _Stop,
    /// falls to the default, which restores the shadow and hides nail, jidandaParticle and mabuta.
    /// </summary>
    private void _UpdateGimik(int frame)
    {
        switch (this.anime)
        {
            case CharaAnime.DrumSet_HH:
            case CharaAnime.DrumSet_HHSN:
            case CharaAnime.DrumSet_Move:
            case CharaAnime.DrumSet_Fill:
            case CharaAnime.DrumSet_Flam:
            case CharaAnime.DrumSet_Pause:
            case CharaAnime.SitFront:
            case CharaAnime.SitBack:
            case CharaAnime.SitSide:
            case CharaAnime.Sit3:
            case CharaAnime.SitSide_ShakeHand:
            case CharaAnime.SitSide_WithoutTail:
            case CharaAnime.SitSide_ShakeHandWithoutTail:
            case CharaAnime.TeaPourBegin:
            case CharaAnime.TeaPourMiddle:
            case CharaAnime.TeaPourEnd:
            case CharaAnime.SitShake:
            case CharaAnime.Sitdown:
            case CharaAnime.Situp:
            case CharaAnime.Sit:
            case CharaAnime.Sitdown2:
            case CharaAnime.Situp2:
            case CharaAnime.Sit2:
                // The sitting, drum-set and tea animations hide the shadow on every frame change.
                shadow.SetActive(false);
                break;
            case CharaAnime.HeartbrokenWalk:
            case CharaAnime.Heartbroken2:
            case CharaAnime.Heartbroken:
                // mabuta is activated and mirrored on every frame change of these animations.
                mabuta.gameObject.SetActive(true);
                _SetSpriteLR(mabuta);
                break;
            case CharaAnime.Hammer:
                // nail is mirrored and shown for frames 0 to 25 of Hammer and hidden from frame 26
                // on. The activeSelf checks avoid toggling it on every frame.
                if (frame <= 25)
                {
                    if (nail.gameObject.activeSelf == false)
                    {
                        _SetSpriteLR(nail);
                        nail.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (nail.gameObject.activeSelf == true)
                    {
                        nail.gameObject.SetActive(false);
                    }
                }
                break;
            case CharaAnime.Angry:
                // Emission starts at frame 0 only if not already emitting, after the particle's
                // position is mirrored to the facing side. At frame 14 it stops, clears and hides.
                // Other frames leave it as it is.
                if (frame == 0 && jidandaParticle.emit == false)
                {
                    _SetTransformPositionLR(jidandaParticle.transform);
                    jidandaParticle.gameObject.SetActive(true);
                    jidandaParticle.emit = true;
                }
                else if (frame == 14)
                {
                    jidandaParticle.emit = false;
                    jidandaParticle.ClearParticles();
                    jidandaParticle.gameObject.SetActive(false);
                }
                break;
            default:
                // The default checks each object for null, unlike the cases above, so characters
                // without these objects still pass through here.
                if (shadow != null && shadow.activeSelf == false && !skipShadow)
                {
                    shadow.SetActive(true);
                }
                if (nail != null && nail.gameObject.activeSelf == true)
                {
                    nail.gameObject.SetActive(false);
                }
                if (jidandaParticle != null && jidandaParticle.gameObject.activeSelf == true)
                {
                    jidandaParticle.ClearParticles();
                    jidandaParticle.gameObject.SetActive(false);
                }
                if (mabuta != null && mabuta.gameObject.activeSelf == true)
                {
                    mabuta.gameObject.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// Builds soundDefTable, mapping each animation to a table from frame index to effect.
    /// </summary>
    private static void _RegisterPlaySound(CharaAnime anime, int frame, SoundManager.SE se)
    {
        Dictionary<int, SoundManager.SE> f2ses;
        if (soundDefTable.TryGetValue(anime, out f2ses) == false)
        {
            f2ses = new Dictionary<int, SoundManager.SE>();
            soundDefTable.Add(anime, f2ses);
        }

        f2ses.Add(frame, se);
    }

    /// <summary>
    /// Called from Update only on a frame change that follows the previous engine frame. Plays the
    /// table entry for this animation and frame, then, for Glad only, the random sound at frame
    /// GLAD_SE_BEGIN; GladMute has no such branch.
    /// </summary>
    private void _UpdateSound(int frame)
    {
        Dictionary<int, SoundManager.SE> f2ses;
        SoundManager.SE se;
        if (soundDefTable.TryGetValue(this.anime, out f2ses) && f2ses.TryGetValue(frame, out se))
        {
            this.PlaySE(se);
        }

        switch (this.anime)
        {
            case CharaAnime.Glad:
                if (frame == GLAD_SE_BEGIN)
                {// フレーム最初で処理
                    this.PlayGladSE();
                }
                break;
        }
    }

    /// <summary>
    /// Muted characters never raise the shared flag.
    /// </summary>
    private void _PlayRunningSE()
    {
        if (this.chara.Mute)
        { // SEを再生しない
            return;
        }
        // 音再生
        PlayRunningSE = true;
    }

    // 喜びSE再生
    public void PlayGladSE()
    {
        // Random integer from 0 to 4, cast to SoundManager.SE.
        int numSE = UnityEngine.Random.Range(GLAD_SE_BEGIN, GLAD_SE_END);

        PlaySE((SoundManager.SE)numSE);
    }

    /// <summary>
    /// Asks the shared SoundManager whether that effect is already sounding.
    /// </summary>
    protected bool IsPlayingSE(SoundManager.SE se)
    {
        return SoundManager.GetInstance().IsPlayingSE(se);
    }

    /// <summary>
    /// All three conditions must hold: no shop dialog open, the boot scene already left, and
    /// CatController.EnabledSE on. If any one fails, every PlaySE call is silent.
    /// </summary>
    public static bool IsEnabledPlaySE()
    {
        //起動中、またはショップ紹介中は機能しない
        return (
            !TutorialUtility.IsOpeningShopDialog() &&
            BootController.QuitBootScene &&
            CatController.EnabledSE);
    }

    /// <summary>
    /// Three gates, in order: the character's Mute, then a copy of the same effect already playing
    /// (unless overlap is true), then IsEnabledPlaySE. Only when all pass does the SoundManager
    /// play the effect.
    /// </summary>
    protected void PlaySE(SoundManager.SE se, bool overlap = false)
    {
        if (this.chara.Mute)
        { // SEを再生しない
            return;
        }

        if (overlap == false && IsPlayingSE(se))
        {// 同じSEが鳴っていたら
            return;
        }

        if (IsEnabledPlaySE() == false)
        {
            return;
        }

        SoundManager.GetInstance().Play(se);
    }

    /// <summary>
    /// Stops effects through the SoundManager using this character's CharaId.
    /// </summary>
    protected void StopSE()
    {
        SoundManager.GetInstance().StopSE(this.chara.CharaId);
    }
}
