/*
 * Runs an igloo decoration whose entries follow one of two modes set by simultaneousUse. When
 * false, any use closes every entry; when true, each entry has its own bit in used and the igloo
 * is full once all are set. IsUsable reserves the first free entry in reach, counts the character
 * in and returns a RoutineParam built from that entry's points and timing arrays. Finish frees the
 * bit, counts the character out and tries to switch off the lights, which happens only once nobody
 * is left.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ネコイグルー（かまくら）デコパーツ
/// </summary>
public class NyankoIgloo : DecopartsManager
{
    [SerializeField]
    private bool simultaneousUse = false; //同時に利用可能かどうか

    //入口位置
    [SerializeField]
    public Vector3[] entryPoints;
    //おすわりするまでの通過位置
    [SerializeField]
    public Vector3[] middlePoints;
    //おすわり位置
    [SerializeField]
    public Vector3[] sitPoints;
    //退場位置
    [SerializeField]
    public Vector3[] exitPoints;

    [SerializeField]
    float minSitTime = 5.0f;
    [SerializeField]
    float maxSitTime = 10.0f;

    [SerializeField]
    private float[] sitTimes;
    [SerializeField]
    private float[] sitStartTimings;
    [SerializeField]
    private float[] crawlTimes;

    [SerializeField]
    private List<GameObject> lightOnObjects;

	
	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_NyankoIgloo;

    //判定利用フラグビット
    private int used;
    private int m_EnteringCount;

    /// <summary>
    /// ルーチンパラメータクラス
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public Vector3 middlePoint;
        public Vector3 exitPoint;
        public float crawlTime;
        public float actionTime;
        public float situpTime;
        public float actionStartTiming;
        public int useFlag;

        public float minSitTime;
        public float maxSitTime;
    }

    /// <summary>
    ///	入口位置の取得
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    /// <summary>
    /// 使用しているかどうか
    /// </summary>
    public override bool IsBusy()
    {
        return used != 0;
    }

    /// <summary>
    /// 入口が無くなっているかどうか
    /// </summary>
    public override bool IsAllBusy()
    {
        //現状の仕様では、拠点で使用し始めたら入口がすべて塞がれてしまうため
        //出待ちを作らねばならぬ
        return
            (!simultaneousUse && (used != 0)) ||
            (simultaneousUse && (used == (1 << entryPoints.Length) - 1));
    }

    /// <summary>
    /// アニメーション中かどうか
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        // In single-use mode one occupant already counts as animating; in simultaneous mode only a
        // full igloo does.
        return simultaneousUse ? IsAllBusy() : IsBusy();
    }

    /// <summary>
    /// 入口毎に使用しているかどうか
    /// </summary>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        //複数猫がアニメーション可能ならTemple仕様にする
        if (simultaneousUse)
        {
            // Per-entry bit: with entries 0 and 2 in use (used = 0b101), index 1 is free.
            return (1 << entryPointIndex & used) != 0;
        } else
        {//そうでないならキャッットタワー仕様にする
            // Any occupant blocks every entry.
            return used != 0;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        used = 0;
        m_EnteringCount = 0;
    }

    /// <summary>
    ///	アニメーション終了
    /// </summary>
    /// <param name="useFlag">登録時に受け取った useFlag の値</param>
    public void Finish(int useFlag)
    {
        // Clears only this character's bit; the count drops before SetLight(false), so the lights
        // go off with the last leaver.
        used &= ~useFlag;
        m_EnteringCount--;
        SetLight(false);
    }

    //アニメーションに参加できるかどうか
    protected override Param IsUsable(Character chara)
    {
        //キャッットタワー判定
        if (!simultaneousUse && used != 0) return null;

        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; i++)
        {
            //距離判定
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);
            //使用判定
            int b = 1 << i;
            // Taken entries are skipped; in single-use mode used is zero here, so every entry is a
            // candidate.
            if ((b & used) != 0)
            {
                continue;
            }
            if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }
            // The bit is set at once, so a later call cannot pick this entry until Finish.
            used |= b;

            //ルーチンパラメータを作成し、帰る
            RoutineParam param = new RoutineParam();

            m_EnteringCount++;

            // crawlTimes, sitStartTimings and sitTimes are indexed by entry, so each needs at
            // least as many elements as entryPoints.
            param.crawlTime = crawlTimes[i];
            param.actionStartTiming = sitStartTimings[i];
            param.actionTime = sitTimes[i];
            param.situpTime = sitTimes[i];
            param.actionPoint = RevisionTurn(sitPoints[i]);
            param.entryPoint = entryPoint;
            param.middlePoint = RevisionTurn(middlePoints[i]);
            param.exitPoint = RevisionTurn(exitPoints[i]);
            param.useFlag = b;

            param.minSitTime = minSitTime;
            param.maxSitTime = maxSitTime;

            return CreateParam(changeState, param);
        }
        return null;
    }

    public void SetLight(bool isEnable)
    {
        // Switching off waits until m_EnteringCount is zero, so one leaver does not darken the
        // igloo while another is still inside.
        if (isEnable)
        {
            lightOnObjects.ForEach(obj => obj.SetActive(true));
        } else if (!isEnable && m_EnteringCount == 0)
        {
            lightOnObjects.ForEach(obj => obj.SetActive(false));
        }
    }

    public void SetLightForce(bool isEnable)
    {
        // Sets every light object regardless of the entering count.
        lightOnObjects.ForEach(obj => obj.SetActive(isEnable));
    }
}
