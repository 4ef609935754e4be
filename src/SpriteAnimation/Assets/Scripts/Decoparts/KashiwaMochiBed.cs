/*
 * Runs a bed that holds one character at a time. A single busy flag covers every entry point, and
 * every busy query returns it. IsUsable claims the bed for the first entry point in range and
 * returns that index's lay points. Finish clears the flag, and OpenBed and CloseBed swap which of
 * the two bed objects is shown.
 */
using UnityEngine;

/// <summary>
/// かしわもちベッド
/// </summary>
public class KashiwaMochiBed : DecopartsManager {

    [System.Serializable]
    public class Route {
        public Vector3 sitStartPoint;
        public int sitPointIndex;
    }

    [System.Serializable]
    public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3 layStartPoint;
        public Vector3 layPoint;
        public Vector3 layEndPoint;
    }

    [SerializeField] public Vector3[] entryPoints;
    [SerializeField] public Vector3[] layStartPoints;
    [SerializeField] public Vector3[] layPoints;
    [SerializeField] public Vector3[] layEndPoints;
    [SerializeField] public GameObject closeBed;
    [SerializeField] public GameObject openBed;
    /// <summary>
    /// Set by IsUsable and cleared only by Finish.
    /// </summary>
    bool busy;

    [SerializeField] public float sittingTime = 0.6f; // "あり"などの"りりっか"の会話開始のタイミング
    [SerializeField] public float minLayTime = 20f;
    [SerializeField] public float maxLayTime = 40f;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

    public override bool IsBusy()
    {
        return busy;
    }

    public override bool IsAllBusy()
    {
        return IsBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return IsBusy();
    }

	protected override void Awake()
    {
        base.Awake();
    }

    public void Finish()
    {
        busy = false;
    }

    /// <summary>
    /// すでに使用されているか判定.
    /// </summary>
    /// <param name="chara">調査キャラ</param>
    /// <returns>使用可能ならばパラメータがはいる。使用不可なら、null.</returns>
    protected override Param IsUsable(Character chara)
    {
        // Here the character offset goes through RevisionTurn, and the raw entry points are
        // compared against it.
        Vector3 p = RevisionTurn(chara.transform.localPosition - transform.localPosition);

        for (int i = 0, count = entryPoints.Length; i < count; i++)
        {
            Vector3 pos = entryPoints[i];

            // 範囲チェック
            if ((pos - p).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                continue;   // Checks whether a object in radius

            // 使用中か.
            if (busy)
                continue;   // Check whether there is being used other spot .

            // Claimed before the points are built, so every later call returns null until Finish.
            busy = true;

            {
                RoutineParam param = new RoutineParam();
                param.entryPoint = TransformPoint(pos);
                // The lay arrays are read at the same index as entryPoints, so each one needs at
                // least as many elements.
                param.layStartPoint = TransformPoint(layStartPoints[i]);
                param.layPoint = TransformPoint(layPoints[i]);
                param.layEndPoint = TransformPoint(layEndPoints[i]);
                return CreateParam(CharacterState.Decoparts_KashiwaMochiBed, param);
            }
        }
        return null;
    }

    public void OpenBed()
    {
        // Shows openBed in place of closeBed. CloseBed does the reverse.
        closeBed.SetActive(false);
        openBed.SetActive(true);
    }

    public void CloseBed()
    {
        openBed.SetActive(false);
        closeBed.SetActive(true);
    }
}
