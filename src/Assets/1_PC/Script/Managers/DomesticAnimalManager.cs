/*
 * Manages one pen of livestock. The children of m_AnimalsObject are counted, switched on one at a
 * time and queried through their AnimalManager state. Finished produce is tracked by a counter
 * that is mirrored by icon objects. Collecting produce adds the item to the player, spawns a
 * pickup effect, lights a star that grants experience, and returns one finished animal to NONE so
 * it can produce again. The animals also share a set of move points handed out by GetMovePoint,
 * which keeps a held point from being drawn twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 家畜のManager
/// </summary>
public class DomesticAnimalManager : MonoBehaviour
{
	/// <summary>
	/// 家畜Id
	/// </summary>
	public enum AnimalType
	{
		/// <summary>
		/// The enum value is used as the index into m_AnimalMax, so the order matters. BEE, at
		/// index 1, allows 6.
		/// </summary>
		CHICKEN = 0,
		BEE,
		COW,
		PIG,
	}

	/// <summary>
	/// alreadyPoint runs parallel to points and is sized in Awake. A true entry means an animal
	/// currently holds that point.
	/// </summary>
	[SerializeField] private Vector2[] points;
	private bool[] alreadyPoint;

	/// <summary>
	/// 家畜Id
	/// </summary>
	public AnimalType m_AnimalType;

	/// <summary>
	/// 家畜Id
	/// </summary>
	public int m_DomesticAnimalId;

	/// <summary>
	/// 家畜固有の動物Id
	/// </summary>
	public int m_DomesticAnimalProperId;

	/// <summary>
	/// 各家畜のMax数
	/// </summary>
	public int[] m_AnimalMax = new int[]{ 5, 6, 5, 5 };
	
	/// <summary>
	/// 鶏オブジェクト
	/// </summary>
	public GameObject m_DomesticAnimal;

	/// <summary>
	/// 鶏配置用の空オブジェクト
	/// </summary>
	public GameObject m_AnimalsObject;

	/// <summary>
	/// グロウアイテム獲得エフェクトオブジェクト
	/// </summary>
	public GameObject m_GetItem;

	/// <summary>
	/// 現在有効な鶏の数
	/// </summary>
	public int m_CurrentActiveAnimal = 0;

	/// <summary>
	/// 完成品の数
	/// </summary>
	private int m_CompletionItemCount = 0;

	[EnumProperty( "ItemList" )]
	public	ItemListProperty	m_GrowItem;

	private float 	m_LuckyExpRate = 0.1f;	// 豚が幸運を装備したときに何割増しの余得がつくか

	/// <summary>
	/// 完成品マーク
	/// </summary>
	public GameObject[] m_CompletionItem;

	/// <summary>
	/// 取得経験値を表示するオブジェクト（青星）
	/// </summary>
	public GameObject[] m_ExpStarList;

	public bool HasCompletionItem
	{
		get
		{
			// True while at least one collected produce is still waiting.
			return ( m_CompletionItemCount > 0 );
		}
	}


	public void Awake()
	{
		alreadyPoint = new bool[points.Length];
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// アニメーションの状態をチェックするメソッド
	/// </summary>
	public bool CheckAnimalState()
	{
		// Returns true as soon as one active child with an AnimalManager is idle in state NONE.
		// Children without the component are skipped.
		foreach ( Transform child in m_AnimalsObject.transform )
		{
			AnimalManager animalChild = child.GetComponent<AnimalManager>();
			if ( animalChild != null )
			{
				if ( animalChild.gameObject.activeSelf )
				{
					if ( animalChild.m_State == AnimalManager.AnimalState.NONE )
					{
						return true;
					}
				}
			}
		}

		return false;

	}

	/// <summary>
	/// 現在有効な家畜が全てアニメーションしている場合　trueを返す
	/// </summary>
	/// <returns><c>true</c>, if animal all growing was activeed, <c>false</c> otherwise.</returns>
	public bool ActiveAnimalAllGrowing()
	{
		// Only active children with an AnimalManager are counted. With no active animals both
		// counts stay 0 and the method returns true.
		int allCount = 0;
		int growCount = 0;

		foreach ( Transform child in m_AnimalsObject.transform )
		{
			AnimalManager animalChild = child.GetComponent<AnimalManager>();
			if ( animalChild != null )
			{
				if ( animalChild.gameObject.activeSelf )
				{
					++allCount;
				}
			}
			if ( animalChild != null )
			{
				if ( animalChild.gameObject.activeSelf )
				{
					if ( animalChild.m_State != AnimalManager.AnimalState.NONE )
					{
						++growCount;
					}
				}
			}
		}

		if ( allCount == growCount )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 有効な家畜の数を取得するメソッド
	/// </summary>
	public int GetActiveAnimalCount()
	{
		int activeCount = 0;

		foreach ( Transform child in m_AnimalsObject.transform )
		{
			// Every active child is counted, whether or not it has an AnimalManager.
			if ( child.gameObject.activeSelf )
			{
				++activeCount;
			}
		}

		return activeCount;
	}

	/// <summary>
	/// 現在有効な家畜の数がampAnimalMaxと等しい場合、trueを返す
	/// </summary>
	/// <returns><c>true</c>, if animal max was activeed, <c>false</c> otherwise.</returns>
	public bool IsActiveAnimalFull()
	{
		// Only an exact match counts as full. For COW, 5 active children gives true and 4 gives
		// false.
		if ( m_AnimalMax[ (int)m_AnimalType ] == GetActiveAnimalCount() )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 非アクティブ状態の家畜 int型を返す
	/// </summary>
	public int CheckCurrentNonActiveAnimal()
	{
		int nonActiveCount = 0;

		foreach ( Transform child in m_AnimalsObject.transform )
		{
			if ( ! child.gameObject.activeSelf )
			{
				++nonActiveCount;
			}
		}

		return nonActiveCount;
	}

	/// <summary>
	/// 非アクティブな家畜を一匹アクティブにして表示するメソッド
	/// </summary>
	public void ActivateAnimal()
	{
		// Only the first inactive child in hierarchy order is switched on and started; the loop
		// then stops.
		foreach ( Transform child in m_AnimalsObject.transform )
		{
			if ( ! child.gameObject.activeSelf )
			{
			   child.gameObject.SetActive( true );
			   AnimalManager animalChild = child.GetComponent<AnimalManager>();
				if ( animalChild != null )
				{
					animalChild.SetStart();
					animalChild.CreateEffect();
				}
			   break;
			}
		}
	}

	/// <summary>
	/// 家畜が全てOnの状態か調べる
	/// </summary>
	/// <returns></returns>
	public bool AllAnimalStateChack()
	{
		// Returns true only when no active animal is in state FINISH; any count above zero gives
		// false.
		int cnt = 0;
		foreach ( Transform child in m_AnimalsObject.transform )
		{
			if ( child.gameObject.activeSelf )
			{
				AnimalManager animalChild = child.GetComponent<AnimalManager>();
				if ( animalChild != null )
				{
					if ( animalChild.m_State == AnimalManager.AnimalState.FINISH )
					{
						cnt++;
					}
				}
			}
		}

		if ( cnt == 0 )
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// 家畜生産物が来るメソッド
	/// </summary>
	public void SetCompletionItem()
	{
		// グロウアイテム完成フラグをたてる
		m_CompletionItemCount++;
		// Icons are shown by index, so the counter must not exceed the number of icon objects.
		SetCompletionItemIcon();
	}

	
	/// <summary>
	/// 家畜生産物表示
	/// </summary>
	public void SetCompletionItemIcon()
	{
		for ( int i = 0; i < m_CompletionItem.Length; i ++ )
		{
			m_CompletionItem[ i ].SetActive(false);
		}
		// All icons are hidden first, then the first N are shown. A count of 2 shows icons 0 and
		// 1.
		for ( int i = 0; i < m_CompletionItemCount; i ++ )
		{
			m_CompletionItem[ i ].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 家畜生産物を獲得するメソッド
	/// </summary>
	public void GetCompletionItem()
	{
		ItemListParam __param__ = GameController.sInstance.m_ItemList;
		// Everything below runs only when the item was added, so a failed add leaves the counter
		// and animals unchanged.
		if ( PlayerController.AddItemCount ( (ItemList)m_GrowItem, 1 ) )
		{
			m_CompletionItemCount--;
			SetCompletionItemIcon();

			//獲得エフェクト生成
			GameObject __go__ = (GameObject)Instantiate( m_GetItem );
			__go__.transform.parent = UIController.sInstance.m_ShutterIcon;
			// Converts the first icon's world position to screen space with the main camera and
			// back to world space with the UI camera, so the effect appears over the icon. Its
			// local z is then forced to 1.
			Vector3 sp = GameController.sInstance.m_MainCamera.WorldToScreenPoint( m_CompletionItem[ 0 ].transform.position );
			__go__.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint ( new Vector3( sp.x, sp.y, 0.0f ) );
			__go__.transform.localPosition = new Vector3( __go__.transform.localPosition.x, __go__.transform.localPosition.y, 1.0f);
			__go__.GetComponent<UIGetItemAnimation>().SetItemSprite( (ItemList)m_GrowItem );
			
			// 星エフェクト
			for ( int i = 0; i < m_ExpStarList.Length; i ++ )
			{
				if ( ! m_ExpStarList [ i ].activeSelf )
				{
					m_ExpStarList[ i ].SetActive( true );
					m_ExpStarList[ i ].GetComponent < ExperienceStar >().m_GrowItem = m_GrowItem;
					PlayerController.AddExperience( __param__.Param[ (int)m_GrowItem ].ExperiencePoint );
					break;
				}
			}
			// 生産物完成フラグ対応の動物を解放させる処理
			foreach ( Transform child in m_AnimalsObject.transform )
			{
				AnimalManager animalChild = child.GetComponent<AnimalManager>();
				if ( animalChild != null )
				{
					if ( animalChild.m_State == AnimalManager.AnimalState.FINISH )
					{
						animalChild.m_State = AnimalManager.AnimalState.NONE;
						animalChild.m_CareTime = 0;
						break;
					}
				}
			}

			TutorialController.OnCompletionItem( (ItemList)m_GrowItem );
		}
	}

	/// <summary>
	/// 生産物の数を取得するメソッド
	/// </summary>
	/// <returns></returns>
	public int	GetCompletionItemCount()
	{
		// Counts the visible icons rather than reading the counter, so it reflects what
		// SetCompletionItemIcon last displayed.
		int cnt = 0;
		for ( int i = 0; i < m_CompletionItem.Length; i ++ )
		{
			if ( m_CompletionItem[ i ].gameObject.activeSelf )
			{
				cnt ++;
			}
		}

		return cnt;
	}

	/// <summary>
	/// サンタクロースのイベント用
	/// 残り時間の取得
	/// </summary>
	/// <returns></returns>
	public int GetRemainingTime()
	{
		int remainTime = 0;

		// Each active animal overwrites the result, so the last one in hierarchy order wins; with
		// none active the result is 0.
		foreach ( Transform child in m_AnimalsObject.transform )
		{
			AnimalManager animalChild = child.GetComponent<AnimalManager>();
			if ( animalChild != null )
			{
				if ( animalChild.gameObject.activeSelf )
				{
					remainTime = animalChild.GetRemainingTime();
				}
			}
		}

		return remainTime;
	}

	/// <summary>
	/// ポップアップを出現させるメソッド
	/// </summary>
	public void PopUpOpen()
	{
		foreach ( Transform child in m_AnimalsObject.transform )
		{
			AnimalManager animalChild = child.GetComponent<AnimalManager>();
			if ( animalChild != null )
			{
				if ( animalChild.m_State == AnimalManager.AnimalState.NONE )
				{
					// A close coroutine starts for each idle animal whose popup was hidden. Each
					// coroutine hides every popup after 5 seconds.
					if ( ! animalChild.m_PopUp.activeSelf )
					{
						StartCoroutine( PopUpClose() );
					}
					animalChild.m_PopUp.SetActive( true );
				}
			}
		}
	}

	/// <summary>
	/// 指定秒数後にポップアップを消すメソッド
	/// </summary>
	/// <returns></returns>
	public IEnumerator PopUpClose()
	{
		yield return new WaitForSeconds( 5.0f );

		foreach ( Transform child in m_AnimalsObject.transform )
		{
			AnimalManager animalChild = child.GetComponent<AnimalManager>();
			if ( animalChild != null )
			{
				animalChild.m_PopUp.SetActive( false );
			}
		}
	}

	/// <summary>
	/// チュートリアル用
	/// 動物を一匹だけアクティブにして生産状態にする
	/// </summary>
	public void FirstStartSet()
	{
		foreach ( Transform child in m_AnimalsObject.transform )
		{
			AnimalManager animalChild = child.GetComponent<AnimalManager>();
			if ( animalChild != null )
			{
				// Only the animal with id 0 is fully started here; ids 1 and 2 are just made
				// visible.
				if ( animalChild.m_ProperId == 0 )
				{
					animalChild.gameObject.SetActive( true );
					animalChild.FirstStartSet();
				}

				// ニワトリはメッセージウィンドウの後、移動を開始するのでできない
				else if ( animalChild.m_ProperId == 1 || animalChild.m_ProperId == 2 )
				{
					animalChild.gameObject.SetActive( true );
				}
			}
		}
	}

	public KeyValuePair<Vector3, int> GetMovePoint(int cur)
	{
		int rnd;

		// Redraws until it finds a free point, so at least one point must be free or the loop
		// never ends. The caller's own point is still marked taken during the draw, so the new
		// point always differs from cur. With 4 points, cur = 2 and point 0 taken, the result is 1
		// or 3, and point 2 is then freed.
		do
		{
			rnd = Random.Range(0, points.Length);
		} while (alreadyPoint[rnd]);

		if (cur >= 0)
		{
			alreadyPoint[cur] = false;
		}
		alreadyPoint[rnd] = true;

		return new KeyValuePair<Vector3, int>(points[rnd], rnd);
	}

	public void ResetMovePoint(int i)
	{
		// Frees a point without taking a new one, for an animal that stops using its point.
		alreadyPoint[i] = false;
	}
}
