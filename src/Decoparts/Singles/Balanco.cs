/*
 * A one-seat swing decoration that admits a nearby character and then runs the board's slowdown.
 * IsUsable deep-copies the serialized RoutineParam template, converts its points with
 * TransformPoint and marks the swing busy until Finish. A caller passes the current angle and
 * angular speed through SetParam and then calls Deceleate. Update steps a spring-like model until
 * the board is nearly still, then zeroes the state and fires the queued onStop callbacks once.
 * Board poses are applied through the BalancoView fetched in Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Balanco : DecopartsManager
{
    /// <summary>
    /// Serializable template edited in the Inspector; Clone makes an independent copy, so
    /// converting the points for one use leaves the template unchanged.
    /// </summary>
    [Serializable]
    public class RoutineParam : ICloneable
    {
        public Vector3 entryPoint;

        public List<ThreshouldAction> threshouldActions;

        public Vector3 sitStartPoint;

        public Vector3 sitPoint;

        public float sitTime;
        
        /// <summary>
        /// Builds a new instance with a new list and new ThreshouldAction objects, so changing the
        /// copy's points cannot reach this one; threshouldActions must be non-null here.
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

            return param;
        }
    }

    [Serializable]
    public class ThreshouldAction
    {
        public Vector3 point;
        public CharaAnime anime;
    }

    private BalancoView view;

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
    /// Template in the swing's local coordinates; characters only ever receive clones of it.
    /// </summary>
    [SerializeField]
    public RoutineParam param;

    [SerializeField]
    public Vector3 situpOffset;

    [SerializeField]
    public float flySpeed;

    /// <summary>
    /// Set by IsUsable and cleared only by Finish; every busy query returns it.
    /// </summary>
    bool busy;

    #region MonoBehaviour methods

    protected override void Awake ()
    {
        base.Awake ();
        this.view = this.GetComponent<BalancoView>();
    }
    #endregion

    #region public methods

    public override Vector3[] GetEntryPoints ()
    {
        return new[]{this.RevisionTurn(param.entryPoint)};
    }

    public override bool IsBusy ()
    {
        return this.busy;
    }

    public override bool IsAllBusy ()
    {
        return IsBusy();
    }

    public override bool IsPlayingAnimation ()
    {
        return this.IsBusy ();
    }
    
    public override bool IsBusyByEntryPoint (int entryPointIndex)
    {
        return IsBusy();
    }

    public void Finish()
    {
        this.busy = false;
    }
    #endregion

    #region Virtual methods (DecopartsManager)

    /// <summary>
    /// 使用可能かどうかを返す
    /// </summary>
    /// <returns>null以外なら使用可能です</returns>
    protected override Param IsUsable (Character chara)
    {
        if(this.busy){
            return null;
        }

        Vector3 toChara = chara.transform.localPosition - this.transform.localPosition;
        Vector3 entry = this.RevisionTurn(this.param.entryPoint);
        
        // 距離に基づく入場可能チェック
        if((entry - toChara).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
            return null;
        }

        // Cloned first, because writing converted points into this.param would apply
        // TransformPoint again on every later use.
        var param = (RoutineParam)this.param.Clone();

        param.entryPoint = this.TransformPoint(param.entryPoint);
        param.sitStartPoint = this.TransformPoint(param.sitStartPoint);
        param.sitPoint = this.TransformPoint(param.sitPoint);
        for(int i=0; i<param.threshouldActions.Count; ++i) {
            param.threshouldActions[i].point = this.TransformPoint(param.threshouldActions[i].point);
        }

        this.busy = true;

        return CreateParam(CharacterState.Decoparts_Balanco, param);
    }
    #endregion

    public BalancoView.CharaPosition SetBoardAngle(float angle) {
        return this.view.SetSitBoardTransform(angle);
    }

    public Vector3 GetSitupOffset() {
        return RevisionTurn(this.situpOffset);
    }

    /// <summary>
    /// Swing state stepped by Update while decelerating; IsStoped is true only when both values are
    /// exactly zero, after the exit branch or after SetParam(0, 0).
    /// </summary>
    float angle;
    float angularSpeed;
    bool deceleate;
    
    public void SetParam(float angle, float angularSpeed) {
        this.angle = angle;
        this.angularSpeed = angularSpeed;
    }

    public bool IsStoped()
    {
        return this.angle == 0.0f && this.angularSpeed == 0.0f;
    }

    /// <summary>
    /// Starts the slowdown; callbacks added here build up until the swing stops, and then each one
    /// is called once.
    /// </summary>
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
		// Splits the frame into 8 substeps of deltaTime / 8 * timeScale: at 0.016 s per frame and
		// timeScale 0.5, each substep is 0.001.
		delta = delta / 8f * this.timeScale;
		bool exit = false;
		if(Mathf.Abs(this.angle) < this.exitAngular && Mathf.Abs(this.angularSpeed) < this.exitAngularSpeed) {
            exit = true;
		}
		else {
			for(int i=0; i<8; ++i) {
				this.angle += this.angularSpeed * delta;
				// The force always pulls toward zero angle; at an angle of exactly zero it is
				// positive.
				float force = this.angle > 0 ? -this.angularForce : this.angularForce;

                // When speed and force have opposite signs the board is still moving away from the
                // centre, so that phase is braked harder by deceleForceMultipier.
                if(this.angularSpeed * force < 0) {
					force *= this.deceleForceMultipier;
				}

				this.angularSpeed += force * delta;

                this.angularSpeed = Mathf.Clamp(this.angularSpeed, -this.maxAngularSpeed, this.maxAngularSpeed);
			}
		}
		
		// On the exit frame the board is drawn at its last small angle, before the state is set to
		// zero.
		this.SetBoardAngle(this.angle);
		if(exit) {
			this.angle = 0;
			this.angularSpeed = 0;
            this.deceleate = false;

            // The handlers are detached before they run, so a callback may call Deceleate again
            // and wait for the next stop without being called twice.
            var stopped = this.onStop;
            this.onStop = null;
            if(stopped != null) {
                stopped();
            }
		}
    }

}
