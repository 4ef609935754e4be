/*
 * Lets characters occupy a jungle gym with at most one character per entry point. Occupancy lives
 * in one bitmask, where bit i means entry point i is taken. IsUsable scans the entry points,
 * claims the first free one within range of the character, and packs the matching walk, sit or
 * sleep settings into a RoutineParam that it hands to CreateParam. Whoever holds that param must
 * later pass its useMask to Finish to free the point. Every busy query reads the same mask, so a
 * claimed point stays blocked until Finish.
 */
using UnityEngine;

/// <summary>
/// ジャングルジム来来山
/// </summary>
public class JungleGym : DecopartsManager {

    /// <summary>
    /// Walk settings. Only m_Walks[0] is read, for entry point 0, and its path points are passed
    /// through RevisionTurn one by one.
    /// </summary>
    [System.Serializable]
	public class WalkParams {
		public int actionIndex;
		public Vector3[] pathes;
        public float minTime;
        public float maxTime;
	}

    [System.Serializable]
    public class SitParams {
        public Vector3 landPoint;
        public Vector3 rotatePoint;
        public Vector3 point;
        public float minTime;
        public float maxTime;
    }

    [System.Serializable]
    public class SleepParams {
        public Vector3 point;
        public float minTime;
        public float maxTime;
    }

	[SerializeField] Vector3[] m_entryPoints;
    [SerializeField] WalkParams[] m_Walks;
    [SerializeField] SitParams[] m_SitParams;
    [SerializeField] SleepParams[] m_Sleeps;

    /// <summary>
    /// 使用中の位置ビットフラグ.
    /// </summary>
    int m_playingBitFlag;

    /// <summary>
    /// 起点情報取得.
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_entryPoints);
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;

        public int walkActionIndex;
        public Vector3[] walkPathes;
        public float minWalkActionTime;
        public float maxWalkActionTime;

        public Vector3 sitPoint;
        public Vector3 sitRotatePoint;
        public Vector3 sitLandPoint;
        public float minSitTime;
        public float maxSitTime;

        public Vector3 sleepPoint;
        public float minSleepTime;
        public float maxSleepTime;

        /// <summary>
        /// 使用されているマスク.
        /// </summary>
        public int useMask;

        /// <summary>
        /// アニメーションの種類.
        /// </summary>
        public CharaAnime animeType;
    }

    /// <summary>
    /// いずれかが起点で使用中が.
    /// </summary>
    /// <returns>true/false.</returns>
    public override bool IsBusy()
    {
        return m_playingBitFlag != 0;
    }

    /// <summary>
    /// 全ての起点が使用中か.
    /// </summary>
    public override bool IsAllBusy()
    {
        // This mask has all n low bits set. For 8 entry points it is (1 << 8) - 1 = 255, so the
        // object counts as full only when every point's bit is on.
        int AllMask = (1 << m_entryPoints.Length) - 1;
        return (m_playingBitFlag & AllMask) == AllMask;
    }

    /// <summary>
    /// 起点位置から使用中か判定.
    /// </summary>
    /// <param name="entryPointIndex">起点指定.</param>
    /// <returns>true/false.</returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (m_playingBitFlag & (1 << entryPointIndex)) != 0;
    }

    /// <summary>
    /// アニメーション中に状態変更出来るか.
    /// </summary>
    /// <returns>true/false.</returns>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// 通常行動可能か.
    /// </summary>
    /// <returns>true/false.</returns>
    public override bool IsAnimationEnable()
    {
        return !IsBusy();
    }

    protected override void Awake()
    {
        base.Awake();

        // Start with no entry point claimed.
        m_playingBitFlag = 0;

        // 他とは異なる
        attractsWhenCall = 4;
    }

    /// <summary>
    /// 終了処理.
    /// </summary>
    /// <param name="useMask">使用マスク.</param>
    public void Finish(int useMask)
    {
        // 使用ビットから取り外し
        m_playingBitFlag &= ~useMask;
    }

    /// <summary>
    /// 使用可能か判定.
    /// </summary>
    /// <param name="chara">対象.</param>
    /// <returns>使用パラメータ.</returns>
    protected override Param IsUsable(Character chara)
    {
        // Character position relative to this object. It is compared against entry points that
        // have gone through RevisionTurn, the same form GetEntryPoints returns.
        Vector3 p = chara.transform.localPosition - transform.localPosition;

        for (int i = 0, max = m_entryPoints.Length; i < max; ++i)
        {
            if (IsBusyByEntryPoint(i))
                continue;

            // 範囲チェック
            Vector3 entryPoint = RevisionTurn(m_entryPoints[i]);
            // Squared distances avoid a square root. A point farther away than the limit is
            // skipped even if it is free.
            if ((entryPoint - p).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                continue;

            // 行動を行う。
            {
                RoutineParam param = new RoutineParam();
                param.entryPoint = entryPoint;

                // アニメーションの種別ごとに設定を行っていく.
                switch (i)
                {
                    case 0: // ぶら下がりさんぽ
                        // Builds a separate array of turned path points, so the serialized m_Walks
                        // array is never written to.
                        Vector3[] walkPathes = new Vector3[m_Walks[i].pathes.Length];
                        for (int loop = 0; loop < m_Walks[i].pathes.Length; loop++)
                        {
                            walkPathes[loop] = RevisionTurn(m_Walks[i].pathes[loop]);
                        }

                        param.walkPathes = walkPathes;
                        param.walkActionIndex = m_Walks[i].actionIndex;
                        param.minWalkActionTime = m_Walks[i].minTime;
                        param.maxWalkActionTime = m_Walks[i].maxTime;
                        param.animeType = CharaAnime.Walk;
                        break;
                    case 1: // 前体操いちにいさん.
                    case 2: // 前体操さんしにいち.
                    case 3: // そとあそびあきちゃん.
                    case 4: // そとあそびようちゃん.
                    case 5: // そとあそびれんくん.
                    case 6: // そとあそびどっち
                        // Sit settings are indexed after the walk entries. With one walk entry,
                        // entry point 1 reads m_SitParams[0] and entry point 6 reads
                        // m_SitParams[5].
                        param.sitPoint = RevisionTurn(m_SitParams[i - m_Walks.Length].point);
                        param.sitRotatePoint = RevisionTurn(m_SitParams[i - m_Walks.Length].rotatePoint);
                        param.sitLandPoint = RevisionTurn(m_SitParams[i - m_Walks.Length].landPoint);
                        param.minSitTime = m_SitParams[i - m_Walks.Length].minTime;
                        param.maxSitTime = m_SitParams[i - m_Walks.Length].maxTime;
                        param.animeType = CharaAnime.Sit;
                        break;
                    case 7: // いねむり組
                        // Sleep settings come after the walk and sit entries. With one walk and
                        // six sit entries, entry point 7 reads m_Sleeps[0].
                        param.sleepPoint = RevisionTurn(m_Sleeps[i - m_SitParams.Length - m_Walks.Length].point);
                        param.minSleepTime = m_Sleeps[i - m_SitParams.Length - m_Walks.Length].minTime;
                        param.maxSleepTime = m_Sleeps[i - m_SitParams.Length - m_Walks.Length].maxTime;
                        param.animeType = CharaAnime.Sleeping;
                        break;
                }

                // The bit is claimed before returning, so later IsUsable calls skip this point
                // until Finish clears the same useMask.
                param.useMask = 1 << i;
                m_playingBitFlag |= param.useMask;
                return CreateParam( CharacterState.Decoparts_JungleGym, param );
            }
        }
        return null;
    }
}
