/*
 * A two-seat swing decoration. Each seat i owns bit 1 << i in m_UseMask. IsUsable gives a nearby
 * character the first free seat, clones and converts that seat's RoutineParam template, and may
 * put seat 0 into a sleeping mode that shuts out further entries. Finish clears the seat's bit and
 * assignment, and Assign, Release and GetPartner let each seat's character state find the other.
 * The slowdown after SetParam and Deceleate runs in Update, with 8 substeps per frame, and ends by
 * firing the queued onStop callbacks once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BalancoDouble : DecopartsManager
{
    #region SerializeField

    #region Unity Inspector
    
    [SerializeField]
    bool m_IsHeartAnimationEnable;

    [SerializeField]
    Animation m_HeartAnimation;

    #endregion

    #endregion
    
    #region ReleaseParam

    /// <summary>
    /// Per-seat template; IsUsable sets useMask, characterIndex and isSleepingMode on each clone.
    /// </summary>
    [Serializable]
    public class RoutineParam : ICloneable
    {
        public int useMask;

        public int characterIndex;

        public bool isSleepingMode;

        public Vector3 entryPoint;

        public List<ThreshouldAction> threshouldActions;

        public Vector3 sitStartPoint;

        public Vector3 sitPoint;

        public float sitTime;

        public float maxWaitTimeSec;
        public float waitActionInterval;
        
        /// <summary>
        /// Returns a new instance with its own list and ThreshouldAction objects and every field
        /// copied; threshouldActions must be non-null.
        /// </summary>
        public object Clone() {
            RoutineParam temp = (RoutineParam)this.MemberwiseClone();
            RoutineParam param = new RoutineParam();

            param.entryPoint = temp.entryPoint;
            param.threshouldActions = new List<ThreshouldAction>();
            for(int i=0; i<temp.threshouldActions.Count; ++i) {
                var ts = new ThreshouldAction();
                ts.point = temp.threshouldActions[i].point;
                ts.anime = temp.threshouldActions[i].anime;
                param.threshouldActions.Add(ts);
            }
            param.sitStartPoint = temp.sitStartPoint;
            param.sitPoint = temp.sitPoint;
            param.sitTime = temp.sitTime;
            
            param.useMask = temp.useMask;
            param.characterIndex = temp.characterIndex;
            param.isSleepingMode = temp.isSleepingMode;
            param.maxWaitTimeSec = temp.maxWaitTimeSec;
            param.waitActionInterval = temp.waitActionInterval;
            return param;
        }
    }

    [Serializable]
    public class ThreshouldAction
    {
        public Vector3 point;
        public CharaAnime anime;
    }

    #endregion

    const int MAX_NYANKO_COUNT = 2;

    public BalancoViewDouble view;

    /// <summary>
    /// Bit i is set while seat i is taken: 0 means both seats are empty and 3 means both are taken.
    /// </summary>
    int m_UseMask;

    /// <summary>
    /// Set when seat 0 is taken in sleeping mode; while it is true no seat is offered, and it is
    /// cleared once m_UseMask returns to 0.
    /// </summary>
    bool m_IsSleeping;

    /// <summary>
    /// Character state for each seat index, filled by Assign; GetPartner reads the other slot.
    /// </summary>
    CharacterState_Decoparts_BalancoDouble[] m_AssignedCharacter;

    [SerializeField]
    public float timeScale = 0.5f;

    [SerializeField]
    public float angularForce = 0.1f;

    [SerializeField]
    public float maxAngularSpeed = 20.0f;

    [SerializeField]
    public float startAngularSpeed = 60.0f;

    [SerializeField]
    public float acceleForceMultipier = 3f;

    [SerializeField]
    public float deceleForceMultipier = 2f;

    [SerializeField]
    public float minSwingTime = 1.0f;

    [SerializeField]
    public float maxSwingTime = 3.0f;

    [SerializeField]
    public float exitAngularSpeed = 5.0f;

    [SerializeField]
    public float exitAngular = 3.0f;

    [SerializeField]
    public float flyKickAngle = -30.0f;

    [SerializeField]
    public float flyLimitAngularSpeed = 200.0f;

    [SerializeField]
    public float flyCharaRotateReivion = 20.0f;

    [SerializeField]
    public float minFlyLength = 2.0f;

    [SerializeField]
    public float maxFlyLength = 4.0f;

    [SerializeField]
    public float jumpHeightCoeff = 1.2f;

    [SerializeField]
    public float flyPersent = 70f;

    [SerializeField]
    public float tapCoeff = 1.5f;

    [SerializeField]
    public float jumpDecelerate;

    /// <summary>
    /// Seat templates indexed by seat number; GetEntryPoints reads the first two, so at least two
    /// entries are expected.
    /// </summary>
    [SerializeField]
    public RoutineParam[] param;

    [SerializeField]
    public Vector3 situpOffset;

    [SerializeField]
    public float flySpeed;

    #region MonoBehaviour methods

    protected override void Awake ()
    {
        base.Awake ();
        this.m_UseMask = 0;
        this.m_IsSleeping = false;
        this.view = this.GetComponent<BalancoViewDouble>();
        this.m_AssignedCharacter = new CharacterState_Decoparts_BalancoDouble[2];
    }
    #endregion

    #region public methods

    /// <summary>
    /// useMask is the seat's own bit, so only that seat is freed. For example, a mask of 3 and a
    /// useMask of 1 leave 2, and sleeping stays set until seat 1 also finishes.
    /// </summary>
    public void Finish(int useMask, int index)
    {
        this.m_UseMask &= ~useMask;
        if(this.m_UseMask == 0)
        {
            this.m_IsSleeping = false;
        }
        this.m_AssignedCharacter[index] = null;
    }

    public override Vector3[] GetEntryPoints ()
    {
        var points = new Vector3[] {
            this.param[0].entryPoint,
            this.param[1].entryPoint
        };
        return this.RevisionTurn(points);
    }

    public override bool IsBusy ()
    {
        return this.m_UseMask != 0;
    }

    public override bool IsAllBusy ()
    {
        // True when both seat bits are set (value 3), or when sleeping mode is active.
        int allMask = (1 << 0) | (1 << 1);
        return ((this.m_UseMask & allMask) == allMask) || this.m_IsSleeping;
    }

    public override bool IsBusyByEntryPoint (int entryPointIndex)
    {
        // Tests only the seat's bit; sleeping mode is not checked here.
        return ((this.m_UseMask & (1 << entryPointIndex)) != 0);
    }

    public override bool IsPlayingAnimation ()
    {
        return this.IsAllBusy();
    }

    public void Assign(CharacterState_Decoparts_BalancoDouble chara, RoutineParam param)
    {
        this.m_AssignedCharacter[param.characterIndex] = chara;
    }

    /// <summary>
    /// Clears the slot only if it still holds this character, so a late release cannot remove a
    /// newer occupant.
    /// </summary>
    public void Release(CharacterState_Decoparts_BalancoDouble chara, RoutineParam param)
    {
        if(this.m_AssignedCharacter[param.characterIndex] == chara)
        {
            this.m_AssignedCharacter[param.characterIndex] = null;
        }
    }

    public CharacterState_Decoparts_BalancoDouble GetPartner(RoutineParam param)
    {
        // Seat indices are 0 and 1, so 1 - index picks the other seat; the result is null when
        // that seat is empty.
        return this.m_AssignedCharacter[1 - param.characterIndex];
    }

    public void RequestHeartAnimation()
    {
        // Plays only when enabled, present and not already playing, so repeated requests do not
        // restart the animation.
        if(m_IsHeartAnimationEnable && this.m_HeartAnimation != null && !this.m_HeartAnimation.isPlaying)
        {
            this.m_HeartAnimation.Play();
        }
    }
    #endregion

    #region Virtual methods (DecopartsManager)

    /// <summary>
    /// 使用可能かどうかを返す
    /// </summary>
    /// <returns>null以外なら使用可能です</returns>
    protected override Param IsUsable (Character chara)
    {
        // The character's offset in the parent's local space, compared for each seat with its
        // rotated entry point by squared distance.
        Vector3 toChara = chara.transform.localPosition - this.transform.localPosition;

        for(int i=0; i<this.param.Length; ++i) {
            // Sleeping mode shuts every seat, even one that is free.
            if(this.m_IsSleeping)
            {
                continue;
            }

            if(this.IsBusyByEntryPoint(i)) {
                continue;
            }

            var entryPoint = this.RevisionTurn(this.param[i].entryPoint);

            // 距離に基づく入場可能チェック
            if((entryPoint - toChara).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }

            bool isSleepingMode = false;
            if (i == 0)
            {
                // Only seat 0 can enter sleeping mode: Random.Range(0, 100) gives 0 to 99, and
                // values 81 to 99 pass, so the chance is 19 in 100.
                int sleepRandom = UnityEngine.Random.Range(0, 100);
                isSleepingMode = (80 < sleepRandom) ? true : false;
            }

            // Cloned so that the conversion below does not rewrite the serialized template.
            var param = (RoutineParam)this.param[i].Clone();

            param.entryPoint = this.TransformPoint(param.entryPoint);
            param.sitStartPoint = this.TransformPoint(param.sitStartPoint);
            param.sitPoint = this.TransformPoint(param.sitPoint);
            for(int j=0; j<param.threshouldActions.Count; ++j) {
                param.threshouldActions[j].point = this.TransformPoint(param.threshouldActions[j].point);
            }
            param.characterIndex = i;
            // Seat 0 takes bit 1 and seat 1 takes bit 2; the bit is stored on the param so Finish
            // clears exactly this seat.
            param.useMask = 1 << i;
            param.isSleepingMode = isSleepingMode;
            this.m_UseMask |= param.useMask;
            // Assigned rather than combined: seat 1 is reached only while sleeping is false, and
            // it stays false then.
            this.m_IsSleeping = isSleepingMode;

            return CreateParam(CharacterState.Decoparts_BalancoDouble, param);
        }

        return null;
    }
    #endregion

    /// <summary>
    /// Applies the angle through the view fetched in Awake and returns the view's CharaPosition
    /// result.
    /// </summary>
    public BalancoViewDouble.CharaPosition SetBoardAngle(float angle) {
        return this.view.SetSitBoardTransform(angle);
    }

    public float GetBoardAngle()
    {
        return view.GetAngle();
    }

    public Vector3 GetSitupOffset() {
        return RevisionTurn(this.situpOffset);
    }

    float angle;
    float angularSpeed;
    bool deceleate;
    
    /// <summary>
    /// Update's slowdown starts from these values, so they should hold the board's current motion
    /// before Deceleate is called.
    /// </summary>
    public void SetParam(float angle, float angularSpeed) {
        this.angle = angle;
        this.angularSpeed = angularSpeed;
    }

    public bool IsStoped()
    {
        return this.angle == 0.0f && this.angularSpeed == 0.0f;
    }

    public void Deceleate(Action onStop = null)
    {
        this.deceleate = true;

        if(onStop != null) {
            this.onStop += onStop;
        }
    }

    private event Action onStop;

    protected override void Update ()
    {
        base.Update ();

        if(!this.deceleate) {
            return;
        }
        
        float delta = Time.deltaTime;
        // Eight substeps per frame, each of deltaTime / 8 * timeScale; a 0.016 s frame at
        // timeScale 0.5 gives 0.001 per substep.
        delta = delta / 8f * this.timeScale;
        bool exit = false;
        if(Mathf.Abs(this.angle) < this.exitAngular && Mathf.Abs(this.angularSpeed) < this.exitAngularSpeed) {
            exit = true;
        }
        else {
            for(int i=0; i<8; ++i) {
                this.angle += this.angularSpeed * delta;
                // Restoring force toward zero angle; when the speed points against it the board is
                // swinging outward, and the force is multiplied by deceleForceMultipier.
                float force = this.angle > 0 ? -this.angularForce : this.angularForce;

                if(this.angularSpeed * force < 0) {
                    force *= this.deceleForceMultipier;
                }

                this.angularSpeed += force * delta;

                // Clamped to plus or minus maxAngularSpeed after every substep.
                this.angularSpeed = Mathf.Clamp(this.angularSpeed, -this.maxAngularSpeed, this.maxAngularSpeed);
            }
        }
        
        this.SetBoardAngle(this.angle);
        // Below both exit thresholds the last angle is drawn and the state is zeroed, so IsStoped
        // becomes true. The callbacks are detached before they run, so a callback can register
        // again through Deceleate.
        if(exit) {
            this.angle = 0;
            this.angularSpeed = 0;
            this.deceleate = false;

            var handler = this.onStop;
            this.onStop = null;
            if(handler != null) {
                handler();
            }
        }
    }

}
