/*
 * Keeps a cat sprite animation in step with its hat and uniform overlays. Each Start method plays
 * a cat clip and the matching overlay clips, then records the state. Update replays the clips when
 * a looping state's cat clip ends, so WAIT_FRONT and GLAD_BACK_LOOP repeat while GLAD_BACK and
 * STAY_BACK play once.
 */
using UnityEngine;

public class SailorCatLoopAnimation : MonoBehaviour
{
	private const string GLAD_BACK_ANIM_TAIL = "_gladBack_Animation";
	private const string WAIT_FRONT_ANIM_TAIL = "_waitFront_Animation";
	private const string STAY_BACK_ANIM_TAIL = "_stayBack_Animation";

	public exSpriteAnimation m_CatAnimation;
	[SerializeField]
	private exSpriteAnimation m_SailorFuku;
	[SerializeField]
	private exSpriteAnimation m_SailorHat;
	
	enum AnimState
	{
		NONE,
		STAY_BACK,	//背中から缶を取る直後のモーション
		WAIT_FRONT,	//のっくすのっくす
		GLAD_BACK,	//顔出し直前の手も出す直前のモーション再生
		GLAD_BACK_LOOP//顔出して手を出したあとのループ
	}
	
	AnimState m_CurrentState;
	
	void Update()
	{
		if(m_CurrentState == AnimState.GLAD_BACK_LOOP && !m_CatAnimation.IsPlaying("glad_back"))
		{
			//ネコアニメ用
			StartGladBackLoop();
		}
		if(m_CurrentState == AnimState.WAIT_FRONT && !m_CatAnimation.IsPlaying("waitflont"))
		{
			//ネコアニメ用
			StartWaitFront();
		}
	}
	
	public void StartGladBackLoop()
	{
		// The guard makes repeated calls harmless while the clip runs; calling this during
		// GLAD_BACK leaves the state as GLAD_BACK until that clip has ended.
		if(!m_CatAnimation.IsPlaying("glad_back"))
		{
			m_CatAnimation.Play("glad_back");
			// Overlay clip names are built from each overlay's object name, so an object named
			// "hat" plays "hat_gladBack_Animation".
			m_SailorHat.Play(m_SailorHat.name + GLAD_BACK_ANIM_TAIL);
			m_SailorFuku.Play(m_SailorFuku.name + GLAD_BACK_ANIM_TAIL);
			m_CurrentState = AnimState.GLAD_BACK_LOOP;
		}
	}
	
	public void StartGladBack()
	{
		if(!m_CatAnimation.IsPlaying("glad_back"))
		{
			m_CatAnimation.Play("glad_back");
			m_SailorHat.Play(m_SailorHat.name + GLAD_BACK_ANIM_TAIL);
			m_SailorFuku.Play(m_SailorFuku.name + GLAD_BACK_ANIM_TAIL);
			m_CurrentState = AnimState.GLAD_BACK;
		}
	}
	
	public void StartStayBack()
	{
		if(!m_CatAnimation.IsPlaying("stayback"))
		{
			m_CatAnimation.Play("stayback");
			m_SailorHat.Play(m_SailorHat.name + STAY_BACK_ANIM_TAIL);
			m_SailorFuku.Play(m_SailorFuku.name + STAY_BACK_ANIM_TAIL);
			m_CurrentState = AnimState.STAY_BACK;
		}
	}
	
	public void StartWaitFront()
	{
		if(!m_CatAnimation.IsPlaying("waitflont"))
		{
			m_CatAnimation.Play("waitflont");
			m_SailorHat.Play(m_SailorHat.name + WAIT_FRONT_ANIM_TAIL);
			m_SailorFuku.Play(m_SailorFuku.name + WAIT_FRONT_ANIM_TAIL);
			m_CurrentState = AnimState.WAIT_FRONT;
		}
	}
}
