/*
 * Lets one cat at a time use the beach chair: IsUsable claims it when the cat is near the turned
 * entry point and passes the turned entry, sit and sleep points to the changeState state. The
 * swing, sit and sleep tuning fields are public and are not copied into RoutineParam. The sleep
 * flag is the only occupancy state, and only Finish clears it.
 */
using UnityEngine;

public class BeachChair : DecopartsManager
{
    public class RoutineParam
    {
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
    public float maxSwingSpeed = 30f;

    [SerializeField]
    public float swingAccele = 10f;

    [SerializeField]
    public float swingCofficient = 1.2f;

    [SerializeField]
    public float firstSwingSpeed = 10f;

    [SerializeField]
    public float maxSwingAngle = 60f;

    [SerializeField]
    public float swingOffset = 1.2f;

    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_BeachChair;

    bool sleep;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new[]{entryPoint});
    }

    public override bool IsBusy()
    {
        return sleep;
    }

    public override bool IsAllBusy()
    {
        return sleep;
    }

    public override bool IsBusyByEntryPoint(int i)
    {
        // With one entry point, every index gives the same answer.
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return IsBusy();
    }

    public void Finish()
    {
        sleep = false;
    }

    protected override void Awake()
    {
        base.Awake();
        sleep = false;
    }

    protected override Param IsUsable(Character chara)
    {
        if (sleep) {
            return null;
        }
        Vector3 toChara = chara.transform.localPosition - transform.localPosition;
        Vector3 entry = RevisionTurn(entryPoint);
        // Squared distance check; a cat too far away gets null and the chair stays free.
        if ((entry - toChara).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
            return null;
        }

        // Set before the param is returned; until Finish, IsUsable returns null for every cat.
        sleep = true;

        var param = new RoutineParam();
        param.entryPoint = entry;
        param.sitPoint = RevisionTurn(sitPoint);
        param.sleepPoint = RevisionTurn(sleepPoint);

        return CreateParam(changeState, param);
    }
}
