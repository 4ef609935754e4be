/*
 * Flies an experience star toward (random x in -0.8..0, -2, -5). Once progress passes 1, it hides
 * the star, credits the experience of the fish given to SetFish through FishingController.AddExp,
 * plays a sound and shakes the fish icon in the fishing UI. The star is destroyed after progress
 * passes 2.
 */
using UnityEngine;
using System;


//フィッシングのEXP獲得表示
public class UIExpFishingAnimation : MonoBehaviour {
	public int m_AddExpPoint;
	public ItemList m_AddExpItem;
	public bool m_OrderFlag = false;
	public int m_OrderId = 0;
	
	private float m_DeltaTime;
	private float m_AddTimeLimit;
	private Vector3 m_UIStarFirstPos;
	private Vector3 m_UIStarGoalPos;
	private bool m_DisableFlag;
	private float m_RandomX;
	private float m_AddTime = 0.001f;
	private Fish m_targetFish;	//経験値の対象の魚？

	public string m_AddExpItemSpecial;
	
	public ParticleEmitter m_Spark1;

	
	void Start () {
		m_UIStarFirstPos = this.transform.localPosition;
		m_RandomX = UnityEngine.Random.Range(-0.8f,0f);
		m_UIStarGoalPos = new Vector3(m_RandomX,-2f,-5f);
		m_AddTimeLimit = 0.02f;

		if( m_Spark1 != null && PrefsAccessor.GetEasyDraw() ){
			m_Spark1.emit = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		StarAnimation();
	}
	
	public void StarAnimation(){

		if( m_DeltaTime > 0.1f )m_AddTime *= 1.3f;
		if( m_AddTime > m_AddTimeLimit)m_AddTime = m_AddTimeLimit;

		m_DeltaTime += Time.deltaTime * 0.8f + m_AddTime;
		this.transform.localPosition = Vector3.Slerp(m_UIStarFirstPos,m_UIStarGoalPos,m_DeltaTime);
		if(m_DeltaTime > 1f && !m_DisableFlag){
			m_DisableFlag = true;
			this.GetComponent<exSprite>().color = Color.clear;
            // SetFish must have been called by this point, since the fish's info is read here
            // without a null check.
            FishingController.AddExp(m_targetFish.m_FishInfo.Exp);

			SoundManager.GetInstance().Play(SoundManager.SE.ExperienceEnter, -1);
			
			// The icon is looked up by name and path each time, so the "UI" object and its
			// "UIFishingFight/FishingExp/FishIcon" child must exist.
			Transform t = GameObject.Find("UI").transform.FindChild("UIFishingFight/FishingExp/FishIcon");
			t.animation.Play("ExpStarShake");
		}else if(m_DeltaTime >  2f ){
			m_DeltaTime = 0f;
			DestroyThis();
		}
	}
	
	public void SetFish(Fish fish)
	{
		m_targetFish = fish;
	}
	
	private void DestroyThis(){
		Destroy(this.gameObject);
	}
}
