/*
 * Runs a snowman decoration that switches between a standing state and a melted state, with
 * m_IsMelt false while it stands. While standing, a timer counts up to a random melt time, then
 * melts the snowman, draws a new time and may send a free cat to it. IsUsable hands out the single
 * slot only when the snowman is melted and not busy. SnowManCreate and SnowManMelt cross-fade two
 * objects to switch states, and a tap melts a standing snowman.
 */
using UnityEngine;
using System;

public class SnowMan2 : DecopartsManager
{
    [SerializeField]
    public Vector3 [] entryPoints;
    [SerializeField]
    public Vector3 [] actionPoints;
    
    public float m_DeltaTime;
    private float m_MeltTime;
    [SerializeField]
    public GameObject afterGameObject;
    [SerializeField]
    public GameObject beforeGameObject;
    private bool busy;
    
    [SerializeField]
    public int minActionCount = 2;
    [SerializeField]
    public int maxActionCount = 5;
    [SerializeField]
    public int minTermCount = 2;
    [SerializeField]
    public int maxTermCount = 5;
    
	[SerializeField]
	public float minMeltTime = 120.0f;
	[SerializeField]
	public float maxMeltTime = 600.0f;
	[SerializeField]
	public float callWhenMelt = 0.3f;

    /// <summary>
    /// True means melted. It starts melted, SnowManCreate sets it false, and SnowManMelt sets it
    /// true again.
    /// </summary>
    public bool	m_IsMelt = true;
    
    [Serializable]
    public class Route
    {
        public Vector3 sitStartPoint;
        public int sitPointIndex;
    }
    
    [Serializable]
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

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
        
        if(IsBusy())
        {
            return true;
        }
        // A standing snowman counts as animating even when no character is using it.
        if( !m_IsMelt )
        {
            return true;
        }
        return false;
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
        // The first melt delay is drawn between minMeltTime and maxMeltTime, by default 120 to 600
        // seconds.
        m_MeltTime = UnityEngine.Random.Range( minMeltTime , maxMeltTime);		//	溶けるまでの時間をランダムで設定
    }

    protected override void Update()
    {
        base.Update();
        
        // Time builds up only while standing; a melted snowman keeps m_DeltaTime unchanged until
        // it stands again.
        if( !m_IsMelt )
        {
        	
			m_DeltaTime += Time.deltaTime;
			var tim = m_DeltaTime;
			
			if( tim > m_MeltTime )
			{
                SnowManMelt();
                m_DeltaTime = 0;
                m_MeltTime = UnityEngine.Random.Range( minMeltTime , maxMeltTime);
                
                // With callWhenMelt 0.3, about 30% of melts send one free cat toward this
                // decoration.
                if (UnityEngine.Random.value < callWhenMelt)
                {
                    CatController.GotoFreeCatToDecoparts(this.objManager, false, 1);
                }
			}
        }
    }

    public void Finish()
    {
        busy = false;
    }
    
    protected override Param IsUsable(Character chara)
    {
        // The turn correction is applied to the character's relative position, so it can be
        // compared with the raw local entry points.
        var position = RevisionTurn(chara.transform.localPosition - this.transform.localPosition);
        for (int i = 0; i < entryPoints.Length; ++ i)
        {
            var entryPoint = entryPoints[i];
            if ((entryPoint - position).sqrMagnitude <= ENTRY_DISTANCE_LIMIT_SQR)
            {
                // Both conditions gate the single slot: a standing snowman or a busy one gives no
                // parameter at any entry point.
                if (! busy && m_IsMelt )
                {
                    busy = true;
                    var param = new RoutineParam();
                    // Points are converted with TransformPoint for the routine; actionPoints is
                    // indexed in parallel with entryPoints.
                    param.entryPoint = TransformPoint(entryPoint);
                    param.actionPoint = TransformPoint(actionPoints[i]);
                    return CreateParam(CharacterState.Decoparts_SnowMan2, param);
                }
            }
        }
        return null;
    }

    public void SnowManMelt()
    {
       // Both objects are activated so the two opposite fade animations can run at the same time
       // as a cross-fade.
       beforeGameObject.SetActive(true);
       afterGameObject.SetActive(true);
       beforeGameObject.animation.Play("SnowMan2FadeOut");
       afterGameObject.animation.Play("SnowMan2FadeIn");
       m_IsMelt = true;
    }
    
    public void SnowManCreate()
    {
       beforeGameObject.SetActive(true);
       afterGameObject.SetActive(true);
       beforeGameObject.animation.Play("SnowMan2FadeIn");
       afterGameObject.animation.Play("SnowMan2FadeOut");
       m_IsMelt = false;
    }
    
    
    //キャットボックスをタップした時のアニメーションを再生する
    public override void TapAction ()
    {
        // A tap only affects a standing snowman; tapping a melted one does nothing.
        if( !m_IsMelt )
        {
            SnowManMelt();
        }
    }
}
