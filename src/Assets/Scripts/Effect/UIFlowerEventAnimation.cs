/*
 * Flies a flower sprite along an arc toward (-1, random y, 0) while scaling it toward m_GoalScale.
 * Once progress passes 1, it hides the sprite, plays the parent's "StrageIconShake" clip and plays
 * a sound. After progress passes 2, it hands the item from RegisterCallback to its callback and
 * then destroys itself. The callback therefore runs at the very end, after the idle stretch
 * between 1 and 2.
 */
using UnityEngine;
using System;


public class UIFlowerEventAnimation : MonoBehaviour
{
	[SerializeField]
	private ParticleEmitter m_Spark1;
	[SerializeField]
	private ParticleEmitter m_Spark2;

	private exSprite m_ThisSprite;
	private float m_DeltaTime;
	private float m_AddTime;
	private float m_AddTimeLimit;
	private Vector3 m_StartPos;
	private bool m_DisableFlag;
	private float m_RandomY;
	private Vector3 m_GoalPos;
	/// <summary>
	/// This field is never assigned in this class, so it stays (0, 0) and the sprite grows from
	/// nothing up to m_GoalScale.
	/// </summary>
	private Vector2 m_DefaultScale;

	[SerializeField]
	private Vector2 m_GoalScale = new Vector2(2f, 2f);

	private bool m_WaitAnimationFlag = false;
	private float m_AddTime_W;

	private ItemList m_Item;
	private Action<ItemList> m_OnFinish;

	/// <summary>
	/// Call this before progress passes 2; a null callback is skipped.
	/// </summary>
	public void RegisterCallback(ItemList item, Action<ItemList> onFinish)
	{
		m_Item = item;
		m_OnFinish = onFinish;
	}

	// Use this for initialization
	void Start ()
	{
		m_ThisSprite = GetComponent<exSprite>();
		m_StartPos = this.transform.localPosition;
		m_RandomY = UnityEngine.Random.Range(-0.1f, 0.1f);
		m_GoalPos = new Vector3(-1f, m_RandomY, 0);
		m_AddTime = 0.001f;
		m_AddTimeLimit = 0.02f;

		m_WaitAnimationFlag = true;
		m_AddTime_W = 0.05f;

		if (m_Spark1 != null && PrefsAccessor.GetEasyDraw())
		{
			m_Spark1.emit = false;
			m_Spark2.emit = false;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		InAnimation();
	}

	void WaitAnimation()
	{
		m_DeltaTime += m_AddTime_W;
		transform.localPosition = Vector3.Slerp(m_StartPos,new Vector3(m_StartPos.x - 20f, m_StartPos.y - 5f, m_StartPos.z) ,m_DeltaTime);
		if (m_DeltaTime >= 1f)
		{
			m_DeltaTime = 0f;
			m_WaitAnimationFlag = false;
			m_StartPos = transform.localPosition;
		}
	}

	void InAnimation()
	{
		if (m_DeltaTime > 0.1f)
		{
			m_AddTime *= 1.3f;
		}

		if (m_AddTime > m_AddTimeLimit)
		{
			m_AddTime = m_AddTimeLimit;
		}

		// Each frame adds Time.deltaTime times 0.8 plus the bonus. At 60 fps with the capped bonus
		// of 0.02, that is about 0.033 per frame, so progress goes from 1 to 2 in about 30 frames.
		m_DeltaTime += Time.deltaTime * 0.8f + m_AddTime;
		transform.localPosition = Vector3.Slerp(m_StartPos,m_GoalPos,m_DeltaTime);
		
		m_ThisSprite.scale = Vector2.Lerp(m_DefaultScale,m_GoalScale,m_DeltaTime);
		
		if(m_DeltaTime > 1f && !m_DisableFlag)
		{
			m_DisableFlag = true;
			GetComponent<exSprite>().color = Color.clear;

			string animeName = "StrageIconShake";
			var animeSate = transform.parent.animation[animeName];
			if (animeSate != null)
			{
				transform.parent.animation.Play(animeName);
			}

			SoundManager.GetInstance().Play(SoundManager.SE.BarnEnter, -1);
			
		}
		else if(m_DeltaTime >  2f )
		{
			m_DeltaTime = 0f;
			if (m_OnFinish != null)
			{
				m_OnFinish(m_Item);
			}
			Destroy(gameObject);
		}
	}
}
