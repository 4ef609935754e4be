/*
 * Two MonoBehaviours drive the seeding tutorial animations step by step: Action_Start hides every
 * piece, and each Action_N reveals the next piece and plays its sound effect. SeedTutorial opens a
 * shutter and shows a wheat hand, while SeedTutorial2 opens a popup and enlarges an icon. In both,
 * Action_2 to Action_5 show m_Texture[0] to m_Texture[3] with a seeding sound, so m_Texture needs
 * at least four entries.
 */
using UnityEngine;

public class SeedTutorial : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Deactivates all textures and the shutter, wheat hand and focus, so the later actions reveal
	/// them one at a time.
	/// </summary>
	public void Action_Start()
	{
		for (int i = 0; i < this.m_Texture.Length; i++)
		{
			this.m_Texture[i].SetActive(false);
		}
		this.m_Shutter.SetActive(false);
		this.m_handWheat.SetActive(false);
		this.m_Focus.gameObject.SetActive(false);
	}

	public void Action_0()
	{
		this.m_Shutter.SetActive(true);
		this.m_Shutter.animation.Play("TutorialShutterOpen");
		SoundManager.GetInstance().Play(SoundManager.SE.BarnEnter, -1);
		SoundManager.GetInstance().Play(SoundManager.SE.PatchTap, -1);
	}

	public void Action_1()
	{
		this.m_handWheat.SetActive(true);
		SoundManager.GetInstance().Play(SoundManager.SE.PopUpTap, -1);
	}

	public void Action_2()
	{
		this.m_Texture[0].SetActive(true);
		SoundManager.GetInstance().Play(SoundManager.SE.Seeding, -1);
	}

	public void Action_3()
	{
		this.m_Texture[1].SetActive(true);
		SoundManager.GetInstance().Play(SoundManager.SE.Seeding, -1);
	}

	public void Action_4()
	{
		this.m_Texture[2].SetActive(true);
		SoundManager.GetInstance().Play(SoundManager.SE.Seeding, -1);
	}

	public void Action_5()
	{
		this.m_Texture[3].SetActive(true);
		SoundManager.GetInstance().Play(SoundManager.SE.Seeding, -1);
	}

	public Transform[] m_Filed;

	public GameObject[] m_Texture;

	public GameObject m_Shutter;

	public GameObject m_Focus;

	public GameObject m_handWheat;
}

public class SeedTutorial2 : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Hides the textures, popup and focus, and resets the icon to sprite scale 2 at local position
	/// (-220, 100, -1); Action_1 later raises the scale to 2.5.
	/// </summary>
	public void Action_Start()
	{
		for (int i = 0; i < this.m_Texture.Length; i++)
		{
			this.m_Texture[i].SetActive(false);
		}
		this.m_PopUp.SetActive(false);
		// The scale is changed only when the icon carries an exSprite.
		exSprite component = this.m_Icon.GetComponent<exSprite>();
		if (component != null)
		{
			component.scale = new Vector2(2f, 2f);
		}
		this.m_Icon.transform.localPosition = new Vector3(-220f, 100f, -1f);
		this.m_Focus.gameObject.SetActive(false);
	}

	public void Action_0()
	{
		this.m_PopUp.SetActive(true);
		this.m_PopUp.animation.Play("TutorialOpenPopUp");
		SoundManager.GetInstance().Play(SoundManager.SE.PatchTap, -1);
	}

	public void Action_1()
	{
		exSprite component = this.m_Icon.GetComponent<exSprite>();
		if (component != null)
		{
			component.scale = new Vector2(2.5f, 2.5f);
		}
		this.m_Icon.animation.Play("TutorialCorn");
		SoundManager.GetInstance().Play(SoundManager.SE.PopUpTap, -1);
	}

	public void Action_2()
	{
		this.m_Texture[0].SetActive(true);
		SoundManager.GetInstance().Play(SoundManager.SE.Seeding, -1);
	}

	public void Action_3()
	{
		this.m_Texture[1].SetActive(true);
		SoundManager.GetInstance().Play(SoundManager.SE.Seeding, -1);
	}

	public void Action_4()
	{
		this.m_Texture[2].SetActive(true);
		SoundManager.GetInstance().Play(SoundManager.SE.Seeding, -1);
	}

	public void Action_5()
	{
		this.m_Texture[3].SetActive(true);
		SoundManager.GetInstance().Play(SoundManager.SE.Seeding, -1);
	}

	public Transform[] m_Filed;

	public GameObject[] m_Texture;

	public GameObject m_PopUp;

	public GameObject m_Icon;

	public GameObject m_Focus;
}
