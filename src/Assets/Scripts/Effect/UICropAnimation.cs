/*
 * Flies a crop sprite from its spawn position toward (1, random y, 0) while shrinking it to half
 * size. When progress passes 1 it hides the sprite, plays the parent's "StrageIconShake" clip if
 * present and plays a sound. It destroys itself after progress passes 2. SetCropItemSprite
 * supplies the picture and the starting scale, and it can run before Start because it fetches the
 * sprite itself.
 */
using UnityEngine;

public class UICropAnimation : MonoBehaviour {
	
	public ItemList m_GrowItem;
	
	private exSprite m_ThisSprite;
	
	private float m_DeltaTime;
	private float m_AddTime;
	private float m_AddTimeLimit;
	private Vector3 m_UICropFirstPos;
	private Vector3 m_UICropGoalPos;
	private bool m_DisableFlag;
	private float m_RandomY;
	
	private Vector2 m_DefaultScale;
	private Vector2 m_GoalScale;
	
	private bool 	m_WaitAnimationFlag = false;
	private float 	m_AddTime_W;

	public ParticleEmitter m_Spark1;
	public ParticleEmitter m_Spark2;
	
	void Start () {
		m_ThisSprite = this.GetComponent<exSprite>();
		m_UICropFirstPos = this.transform.localPosition;
		m_RandomY = UnityEngine.Random.Range(-0.1f, 0.1f);
		m_UICropGoalPos = new Vector3(1f,m_RandomY,0);
		m_GoalScale = new Vector2(0.5f,0.5f);
		m_AddTime = 0.001f;
		m_AddTimeLimit = 0.02f;

		m_WaitAnimationFlag = true;
		m_AddTime_W = 0.05f;

		// Sparks are switched off when the easy-draw preference is set.
		if( m_Spark1 != null && PrefsAccessor.GetEasyDraw() ){
			m_Spark1.emit = false;
			m_Spark2.emit = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		CropAnimation();
	}
	
	
	public void SetCropItemSprite(ItemList item){
		if( m_ThisSprite == null ){
			m_ThisSprite = this.GetComponent<exSprite>();
		}
		SpriteUtility.SetItemSprite(m_ThisSprite,item,ItemMaterialType.Default);
		m_ThisSprite.LoadDynamicSprite((DynamicAtlas.ResourceLoader.PRIORITY)3);
		
		// CropAnimation lerps the scale from this value toward (0.5, 0.5).
		m_DefaultScale = m_ThisSprite.scale;
	}

	public void WaitAnimation(){
		m_DeltaTime += m_AddTime_W;
		this.transform.localPosition = Vector3.Slerp(m_UICropFirstPos,new Vector3(m_UICropFirstPos.x - 20f, m_UICropFirstPos.y - 5f, m_UICropFirstPos.z) ,m_DeltaTime);
		if( m_DeltaTime >= 1f){
			m_DeltaTime=0f;
			m_WaitAnimationFlag = false;
			m_UICropFirstPos = this.transform.localPosition;
		}
	}

	public void CropAnimation(){

		if( m_DeltaTime > 0.1f )m_AddTime *= 1.3f;
		if( m_AddTime > m_AddTimeLimit)m_AddTime = m_AddTimeLimit;

		// At 60 fps this adds about 0.013 plus the bonus. Slerp and Lerp clamp t to 1, so while
		// progress runs from 1 to 2 the sprite sits at the goal.
		m_DeltaTime += Time.deltaTime * 0.8f + m_AddTime;
		this.transform.localPosition = Vector3.Slerp(m_UICropFirstPos,m_UICropGoalPos,m_DeltaTime);
		
		m_ThisSprite.scale = Vector2.Lerp(m_DefaultScale,m_GoalScale,m_DeltaTime);
		
		// Clearing the colour hides the sprite, while the object itself stays alive until progress
		// passes 2.
		if(m_DeltaTime > 1f && !m_DisableFlag){
			m_DisableFlag = true;
			this.GetComponent<exSprite>().color = Color.clear;

			string animeName = "StrageIconShake";
			var animeSate = transform.parent.animation[animeName];
			if(animeSate != null)
				transform.parent.animation.Play(animeName);

			SoundManager.GetInstance().Play(SoundManager.SE.BarnEnter, -1);
			
		}else if(m_DeltaTime >  2f ){
			m_DeltaTime = 0f;
			DestroyThis();
		}
	}
	
	private void DestroyThis(){
		Destroy(this.gameObject);
	}
}
