/*
 * A single-occupant baby carriage decoration. One character at a time is admitted when close to
 * the rotated entry point, and the sleep flag marks the carriage occupied until Finish clears it.
 * IsUsable gives that character rotated entry, sit and sleep points. OpenBlind and CloseBlind swap
 * two objects to show the blind state.
 */
using UnityEngine;

public class BabyCarriage : DecopartsManager {

    public class RoutineParam{
        public Vector3 entryPoint;
        public Vector3 sitPoint;
        public Vector3 sleepPoint;
    }

    [SerializeField]
    public Vector3 entryPoint;

    [SerializeField]
    public Vector3 sitPoint;

    [SerializeField]
    public Vector3 sleepPoint;

    [SerializeField]
    public float sitTime = 0.8f;
    
    [SerializeField]
    public float sitStartTiming = 0.7f;

    [SerializeField]
    public float minSleepTime = 10.0f;

    [SerializeField]
    public float maxSleepTime = 20.0f;

    [SerializeField]
    GameObject closeBlindObject;

    [SerializeField]
    GameObject openBlindObject;

    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_BabyCarriage;

    /// <summary>
    /// Set by IsUsable when a character is admitted and cleared by Finish or Awake; every busy
    /// query returns it, so no entry is offered while it is true.
    /// </summary>
    bool sleep;

    // Override
    public override Vector3[] GetEntryPoints(){
        return this.RevisionTurn(new[]{entryPoint});
    }
    
    public override bool IsBusy(){
        return this.sleep;
    }

    public override bool IsAllBusy() {
        return this.sleep;
    }
    
    public override bool IsBusyByEntryPoint(int i)
    {
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation ()
    {
        return this.IsBusy ();
    }

    public void Finish()
    {
        this.sleep = false;
    }

    protected override void Awake()
    {
        base.Awake();
        this.sleep = false;
    }
    
    protected override Param IsUsable (Character chara)
	{
        if(sleep){
            return null;
        }
        // The character's offset from the carriage in the parent's local space, checked against
        // the rotated entry point by squared distance.
        Vector3 toChara = chara.transform.localPosition - this.transform.localPosition;
        
        Vector3 entry = this.RevisionTurn(this.entryPoint);

        if((entry - toChara).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
            return null;
        }

		// Claimed before the character reaches the carriage, so no second character is admitted in
		// the meantime.
		this.sleep = true;

        var param = new RoutineParam();
        param.entryPoint = entry;
        param.sitPoint = this.RevisionTurn(this.sitPoint);
        param.sleepPoint = this.RevisionTurn(this.sleepPoint);
        
        return CreateParam(changeState, param);
    }

    /// <summary>
    /// The two blind objects are switched as a pair, so only one of them is shown after each call.
    /// </summary>
    public void OpenBlind() {
        this.openBlindObject.SetActive(true);
        this.closeBlindObject.SetActive(false);
    }

    public void CloseBlind() {
        this.closeBlindObject.SetActive(true);
        this.openBlindObject.SetActive(false);
    }

}
