/*
 * Harvests one fruit. FruitCut runs only if the grown item is added to the player's stock. It
 * shows a count-up icon where the fruit sits on screen and awards experience through the fruit's
 * first experience star. A pear with the special texture also grants an event item, plays its
 * pickup animation and lowers the parent tree's event fruit count. The fruit then hides itself and
 * reports the harvest to the tutorial.
 */
using UnityEngine;
using System;
using System.Collections;

//------------------------------------------------------------------------
// フルーツ管理処理
//------------------------------------------------------------------------
public class FruitManager : MonoBehaviour
{
	[EnumProperty("ItemList")]
	public ItemListProperty m_GrowItem;

	public GameObject m_GetItem;

	// 梨イベントアイテム
	public PearFunassyi m_PearFunassyiPrefab;

	private TreeManager tree;

	// スタート時処理
	private void Start()
	{
		// Caches the parent tree, whose event fruit counter is decremented when a special pear is
		// cut.
		tree = transform.parent.GetComponent<TreeManager>();
	}

	// アップデート時処理
	private void Update()
	{
	}

	// 果実採取処理
	public void FruitCut()
	{
		// When adding the item fails, nothing else happens and the fruit stays active.
		if (PlayerController.AddItemCount((ItemList)m_GrowItem, 1))
		{
			ItemListParam ItemParam = GameController.sInstance.m_ItemList;

			// CountUp表示
			GameObject countup = (GameObject)Instantiate(m_GetItem);
			countup.transform.parent = UIController.sInstance.m_ShutterIcon;
			// Maps the fruit's world position to the screen through the main camera, then back
			// into the UI camera's space at depth 0, and the next line fixes its local z at 1.
			Vector3 pos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(transform.position);
			countup.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0.0f));
			countup.transform.localPosition = new Vector3(countup.transform.localPosition.x, countup.transform.localPosition.y, 1f);
			countup.GetComponent<UIGetItemAnimation>().SetItemSprite((ItemList)m_GrowItem);

			// ExpのUI表示を変更
			Transform lastExp = transform.FindChild("ExpStar_0");	// 固定していないので、一番最初のものを指す
			// Experience is granted only when an ExpStar_0 child exists, using the grown item's
			// ExperiencePoint.
			if (lastExp != null)
			{
				lastExp.GetComponent<ExperienceStar>().m_GrowItem = m_GrowItem;
				lastExp.GetComponent<ExperienceStar>().SetUIStar();

				// ExPをプレイヤーに加算
				PlayerController.AddExperience(ItemParam.Param[(int)m_GrowItem].ExperiencePoint);
			}

			// ナッシー追加
			if(GetComponent<exSprite>().textureName == "pear_fruit_hunassyi") {
				// One pear is added to both the event item count and its running total.
				Pair<ItemList, int> item = new Pair<ItemList, int>(
					ItemList.PEARFUNASSYI, 1);
				PlayerController.AddItemCount(item.Key, item.Value);
				PlayerController.AddItemCount(ItemList.PEARFUNASSYITOTAL, item.Value);
				StartCoroutine(_AutoGetPearAnimation(item));

				// ナッシー残個数減らす
				tree.m_EventFruitCount--;
			}

			GetComponent<BoxCollider>().enabled = false;
			gameObject.SetActive(false);

			#region tutorial
			// チュートリアル進捗
			TutorialController.OnFruitCut((ItemList)m_GrowItem);
			#endregion

		}
	}

	/// <summary>
	/// Spawns pear.Value pickups 0.2 seconds apart; each one plays Funassyi01 when Random.value
	/// exceeds 0.9, which is about one time in ten, and Funassyi09 otherwise.
	/// </summary>
	IEnumerator _AutoGetPearAnimation(Pair<ItemList, int> pear)
	{
		for(int i = 0; i < pear.Value; i++)
		{
			PearFunassyi pf = (PearFunassyi)Instantiate(m_PearFunassyiPrefab);
			if(UnityEngine.Random.value > 0.9f)
			{
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Funassyi01, -1);
			} else
			{
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Funassyi09, -1);
			}
			pf.transform.parent = GameController.sInstance.m_DropEventItemBox.transform;
			pf.transform.position = transform.position;
			pf.transform.localScale = Vector3.one;
			pf.gameObject.SetActive(true);
			pf.SetItem(pear.Key, pear.Value);
			pf.StartToShutterAnimation(pear);
			yield return new WaitForSeconds(0.2f);
		}
		yield return null;
	}
}
