/*
 * Runs a decoration with one shared busy flag that every busy query reports and Finish clears. A
 * tap plays a sound effect and spawns a falling particle at one of the inspector-set tap points,
 * picked at random. InstantiateSandParticle spawns the other particle prefab at any given local
 * position.
 */
using UnityEngine;

using System;

public class SnowCoveredTree : DecopartsManager
{
    [SerializeField]
    private CharacterState	changeState = CharacterState.Decoparts_SnowCoveredTree;
    [SerializeField]
    public Vector3[] tapActionPoints;
    [SerializeField]
    public GameObject sandParticle;
    [SerializeField]
    public GameObject fallParticle;
    [Serializable]
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 exitPoint;
        public Vector3 middlePoint;
        public int rootNumber;	//0 - 1
    }
    /// <summary>
    /// The single flag read by IsBusy, IsAllBusy, IsPlayingAnimation and IsBusyByEntryPoint; Finish
    /// sets it to false.
    /// </summary>
    private bool busy;

    /// <summary>
    /// 何かやっているとき
    /// </summary>
    /// <returns></returns>
    public override bool IsBusy()
    {
        return (busy);
    }

    /// <summary>
    /// 全部が忙しい状態になっているか
    /// </summary>
    /// <returns></returns>
    public override bool IsAllBusy()
    {
        return (IsBusy());
    }

    /// <summary>
    /// アニメーションが再生中か
    /// </summary>
    /// <returns></returns>
    public override bool IsPlayingAnimation()
    {
        return (IsBusy());
    }

    /// <summary>
    /// エントリーポイントごとの予約状態を取得
    /// </summary>
    /// <param name="entryPointIndex"></param>
    /// <returns></returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (IsBusy());
    }
    
    protected override void Awake()
    {
        base.Awake();
    }
    
    public void Finish()
    {
        busy = false;
    }
    
    public override void TapAction()
    {
       //粒子が木に当たった場所からいきなり出て欲しいので
       //場所決めをガジェットで決めます。
       int num = UnityEngine.Random.Range(0, (tapActionPoints.Length) );
       InstantiateFallParticle( (tapActionPoints[num]) );	//木の葉を発生させる
    }
    
    public void InstantiateFallParticle(Vector3 p)
    {
        // SE(ボールプールSE発生（パタパタ））
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BallPool, -1);
        GameObject cloneParticle = (GameObject)GameObject.Instantiate(fallParticle);
        // The clone is parented first so the next line places p relative to this object.
        cloneParticle.SetParent(this.transform);
        cloneParticle.transform.localPosition = p;
    }
    
    public void InstantiateSandParticle(Vector3 p)
    {
        GameObject cloneParticle = (GameObject)GameObject.Instantiate(sandParticle);
        cloneParticle.SetParent(this.transform);
        cloneParticle.transform.localPosition = p;
    }
    



}
