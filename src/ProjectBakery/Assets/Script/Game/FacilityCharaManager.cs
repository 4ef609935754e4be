/*
 * Drives the sprite animations of a facility character, made of one main exSpriteAnimation and up
 * to five optional child animations. PlayAnimation picks clip names by facility id. For ids 3, 8
 * and 10 it also starts the PlaySecondAnimation coroutine, which switches to a follow-up clip once
 * the opening clip ends. Every frame, Update first forces each active child's current clip time to
 * match the main clip's time. It then makes sure the parent facility sprite is listed in the
 * ObjectManager's m_ObjectAllSprite collection. AllMaterialActiveOnOff shows or hides the children
 * together, and GetParentFacility exposes the facility manager reference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FacilityCharaManager : MonoBehaviour {

	/// <summary>
	/// Main animation. Its current clip time is what every child is synced to, and ids 3, 8 and 10
	/// only start their follow-up coroutine when it is set.
	/// </summary>
	public exSpriteAnimation m_ThisAnimation;
	/// <summary>
	/// Optional child animations. Every access checks for null, so unused slots may stay empty, and
	/// which slot gets which clip depends on the facility id passed to PlayAnimation.
	/// </summary>
	public exSpriteAnimation m_Material_00;
	public exSpriteAnimation m_Material_01;
	public exSpriteAnimation m_Material_02;
	public exSpriteAnimation m_Material_03;
	public exSpriteAnimation m_Material_04;

	//設備のマネージャー
	[SerializeField] private ProcessingFacilityManager m_ParentFalicity;

	//親の設備のスプライト
	[SerializeField] private exSprite m_ParentFacilitySprite;

	//全体を管理してるやつ
	[SerializeField] private ObjectManager m_ObjectManager;

	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Syncing runs before the sprite registration every frame, so children started at slightly
		// different moments are pulled back to the main clip's time each frame instead of drifting
		// apart.
		_AsyncAnimation ();

		// Registration needs all three references, and if any of them is missing this frame skips
		// it.
		if(m_ParentFacilitySprite != null &&
			m_ObjectManager != null &&
			m_ObjectManager.m_ObjectAllSprite != null)
		{
			// The Contains check stops the sprite from being added twice while this runs every
			// frame; if the sprite is ever removed from the list, a later frame adds it back.
			if(!m_ObjectManager.m_ObjectAllSprite.Contains(m_ParentFacilitySprite))
			{
				m_ObjectManager.m_ObjectAllSprite.Add(m_ParentFacilitySprite);
			}
		}
	}

	//複数いる子供達全部ののアニメーションを再生したい(複数行う可能性あり)
	public void PlayAnimation(int facilityId)
	{
		// Each case names the clips for the main animation and for the child slots it uses, and
		// slots a case does not mention keep whatever they were playing. Ids 0 and 2 play the same
		// set of clips, as do ids 8 and 10.
		switch(facilityId)
		{
		case 0:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("facility00body");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("facility00hand");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("facility00spatula");
			}
			break;

		case 1:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("bekary");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("bekaryPeel");
			}
			break;

		case 2:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("facility00body");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("facility00hand");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("facility00spatula");
			}
			break;

		case 3:
			if(m_ThisAnimation != null)
			{
				// flyerStart is the opening clip, and the coroutine waits for it to stop before
				// switching to flyer, so the coroutine is only started when the main animation
				// exists.
				m_ThisAnimation.Play("flyerStart");
				StartCoroutine(PlaySecondAnimation(facilityId));
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("flyerNetStart");
			}
			break;

		case 4:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("smoked");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("smokedFan");
			}
			break;

		case 5:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("grill");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("spatula");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("grillhand");
			}
			break;

		case 6:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("mixer");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("mixerFoot");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("mixerPedal");
			}
			break;

		case 7:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("stewpan");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("wood");
			}
			break;

		case 8:
			if(m_ThisAnimation != null)
			{
				// Uses the same two-stage pattern as id 3: iceStart, bowlStart and icehandStart
				// open, then PlaySecondAnimation moves all three to ice, bowl and icehand.
				m_ThisAnimation.Play("iceStart");
				StartCoroutine(PlaySecondAnimation(facilityId));
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("bowlStart");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("icehandStart");
			}
			break;

		case 9:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("cookingbase");
			}
			if(m_Material_00 != null)
			{
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("hand_right");
			}
			if(m_Material_02 != null)
			{
				m_Material_02.Play("knife");
			}
			if(m_Material_03 != null)
			{
			}
			if(m_Material_04 != null)
			{
			}
			break;

		case 10:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("iceStart");
				StartCoroutine(PlaySecondAnimation(facilityId));
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("bowlStart");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("icehandStart");
			}
			break;

		case 11:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("tofu_main");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("bar");
			}
			break;

		case 12:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("destroy_steamer");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("kuwa_steamer");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("firewood_back");
			}
			if(m_Material_02 != null)
			{
				m_Material_02.Play("firewood_flont");
			}
			if(m_Material_03 != null)
			{
				m_Material_03.Play("firewood_scum");
			}
			break;

		case 13:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("humMain");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("hb");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("te");
			}
			if(m_Material_02 != null)
			{
				m_Material_02.Play("hr");
			}
			break;

		case 14:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("pancake");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("kaiten");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("pancakete");
			}
			if(m_Material_02 != null)
			{
				m_Material_02.Play("pancake_hera");
			}
			break;

		case 15:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("smoothie");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("smoothie_left");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("smoothie_right");
			}
			if(m_Material_02 != null)
			{
				m_Material_02.Play("smoothieAnime");
			}
			break;

		case 16:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("lure");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("blush");
			}
			break;

		case 17:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("nyan");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("left");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("right");
			}
			if(m_Material_02 != null)
			{
				m_Material_02.Play("men");
			}
			if(m_Material_03 != null)
			{
				m_Material_03.Play("pan");
			}
			break;

		case 18:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("bbqbase");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("bbqbq");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("bbqme");
			}
			if(m_Material_02 != null)
			{
				m_Material_02.Play("bbqte");
			}
			break;
		
		case 19:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("sushi");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("tel");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("ter");
			}
			if(m_Material_02 != null)
			{
				m_Material_02.Play("net");
			}
			if(m_Material_03 != null)
			{
				m_Material_03.Play("sya");
			}
			break;

		case 20:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("sandwich");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("sandwich_cheeseBunch");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("sandwich_cheese");
			}
			if(m_Material_02 != null)
			{
				m_Material_02.Play("sandwich_handBack");
			}
			if(m_Material_03 != null)
			{
				m_Material_03.Play("sandwich_handFront");
			}
			break;

		case 21:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("oden");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("oden_chikuwa");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("oden_chopsticks");
			}
			if(m_Material_02 != null)
			{
				m_Material_02.Play("odenHandBackMask");
			}
			if(m_Material_03 != null)
			{
				m_Material_03.Play("odenHandFront");
			}
			if(m_Material_04 != null)
			{
				m_Material_04.Play("oden_eyes");
			}
			break;
			
		case 22:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("ChoclateFondueBody");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("ChoclateFondueHandBackMask");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("ChoclateFondueLegFront");
			}
			if(m_Material_02 != null)
			{
				m_Material_02.Play("ChocolateaFondueFork");
			}
			if(m_Material_03 != null)
			{
				m_Material_03.Play("ChocolateaFondueHandFront");
			}
			break;
			
		case 23:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("floristMain");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("floristFlower");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("floristArmFront");
			}
			if(m_Material_02 != null)
			{
				m_Material_02.Play("floristArmBack");
			}
			if(m_Material_03 != null)
			{
				m_Material_03.Play("floristLegFront");
			}
			break;

		case 24:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("nyan");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("left");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("right");
			}
			if(m_Material_02 != null)
			{
				m_Material_02.Play("plane");
			}
			if(m_Material_03 != null)
			{
				m_Material_03.Play("chip");
			}
			break;

		case 25:
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("cookingbase");
			}
			if(m_Material_00 != null)
			{
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("jewelry_hand_right");
			}
			if(m_Material_02 != null)
			{
				m_Material_02.Play("jewelry_hammer");
			}
			break;

		default:
			// Reached for negative ids and ids above 25, in which case nothing is played.
			Debug.LogError("!!! FacilityCharaManager. Not Set Animation !!!");
			break;
		}
	}
	
	//二つ連続でアニメーションを再生できないので、二回目以降の為のコルーチン(Yieldで再生し終わるのを待つ方式)
	public IEnumerator PlaySecondAnimation(int facilityId)
	{
		// Only ids 3, 8 and 10 have a follow-up stage, and any other id ends the coroutine at once
		// without waiting a frame.
		switch(facilityId)
		{
		case 3:
			// Yielding null resumes once per frame, so the follow-up clips start on the first
			// frame in which IsPlaying reports that flyerStart has stopped. The net clip switches
			// in that same frame, driven only by the main clip's state.
			while(m_ThisAnimation.IsPlaying("flyerStart"))
			{
				yield return null;
			}
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("flyer");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("flyerNet");
			}
			break;

		case 8:
			// Waits on the main clip alone, and the bowl and hand clips switch in the same frame
			// whatever their own state is.
			while(m_ThisAnimation.IsPlaying("iceStart"))
			{
				yield return null;
			}
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("ice");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("bowl");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("icehand");
			}
			break;

		case 10:
			// Identical to id 8, so ids 8 and 10 run the same two-stage sequence.
			while(m_ThisAnimation.IsPlaying("iceStart"))
			{
				yield return null;
			}
			if(m_ThisAnimation != null)
			{
				m_ThisAnimation.Play("ice");
			}
			if(m_Material_00 != null)
			{
				m_Material_00.Play("bowl");
			}
			if(m_Material_01 != null)
			{
				m_Material_01.Play("icehand");
			}
			break;

		default:
		break;
		}
	}
	
	//子のマテリアル全部の有効・無効を切り替え
	public void AllMaterialActiveOnOff(bool flag)
	{
		// Only the five child slots are toggled, and the main animation's object stays as it is.
		// While a child is inactive, _AsyncAnimation skips it, so it is not kept in sync until it
		// is reactivated.
		if(m_Material_00 != null)
		{
			m_Material_00.gameObject.SetActive(flag);
		}
		if(m_Material_01 != null)
		{
			m_Material_01.gameObject.SetActive(flag);
		}
		if(m_Material_02 != null)
		{
			m_Material_02.gameObject.SetActive(flag);
		}
		if(m_Material_03 != null)
		{
			m_Material_03.gameObject.SetActive(flag);
		}
		if(m_Material_04 != null)
		{
			m_Material_04.gameObject.SetActive(flag);
		}
	}
	
	//全部のアニメーションコンテナが毎回実行される時間に再生している時間に差異が出てくるので、毎度タイミング合わせ
	public void _AsyncAnimation()
	{
		// Syncing needs an active main object with a current clip; otherwise the children run on
		// their own timing this frame.
		if(m_ThisAnimation != null)
		{
			if(m_ThisAnimation.gameObject.activeSelf)
			{
				if(m_ThisAnimation.GetCurrentAnimation() != null)
				{
					exSpriteAnimation[] all = new exSpriteAnimation[5] {m_Material_00, m_Material_01, m_Material_02, m_Material_03, m_Material_04};

					// Example: if the main clip is at time 0.4 and a child's clip is at 0.38, the
					// child is set to 0.4. The time is copied even when the child's clip differs
					// from the main one, such as a child playing bowlStart while the main plays
					// iceStart.
					float thisTime = m_ThisAnimation.GetCurrentAnimation().time;

					foreach(exSpriteAnimation item in all)
					{
						if(item != null)
						{
							// Inactive children and children with no current clip are left
							// untouched.
							if(item.gameObject.activeSelf)
							{
								if(item.GetCurrentAnimation() != null)
								{
									item.GetCurrentAnimation().time = thisTime;
								}
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the serialized facility manager reference, which is null if it was never assigned.
	/// </summary>
	public ProcessingFacilityManager GetParentFacility(){
		return m_ParentFalicity;
	}
};
