/*
 * Grows one fruit tree from seedling to flowers to fruit, judged by the time elapsed since
 * m_PlantTime, and swaps the tree, leaf, shadow and fruit sprites at each step. Start rebuilds the
 * look from the saved fields m_PlantTime, m_HarvestCount and m_RemainingFruits. Update then runs
 * Growth while m_GrowFlag is set, and while the state is FINISH it plays a random star effect.
 * SetGrowStart begins a cycle and SetFinish ends it. CheckFruit counts a harvest once every fruit
 * is gone, and the third harvest kills the tree. A static map from grow item to the set of growing
 * trees feeds CatController.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreeManager : MonoBehaviour {

	public enum TreeState
	{
		NONE	= -1,
		Step1	= 0,
		Step2	= 1,
		Step3	= 2,
		FINISH	= 3,
		
		WAIT,
		DIE,
	};

	//生育度
	//0：バナナ
	//1：リンゴ
	//2：カカオ
	//3：ヤシ
	//4：洋梨
	public TreeState m_State;
	/// <summary>
	/// Indexes the four shadow tables of five entries each, so it must be 0 to 4;
	/// SendSkipTimeActionLog maps the same values to tree item names.
	/// </summary>
	public int m_TreeId;

	//タイマー系変数	
	bool	m_CountDownStartFlag;
	float	m_DeltaTime;
	public float m_GrowTime;
	public	int		m_HarvestCount;
	public int		m_GrowCount;

	public float m_DivideGrowTime;

	/// <summary>
	/// Same elapsed time as m_DeltaTime; GetRemainingTime subtracts it from m_GrowTime.
	/// </summary>
	public float		m_FixedTime;

	private bool m_GrowFlag;

	//生育度
	[EnumPropertyAttribute("ItemList")]
	public ItemListProperty	m_GrowItem;
	public bool m_FruitTouchFlag;

	private int m_StartTextureIndex;

	//フルーツ用Sprite
	public exSprite[] m_Fruits = new exSprite[8];
	
	//手前の木Sprite
	public exSprite m_ThisSprite;

	//奥の葉っぱのSprite
	public exSprite m_Root;

	//奥の木Sprite
	public exSprite m_Shadow;

	//最初のSprite
	public Texture2D m_FruitTexture;

	//開花時Sprite
	public Texture2D m_FlowerTexture;

	// event fruit texture
	public Texture2D m_EventFruitTexture;

	//objectmanager
	public ObjectManager m_ThisObjectManager;

	//textureName
	public string m_Texture1Name;
	public string m_Texture2Name;
	public string m_Texture3Name;
	public string m_RootDieTextureName;
	
	//エミッター
	public ParticleEmitter m_StarEmitter;

	//エミッター調整
	private float m_CheckAnimationTime;
	private float m_LastAnimatedTime;
	private float m_StarAnimationTime;
	private bool m_EmittionFlag;
	public float m_ParticleRate = 0.5f;	//エミッターが出るレート

	//成長状態を保存
	//生え始めた時間を保存
	public	long	m_PlantTime;
	/// <summary>
	/// One flag per fruit slot, parallel to m_Fruits (1 = fruit still on the tree). CheckFruit
	/// indexes both arrays with the same i, so their lengths must match; SetGrowStart allocates 8.
	/// </summary>
	public	int[]	m_RemainingFruits;

	// 今回の実質から生るパーリィファ二の数
	public int m_EventFruitCount = 0;

	private float[] m_BigTreeShadowScale = new float[] {
		0.03f,
		0.05f,
		0.04f,
		0.03f,
		0.03f,
	};

	private float[] m_SmallTreeShadowScale = new float[] {
		0.02f,
		0.03f,
		0.03f,
		0.03f,
		0.03f,
	};

	private Vector3[] m_BigTreeShadowPosition = new Vector3[] {
		new Vector3(0, 0, 0.02f),
		new Vector3(0, -0.8f, 0.02f),
		new Vector3(0, -0.4f, 0.02f),
		new Vector3(0, 0, 0.02f),
		new Vector3(0, 0, 0.02f),
	};

	private Vector3[] m_SmallTreeShadowPosition = new Vector3[] {
		new Vector3(0, 0.27f, 0.02f),
		new Vector3(0, -0.1f, 0.02f),
		new Vector3(0, 0, 0.02f),
		new Vector3(0, 0.27f, 0.02f),
		new Vector3(0, 0.27f, 0.02f),
	};

	public GameObject	m_PearFunassyiPrefab;

	////////////////////////////////////////////////////////////////

	// for CatController.TreeGrow
	private static Dictionary<ItemList, HashSet<TreeManager>> item2growingTreeSet = new Dictionary<ItemList, HashSet<TreeManager>>();
	
	//////////////////////////////////////////

	void Start () {
		ItemListParam itemList = GameController.sInstance.m_ItemList;

		// A positive plant time means a cycle is in progress. SetFinish stores -1 and CheckFruit
		// stores 0, so those trees fall through to the branches below.
		if (0 < m_PlantTime)
		{
			//生えきっていないので待機中
			m_GrowTime		= itemList.Param[m_GrowItem].WaitTime;
			
			if (0 == m_HarvestCount)
			{
				SetTreeLooksSmall();
			}
			else
			{
				SetTreeLooksBig();
			}

			// Restarting the count at 1 means Growth next compares the elapsed time against the
			// first threshold.
			m_GrowCount	= 1;

			m_GrowFlag = true;
		}
		else if ((0 == m_HarvestCount) && (0 == m_PlantTime))
		{
			//木の苗の状態
			SetTreeLooksSmall();
			m_State = TreeState.WAIT;
		}
		else if (3 == m_HarvestCount)
		{
			//枯れた木
			SetTreeLooksDie();
			m_State = TreeState.DIE;
		}
		else
		{
			//生えきった木
			SetTreeLooksBig();
			m_State	= TreeState.WAIT;
			SetFruits();
		}
	}
	
	//////////////////////////////////////////
	
	void Update ()
	{
		if (m_GrowFlag)
		{
			Growth();
		}
		
		if (TreeState.FINISH == m_State)
		{
			//木全体のアニメーション
			Animate();
		}
		
		if (m_EmittionFlag)
		{
			//エミッター終了のタイマー処理
			EmitterTimer();
		}
	}
	
	//////////////////////////////////////////
	
	public void Growth() 
	{
		m_DeltaTime		= GameController.GetDiffTime(m_PlantTime);
		m_FixedTime		= GameController.GetDiffTime(m_PlantTime);

		// A negative elapsed time (clock earlier than the stored plant time) restarts the timer
		// from now.
		if (0 > m_DeltaTime)
		{
			m_PlantTime = GameController.GetNowTime();
		}
		
		// The first cycle splits m_GrowTime into thirds and regrowth splits it into halves.
		// Example with m_GrowTime 90 and m_GrowCount 1: after more than 30 the count becomes 2
		// (big tree), after more than 60 it becomes 3 (flowers), and after more than 90 it becomes
		// 4 (fruit, then SetFinish).
		if (0 == m_HarvestCount)
		{
			if (m_DeltaTime > (m_GrowTime / 3) * m_GrowCount)
			{
				m_GrowCount++;

				switch( m_GrowCount )
				{
					case 1:
						m_State	= TreeState.Step1;

						break;
					case 2:
						m_State	= TreeState.Step2;

						SetTreeLooksBig();

						break;
					case 3:
						m_State	= TreeState.Step3;

						//木のSpriteを変更
						if(m_FlowerTexture != null){
							//花が満開があれば
							for(int i = 0; i<m_Fruits.Length; i++){
								m_Fruits[i].gameObject.SetActive(true);
								BoxCollider collider = m_Fruits[i].GetComponent<BoxCollider>();
								if(collider != null){
									collider.enabled = false;
								}
								m_Fruits[i].SetSprite(m_Fruits[i].atlas, m_Fruits[i].atlas.GetIndexByName(m_FlowerTexture.name));
							}			
						}	
						else{
							//花が満開がなければ、色変更して、満開な感じを見せる
							for(int i = 0; i<m_Fruits.Length; i++){
								m_Fruits[i].gameObject.SetActive(true);
								BoxCollider collider = m_Fruits[i].GetComponent<BoxCollider>();
								if(collider != null){
									collider.enabled = false;
								}
								m_Fruits[i].color = new Color(0.5f, 0.91f, 0.45f, 1.0f);
							}		
						}
						
						break;
					case 4:
						if(m_FruitTexture != null){
							int countFunassyi = 0;
							for(int i = 0; i<m_Fruits.Length; i++){
								BoxCollider collider = m_Fruits[i].GetComponent<BoxCollider>();
								if(collider != null){
									collider.enabled = true;
								}
								// Only the first m_EventFruitCount slots get the event texture,
								// and only while the event is on and the player is not on a
								// friend's island.
								if (countFunassyi < m_EventFruitCount && EventController.IsFunassyiPearEventEnable() && ! FriendIslandController.In())
								{
									SpriteUtility.SetSpriteFromName(m_Fruits[i], m_EventFruitTexture.name, ItemMaterialType.Default);
									countFunassyi++;
								}
								else
								{
									m_Fruits[i].SetSprite(m_Fruits[i].atlas, m_Fruits[i].atlas.GetIndexByName(m_FruitTexture.name));
								}
							}			
							SetFinish();
						}
						else{
							//花が満開がないときに
							for(int i = 0; i<m_Fruits.Length; i++){
								BoxCollider collider = m_Fruits[i].GetComponent<BoxCollider>();
								if(collider != null){
									collider.enabled = true;
								}
								m_Fruits[i].color = Color.white;
							}		
							SetFinish();
						}
						break;
				}
			}
		}
		else
		{
			// Regrowth example with m_GrowTime 90 and m_GrowCount 1 (as set by CheckFruit or
			// Start): after more than 45 the count becomes 2 (flowers), and after more than 90 it
			// becomes 3 (fruit, then SetFinish). Case 1 runs only if the count starts at 0.
			if (m_DeltaTime > (m_GrowTime / 2) * m_GrowCount)
			{
				m_GrowCount++;

				switch( m_GrowCount )
				{
					case 1:
						m_State = TreeState.Step2;

						m_ThisSprite.collisionHelper.autoResizeCollision = true;
						
						m_ThisSprite.SetSprite(m_ThisSprite.atlas, m_ThisSprite.atlas.GetIndexByName( m_Texture2Name ));

						m_Root.gameObject.SetActive(true);

						// 影の大きさを変える
						m_Shadow.scale = new Vector2(m_BigTreeShadowScale[m_TreeId], m_BigTreeShadowScale[m_TreeId]);

						// 影の位置を変える
						m_Shadow.transform.localPosition = m_BigTreeShadowPosition[m_TreeId];

						break;
					case 2:
						m_State	= TreeState.Step3;
						
						//木のSpriteを変更
						if(m_FlowerTexture != null){
							//花が満開があれば
							for(int i = 0; i<m_Fruits.Length; i++){
								m_Fruits[i].gameObject.SetActive(true);
								BoxCollider collider = m_Fruits[i].GetComponent<BoxCollider>();
								if(collider != null){
									collider.enabled = false;
								}
								m_Fruits[i].SetSprite(m_Fruits[i].atlas, m_Fruits[i].atlas.GetIndexByName(m_FlowerTexture.name));
							}			
						}	
						else{
							//花が満開がなければ、色変更して、満開な感じを見せる
							for(int i = 0; i<m_Fruits.Length; i++){
								m_Fruits[i].gameObject.SetActive(true);
								BoxCollider collider = m_Fruits[i].GetComponent<BoxCollider>();
								if(collider != null){
									collider.enabled = false;
								}
								m_Fruits[i].color = new Color(0.5f, 0.91f, 0.45f, 1.0f);
							}							
						}
						
						break;
					case 3:
						if(m_FruitTexture != null){
							int countFunassyi = 0;
							for(int i = 0; i<m_Fruits.Length; i++){
								BoxCollider collider = m_Fruits[i].GetComponent<BoxCollider>();
								if(collider != null){
									collider.enabled = true;
								}
								if (countFunassyi < m_EventFruitCount && EventController.IsFunassyiPearEventEnable() && ! FriendIslandController.In())
								{
									SpriteUtility.SetSpriteFromName(m_Fruits[i], m_EventFruitTexture.name, ItemMaterialType.Default);
									countFunassyi++;
								}
								else
								{
									m_Fruits[i].SetSprite(m_Fruits[i].atlas, m_Fruits[i].atlas.GetIndexByName(m_FruitTexture.name));
								}
							}			
							SetFinish();
						}
						else{
							for(int i = 0; i<m_Fruits.Length; i++){
								BoxCollider collider = m_Fruits[i].GetComponent<BoxCollider>();
								if(collider != null){
									collider.enabled = true;
								}
								m_Fruits[i].color = Color.white;
							}		
							SetFinish();
						}
						break;
				}
			}
			
		}
	}
	
	//////////////////////////////////////////
	
	public void SkipTime()
	{
		// Only a tree in the middle of a cycle can be skipped.
		if (!m_GrowFlag)
		{
			return;
		}
		
		ItemListParam itemList = GameController.sInstance.m_ItemList;

		// Backdates the plant time by WaitTime seconds in 100 ns ticks. With m_GrowTime 0 every
		// threshold becomes 0, so each later Growth call advances one step while the elapsed time
		// is positive.
		m_PlantTime = GameController.GetNowTime() - ((long)itemList.Param[m_GrowItem].WaitTime * 10000000);
		m_GrowTime	= 0;
		m_FixedTime	= 0;
	}
	
	public void SkipTimeAll()
	{
		// Skips every tree in the tree box whose grow item has the same name as this one.
		foreach (Transform tr in GameController.sInstance.m_ValuableTreeBox.transform)
		{
			TreeManager treeManager = tr.GetComponent<TreeManager>();
			if (null == treeManager)
			{
				continue;
			}
			
			if (treeManager.m_GrowItem.ToString() == this.m_GrowItem.ToString())
			{
				treeManager.SkipTime();
			}
		}
	}

	// スキンコイン使用のログは事前に戻せなくなるため
	// スキンコインを使用した際にログを送る
	// ここがスキップタイムボタンが押される場合処理が呼ばれる
	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
	{
		// 成長中のフルーツの数
		int prodItemCount = 0;
		
		// 成長中の木の数を計算
		if (isSkipAll)
		{
			// Counts trees of the same grow item that still have time left; trees that are already
			// finished or waiting report 0 and are not counted.
			foreach (Transform tr in GameController.sInstance.m_ValuableTreeBox.transform)
			{
				TreeManager treeManager = tr.GetComponent<TreeManager>();
				if (null == treeManager)
				{
					continue;
				}
				
				if (this.m_GrowItem.ToString() == treeManager.m_GrowItem.ToString())
				{
					//残り時間が0の場合は成長を完了しているので、カウントしない
					int remainTime = treeManager.GetRemainingTime();

					if(remainTime > 0){
						prodItemCount++;
					}
				}
			}
		}
		else
		{
			prodItemCount = 1;
		}
		
		string skipItem	= this.m_GrowItem.ToString();
		string prodTarget = string.Empty;
		
		// An id outside 0 to 4 leaves the target as an empty string.
		switch (this.m_TreeId)
		{
		case 0:
			prodTarget = ItemList.BANANATREE.ToString();
			break;
			
		case 1:
			prodTarget = ItemList.APPLETREE.ToString();
			break;
			
		case 2:
			prodTarget = ItemList.CACAOTREE.ToString();
			break;
			
		case 3:
			prodTarget = ItemList.COCONUTTREE.ToString();
			break;
			
		case 4:
			prodTarget = ItemList.PEARTREE.ToString();
			break;
		}
		
		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_fruit.ToString(), skipItem, prodTarget, prodItemCount, useRuby);
	}
	
	// 成長完了までの残り時間を取得する
	public int GetRemainingTime()
	{
		// Time is reported only in Step1 to Step3. Example: m_GrowTime 90 and m_FixedTime 30.4
		// give (int)59.6 = 59.
		if ((TreeState.NONE != m_State) && (TreeState.WAIT != m_State) && (TreeState.DIE != m_State) && (TreeState.FINISH != m_State))
		{
			int time = (int)(m_GrowTime - m_FixedTime);
			return time;
		}
		return 0;
	}

	//////////////////////////////////////////	
	public void SetGrowStart()
	{
		m_State		= TreeState.Step1;

		m_GrowFlag	= true;

		ItemListParam itemList = GameController.sInstance.m_ItemList;

		m_GrowTime		= itemList.Param[m_GrowItem].WaitTime;

		m_PlantTime		= GameController.GetNowTime();
		
		// Clears the fruit flags for the new cycle; SetFinish and CheckFruit depend on this array
		// existing.
		m_RemainingFruits = new int[8];

		// event fruit
		if ((m_EventFruitTexture != null) && EventController.IsFunassyiPearEventEnable())
		{
			// The number of event fruits is drawn once per cycle, before any fruit appears.
			Pair<ItemList, int> lotResult = FunassyiSettings.I.LotPearTreeBearPearFunassyi();
			m_EventFruitCount = lotResult.Value;
		}
		
		TutorialController.OnTreeGrowStart(this);
		_OnGrowStart();
	}
	
	//////////////////////////////////////////	
	
	public void SetFinish()
	{
		m_State			= TreeState.FINISH;
		m_GrowFlag		= false;
		m_FixedTime		= 0;
		m_DeltaTime		= 0;
		
		UIController.GetDialog<UseRubyDialog>("DialogUseRuby").m_FinishTimerFlag = true;
		
		// -1 marks a finished tree: Start sends it to the full-grown branch and Growth is not run
		// again.
		m_PlantTime		= -1;
		
		for (int i = 0; i < m_RemainingFruits.Length; i++)
		{
			// Every slot is marked as holding fruit, matching the fruits just shown by Growth.
			m_RemainingFruits[i] = 1;
		}

		_OnFinishedGrowth();
		TutorialController.OnGrowth(this);
	}
	
	//////////////////////////////////////////	
	
	public void SetWait()
	{
		m_State = TreeState.WAIT;
	}
	
	//////////////////////////////////////////

	public void CheckFruit()
	{
		int activeFruitCount	= 0;
		m_FruitTouchFlag		= true;

		// Records which fruits are still visible so that Start can restore them later.
		for (int i = 0; i < m_Fruits.Length; i++)
		{
			if (m_Fruits[i].gameObject.activeSelf)
			{
				activeFruitCount ++;
				m_RemainingFruits[i] = 1;
			}
			else
			{
				m_RemainingFruits[i] = 0;
			}
		}
		
		// Only when the last fruit is gone does a harvest count; the tree then either dies or
		// waits for regrowth.
		if (0 == activeFruitCount)
		{
			for (int i = 0; i < m_RemainingFruits.Length; i++)
			{
				m_RemainingFruits[i] = 0;
			}

			m_HarvestCount ++;

			if (3 == m_HarvestCount)
			{
				//木が枯れる
				SetTreeLooksDie();

				m_State = TreeState.DIE;

				return;
			}
			else
			{
				//果実を消して
				for (int i = 0; i < m_Fruits.Length; i++)
				{
					m_Fruits[i].gameObject.SetActive(false);
				}

				ItemListParam itemList = GameController.sInstance.m_ItemList;
				m_GrowTime		= itemList.Param[m_GrowItem].WaitTime;

				m_State		= TreeState.WAIT;
				// Plant time 0 with m_HarvestCount above 0 leads Start to the full-grown branch
				// with no fruit, until SetGrowStart runs again.
				m_PlantTime	= 0;
				m_GrowCount = 1;
			}
		}
	}
	
	//////////////////////////////////////////	

	public void Animate()
	{
		m_CheckAnimationTime += Time.deltaTime;
		
		// Rolls once per even whole second of accumulated time. m_LastAnimatedTime starts at 0, so
		// second 0 is skipped and the first roll is at 2. With m_ParticleRate 0.5, about half of
		// these rolls start the stars.
		if (((int)m_CheckAnimationTime % 2 == 0) && (m_LastAnimatedTime != (int)m_CheckAnimationTime))
		{
			//2秒ごとに可能性
			m_LastAnimatedTime = (int)m_CheckAnimationTime;
			
			float animationCheck = Random.value;
			
			if (animationCheck < m_ParticleRate)
			{
				m_EmittionFlag			= true;
				m_StarEmitter.emit		= true;
				m_StarEmitter.gameObject.SetActive(true);
			}
		}
	}
	
	//////////////////////////////////////////	
	
	public void EmitterTimer()
	{
		m_StarAnimationTime	+= Time.deltaTime;

		// The emitter emits for 3 seconds, and its object is hidden and the timer reset at 5
		// seconds.
		if ((3f <= m_StarAnimationTime) && (m_StarEmitter.emit))
		{
			m_StarEmitter.emit = false;
		}
		else if (5f <= m_StarAnimationTime)
		{
			m_EmittionFlag			= false;
			m_StarAnimationTime		= 0;
			m_StarEmitter.gameObject.SetActive(false);
		}
	}

	//////////////////////////////////////////

	private void SetTreeLooksSmall()
	{
		m_Root.gameObject.SetActive(false);

		// 影の大きさを変える
		m_Shadow.scale = new Vector2(m_SmallTreeShadowScale[m_TreeId], m_SmallTreeShadowScale[m_TreeId]);
		
		// 影の位置を変える
		m_Shadow.transform.localPosition = m_SmallTreeShadowPosition[m_TreeId];
		
		m_ThisSprite.SetSprite(m_ThisSprite.atlas, m_ThisSprite.atlas.GetIndexByName( m_Texture1Name ));
		
		for(int i = 0; i<m_Fruits.Length; i++){
			m_Fruits[i].gameObject.SetActive(false);
		}
	}

	//////////////////////////////////////////	

	private void SetTreeLooksBig()
	{
		m_Root.gameObject.SetActive(true);
		
		// 影の大きさを変える
		m_Shadow.scale = new Vector2(m_BigTreeShadowScale[m_TreeId], m_BigTreeShadowScale[m_TreeId]);
		
		// 影の位置を変える
		m_Shadow.transform.localPosition = m_BigTreeShadowPosition[m_TreeId];
		
		m_ThisSprite.SetSprite(m_ThisSprite.atlas, m_ThisSprite.atlas.GetIndexByName( m_Texture2Name ));
		
		for(int i = 0; i<m_Fruits.Length; i++){
			m_Fruits[i].gameObject.SetActive(false);
		}
	}

	//////////////////////////////////////////	

	private void SetTreeLooksDie()
	{
		// A dead tree shows the withered leaf sprite and the dead trunk, and hides the shadow and
		// all fruit.
		m_Root.gameObject.SetActive(true);
		m_Root.SetSprite(m_Root.atlas, m_Root.atlas.GetIndexByName( m_RootDieTextureName ));
		m_ThisSprite.SetSprite(m_ThisSprite.atlas, m_ThisSprite.atlas.GetIndexByName( m_Texture3Name ));
		m_Shadow.gameObject.SetActive(false);
		
		for(int i = 0; i<m_Fruits.Length; i++){
			m_Fruits[i].gameObject.SetActive(false);
		}
	}

	//////////////////////////////////////////	

	private void SetFruits()
	{
		// Any remaining fruit puts the tree in FINISH so that Update animates it; if none remain,
		// the state set by Start is kept.
		for(int i = 0; i<m_RemainingFruits.Length; i++){
			if (m_RemainingFruits[i] == 1){
				m_Fruits[i].gameObject.SetActive(true);
				m_State = TreeState.FINISH;
			}
		}
		
		if(m_FruitTexture != null){
			int countFunassyi = 0;
			for(int i = 0; i<m_Fruits.Length; i++){
				BoxCollider collider = m_Fruits[i].GetComponent<BoxCollider>();
				if(collider != null){
					collider.enabled = true;
				}
				// Unlike Growth, this path does not check whether the event is on; it uses the
				// stored m_EventFruitCount and only counts visible fruit.
				if (countFunassyi < m_EventFruitCount && m_Fruits[i].gameObject.activeSelf && ! FriendIslandController.In())
				{
					SpriteUtility.SetSpriteFromName(m_Fruits[i], m_EventFruitTexture.name, ItemMaterialType.Default);
					countFunassyi++;
				}
				else
				{
					m_Fruits[i].SetSprite(m_Fruits[i].atlas, m_Fruits[i].atlas.GetIndexByName(m_FruitTexture.name));
				}
			}
		}
	}

	//////////////////////////////////////////

	public static void ResetStaticValues()
	{
		// Clears the static map, which otherwise keeps its entries for as long as the process
		// runs.
		item2growingTreeSet.Clear();
	}

	private void _OnGrowStart()
	{
		_OnGrowStart(this);
	}

	private static void _RegisterTreeManager(TreeManager field)
	{
		ItemList itemType = field.m_GrowItem;
		HashSet<TreeManager> growingTreeSet;
		// Creates the set for an item type on first use; adding a tree that is already in the set
		// has no effect.
		if (! item2growingTreeSet.TryGetValue(itemType, out growingTreeSet))
		{
			growingTreeSet = new HashSet<TreeManager>();
			item2growingTreeSet.Add(itemType, growingTreeSet);
		}
		
		growingTreeSet.Add(field);
	}

	private static void _OnGrowStart(TreeManager tree)
	{
		_RegisterTreeManager(tree);
		// Tells CatController where the tree is and what it grows.
		CatController.TreeGrow(tree.transform.localPosition, tree.m_GrowItem);
	}
	
	public static void ReloadTreeList()
	{
		HashSet<ItemList> registeredItemTypeSet = new HashSet<ItemList>();  // result
		foreach (Transform tr in GameController.sInstance.m_ValuableTreeBox.transform)
		{
			TreeManager treeManager = tr.GetComponent<TreeManager>();
			if (null == treeManager)
			{
				continue;
			}

			ItemListParam itemList = GameController.sInstance.m_ItemList;
			// Re-registers only trees whose elapsed time is still below the item's WaitTime.
			if (GameController.GetDiffTime(treeManager.m_PlantTime) < itemList.Param[treeManager.m_GrowItem].WaitTime)
			{
				_RegisterTreeManager(treeManager);
				registeredItemTypeSet.Add(treeManager.m_GrowItem);
			}
		}

		// 取殻島ならスキップ
		if (! FriendIslandController.In())
		{
			foreach (ItemList itemType in registeredItemTypeSet)
			{
				CatController.ResumeTreeGrow(itemType);
			}
		}
	}

	private void _OnFinishedGrowth()
	{
		ItemList itemType = m_GrowItem;
		HashSet<TreeManager> growingTreeSet;
		if (! item2growingTreeSet.TryGetValue(itemType, out growingTreeSet))
		{
			// Nothing to remove if no tree of this item was ever registered.
			return;
		}

		growingTreeSet.Remove(this);
	}

	public static HashSet<TreeManager> GetGrowingTree(ItemList type)
	{
		HashSet<TreeManager> growingTreeSet;
		// Returns null for an item type that was never registered; a registered type may return an
		// empty set.
		if (! item2growingTreeSet.TryGetValue(type, out growingTreeSet))
		{
			return null;
		}
		return growingTreeSet;
	}
}
