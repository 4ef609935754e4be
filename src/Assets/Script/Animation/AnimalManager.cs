/*
 * Holds one animal's feeding and growth state and the timers around it. CheckType feeds an idle
 * animal its matching crop, uses up one item and stamps m_CareTime. While m_GrowFlag is set,
 * Update calls Growth, which compares the time since m_CareTime with the grow item's WaitTime and
 * moves the state to FINISH. AnimalAction on the same object reads m_State to choose its
 * animation. SkipTime and SkipTimeAll move m_CareTime back, and a star emitter is switched on and
 * off by its own timers.
 */
using System;
using UnityEngine;

public class AnimalManager : MonoBehaviour 
{
    public enum AnimalType
    {
        CHICKEN,
        BEE,
        COW,
        PIG,
    }
    public enum AnimalState
    {
        /// <summary>
        /// NONE means not fed, GROWING counts toward GrowTime, and FINISH means the product is
        /// ready.
        /// </summary>
        NONE      = -1,
        GROWING,
        FINISH,
    }

    public AnimalState m_State;
    public AnimalType m_AnimalType;
    private int m_SpriteIndex;
    /// <summary>
    /// Set while growth is being timed; Update calls Growth only while it is true.
    /// </summary>
    private bool m_GrowFlag;
    public Transform m_Parent;
    const float MOVE_SPEED_MAX = 0.012f;
    const float MOVE_SPEED_MIN = 0.005f;
    private float m_DeltaTime;
    /// <summary>
    /// Elapsed time since m_CareTime from the latest Growth call; GetRemainingTime reads it.
    /// </summary>
    public float m_FixedTime;
    private int m_GrowCount;

    private float m_CheckAnimationTime;
    private int m_LastAnimatedTime;
    private float m_StarAnimationTime;

    [EnumPropertyAttribute("ItemList")]
    public ItemListProperty m_GrowItem;

    private float m_LuckyExpRate = 0.1f;

    public ParticleEmitter m_StarEmitter;
    public float m_ParticleRate = 0.5f;
    private bool m_Outside;

    //落とす動物
    private GameObject m_GetItem;
    private int m_AnimalHitCount;

    //ラッキービーの時の星を飛ばす
    public GameObject[] m_ExpStarList = null;

    public GameObject m_ReserveEffect;

    //タップできる文言
    public BoxCollider m_ChildBoxCollider;

    private bool m_EmittionFlag;

    public GameObject m_PopUp;

    public int m_ProperId;

    /// <summary>
    /// Set by FirstStartSet so that Start keeps the state it prepared.
    /// </summary>
    private bool m_FirstActiveFlag;

    //飼育開始のTime 餌を与え始めたら有効
    public long m_CareTime;

	private AnimalAction m_animalAction;
	
    /// <summary>
    /// WaitTime of the item that m_GrowItem indexes in the shared item list.
    /// </summary>
    public float GrowTime
    {
        get
        {
            ItemListParam itemList = GameController.sInstance.m_ItemList;
            return itemList.Param[(int)m_GrowItem].WaitTime;
        }
    }
	
	private void Awake()
	{
		m_animalAction = GetComponent<AnimalAction>();
	}

    // Use this for initialization
    void Start ()
    {
	
        // Returning here also skips AnimalAction.SetStart, as does a parent without a
        // DomesticAnimalManager.
        if (m_FirstActiveFlag)
        {
            return;
        }

        DomesticAnimalManager domesticAnimalManager = m_Parent.GetComponent<DomesticAnimalManager>();
        if(domesticAnimalManager == null) { return; }

        //餌を与えている時のみGrowthをしてるかどうかの判定ができる
        if (m_CareTime != 0)
        {
            ItemListParam itemList = GameController.sInstance.m_ItemList;

            // A stored m_CareTime means feeding already began, so growth resumes and Growth
            // recomputes the elapsed time from it.
            m_State = AnimalState.GROWING;
            m_GrowFlag = true;
        }
        else
        {
            m_State = AnimalState.NONE;
            m_GetItem = m_Parent.GetComponent<DomesticAnimalManager>().m_GetItem;
            SetStart();
        }

		m_animalAction.SetStart();
    }
	
	// Update is called once per frame
    void Update ()
    {
        // Growth is not timed while FriendIslandController.In() is true.
        if (!FriendIslandController.In())
        {
            if (m_GrowFlag)
            {
                Growth();
            }
        }

        //パーティクルの制御
        if(m_AnimalType != AnimalType.BEE)
        {
            // Bees never run the star emitter timer here.
            if (m_EmittionFlag)
            {
                EmitterTimer();
            }
        }
    }

    /// <summary>
    /// Feeds the animal when it is idle and name is its crop: WHEAT for chickens, ASTRAGALUS for
    /// bees, CORN for cows, CARROT for pigs. It returns false only for a known crop given to the
    /// wrong animal; unknown names, and any state other than NONE, return true with no change. For
    /// example, CORN on a COW uses up one CORN and starts GROWING, while CORN on a PIG returns
    /// false.
    /// </summary>
    public bool  CheckType(string name)
    {

        if (m_State == AnimalState.NONE)
        {
            string target = "NONE";
            switch (name)
            {
                case "WHEAT":
                    target = "EGG";
                    if (m_AnimalType != AnimalType.CHICKEN) { return false; }
                    break;
                case "ASTRAGALUS":
                    target = "HONEY";
                    if (m_AnimalType != AnimalType.BEE) { return false; }
                    break;
                case "CORN":
                    target = "MILK";
                    if (m_AnimalType != AnimalType.COW) { return false; }
                    break;
                case "CARROT":
                    target = "PORK";
                    if (m_AnimalType != AnimalType.PIG) { return false; }
                    break;
                default:
                    return true;
            }
            if(target=="NONE"){ return false;}

			// The hop starts before the state changes, so AnimalAction picks up GROWING once the
			// jump ends.
			m_animalAction.Jump();

            ItemListParam itemList = GameController.sInstance.m_ItemList;
            m_State = AnimalState.GROWING;
            m_PopUp.SetActive(false);

            // The crop name is parsed as an ItemList member and its count drops by one.
            ItemList item = (ItemList)Enum.Parse(typeof(ItemList), name);
            PlayerController.AddItemCount(item, -1);
            UIController.SetAnimalItemCount(item);

            // Growth is timed from this moment.
            m_CareTime = GameController.GetNowTime();
            m_GrowFlag = true;

            TutorialController.OnFeed(this);
        }

        return true;
    }

    /// <summary>
    /// Uses the same crop-to-animal mapping as CheckType but has no side effects and no state
    /// check; unknown names return false here.
    /// </summary>
    public bool CheckAnimal(string name)
    {
        string target = "NONE";
        switch (name)
        {
            case "WHEAT":
                target = "EGG";
                if (m_AnimalType != AnimalType.CHICKEN) { return false; }
                break;
            case "ASTRAGALUS":
                target = "HONEY";
                if (m_AnimalType != AnimalType.BEE) { return false; }
                break;
            case "CORN":
                target = "MILK";
                if (m_AnimalType != AnimalType.COW) { return false; }
                break;
            case "CARROT":
                target = "PORK";
                if (m_AnimalType != AnimalType.PIG) { return false; }
                break;
        }
        if (target == "NONE") { return false; }
        return true;
    }


    /// <summary>
    /// m_DeltaTime and m_FixedTime hold the same elapsed time; m_DeltaTime drives the finish check
    /// and is cleared there.
    /// </summary>
    public void Growth()
    {
        m_DeltaTime = GameController.GetDiffTime(m_CareTime);
        m_FixedTime = GameController.GetDiffTime(m_CareTime);

        // A negative difference resets m_CareTime to now, which restarts the timer.
        if (m_DeltaTime < 0)
        {
            m_CareTime = GameController.GetNowTime();
        }
        // Growth finishes only once the elapsed time strictly exceeds GrowTime: with GrowTime 60,
        // an elapsed 60 keeps growing and 60.5 finishes.
        if (m_DeltaTime > GrowTime)
        {
            m_DeltaTime = 0;
            m_GrowFlag = false;
            m_State = AnimalState.FINISH;

            DomesticAnimalManager domesticAnimalManager = m_Parent.GetComponent<DomesticAnimalManager>();
            if (domesticAnimalManager != null)
            {
                domesticAnimalManager.SetCompletionItem();

            }

            // Tells the DialogUseRuby dialog that its timer has finished.
            UseRubyDialog rubyDialog = UIController.GetDialog<UseRubyDialog>("DialogUseRuby");
            rubyDialog.m_FinishTimerFlag = true;

            m_FixedTime = 0;

            TutorialController.OnGrowth(this);
        }
    }


    /// <summary>
    /// Gives whole units left, truncated: GrowTime 300 and m_FixedTime 120.7 give 179. Any state
    /// other than GROWING gives 0.
    /// </summary>
    public int GetRemainingTime()
    {
        int remainingTime = 0;
        if (m_State == AnimalState.GROWING)
        {
            remainingTime = (int)(GrowTime - m_FixedTime);
        }

        return remainingTime;
    }


    /// <summary>
    /// Affects only an animal that is still timing growth. m_CareTime becomes now minus WaitTime
    /// times 10000000, and Growth passes that value to GetDiffTime on its next call.
    /// </summary>
    public void SkipTime()
    {
        if (!m_GrowFlag)
        {
            return;
        }

        ItemListParam itemList = GameController.sInstance.m_ItemList;

        m_CareTime = GameController.GetNowTime() - (long)itemList.Param[(int)m_GrowItem].WaitTime * (long)10000000;

    }

    /// <summary>
    /// Runs SkipTime on every AnimalManager of this type found under the "GameObject" child of each
    /// entry in the type's container, including this one if it is there; animals that are not
    /// growing ignore the call.
    /// </summary>
    public void SkipTimeAll()
    {
        Transform animalTransform = null;
        switch (m_AnimalType)
        {
            case AnimalType.CHICKEN:
                animalTransform = GameController.sInstance.m_ChickenCoopBox.transform;
                break;
            case AnimalType.BEE:
                animalTransform = GameController.sInstance.m_ApiaryBox.transform;
                break;
            case AnimalType.COW:
                animalTransform = GameController.sInstance.m_CowPastureBox.transform;
                break;
            case AnimalType.PIG:
                animalTransform = GameController.sInstance.m_PigPenBox.transform;
                break;
        }

        foreach (Transform deco in animalTransform)
        {
            Transform gameObjectTransform = deco.FindChild("GameObject");
            if (gameObjectTransform != null)
            {
                foreach (Transform at in gameObjectTransform)
                {
                    AnimalManager animalManager = at.GetComponent<AnimalManager>();
                    if (animalManager != null)
                    {
                        if (animalManager.m_AnimalType == m_AnimalType)
                        {
                            animalManager.SkipTime();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reports a time skip paid with ruby. With isSkipAll, the count is the animals of this type
    /// whose remaining time is above zero; otherwise it is 1. Remaining time comes from each
    /// animal's m_FixedTime at its last Growth call, so the count reflects the state before skipped
    /// animals run Growth again.
    /// </summary>
    public void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
    {
        //アクションログのゲット
        string kind = string.Empty;
        Transform animalTransform = null;
        switch (m_AnimalType)
        {
            case AnimalType.CHICKEN:
                animalTransform = GameController.sInstance.m_ChickenCoopBox.transform;
                kind = ItemList.CHICKENCOOP.ToString();
                break;
            case AnimalType.BEE:
                animalTransform = GameController.sInstance.m_ApiaryBox.transform;
                kind = ItemList.APIARY.ToString();
                break;
            case AnimalType.COW:
                animalTransform = GameController.sInstance.m_CowPastureBox.transform;
                kind = ItemList.COWPASTURE.ToString();
                break;
            case AnimalType.PIG:
                animalTransform = GameController.sInstance.m_PigPenBox.transform;
                kind = ItemList.PIGPEN.ToString();
                break;
        }


        //スキップした建物のカウント
        int kindCount = 0;
        if (isSkipAll)
        {
            foreach (Transform deco in animalTransform)
            {
                Transform gameObjectTransform = deco.FindChild("GameObject");
                if (gameObjectTransform != null)
                {
                    foreach (Transform at in gameObjectTransform)
                    {
                        AnimalManager animalManager = at.GetComponent<AnimalManager>();
                        if (animalManager != null)
                        {
                            if (animalManager.m_AnimalType == m_AnimalType)
                            {
                                int remainingTime = animalManager.GetRemainingTime();
                                if (remainingTime > 0)
                                {
                                    kindCount++;
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            kindCount = 1;
        }

        string skipItemName = m_GrowItem.ToString();

        //アクションログの送信
        WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_animal.ToString(), skipItemName, kind, kindCount, useRuby);
    }

    /// <summary>
    /// Checks once per even whole second of accumulated time. Going from 1.9 s to 2.05 s lands on
    /// 2, so one random roll starts emission with probability m_ParticleRate, and
    /// m_LastAnimatedTime skips later frames within second 2.
    /// </summary>
    public void ParticleAnimation()
    {

        m_CheckAnimationTime += Time.deltaTime;
        

        if ((int)m_CheckAnimationTime %2 == 0 && m_LastAnimatedTime != (int)m_CheckAnimationTime)
        {
            m_LastAnimatedTime = (int)m_CheckAnimationTime;

            float checkRate = UnityEngine.Random.value;
            
            if (checkRate < m_ParticleRate)
            {
                m_EmittionFlag = true;
                m_StarEmitter.emit = true;
                m_StarEmitter.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Emission runs for 3 s; the emitter object stays active until 5 s, when it is disabled, the
    /// timer resets and m_EmittionFlag clears.
    /// </summary>
    public void EmitterTimer()
    {
        m_StarAnimationTime += Time.deltaTime;
        

        if(m_StarAnimationTime>=3.0f && m_StarEmitter.emit)
        {
            m_StarEmitter.emit = false;
        }
        else if(m_StarAnimationTime >= 5.0f)
        {
            m_EmittionFlag = false;
            m_StarAnimationTime = 0;
            m_StarEmitter.gameObject.SetActive(false);
        }


    }

	//Animalを置いたときに呼び出し
	public void SetStart()
	{
		
	}

    public void CreateEffect()
    {

        GameObject effectObject = (GameObject)Instantiate(m_ReserveEffect);
        effectObject.transform.parent = transform;
        effectObject.transform.localPosition = new Vector3(0f, 1f, -5f);

    }
    /// <summary>
    /// Puts the animal straight into growing, with EGG as the grow item and m_CareTime 600000000
    /// units in the past, and sets m_FirstActiveFlag so Start leaves this state alone.
    /// </summary>
    public void FirstStartSet()
    {
        string target = "EGG";
        m_State = AnimalState.GROWING;
        m_GrowItem = (ItemListProperty)(ItemList)Enum.Parse(typeof(ItemList),target);
        m_CareTime = GameController.GetNowTime() - 600000000;

        m_GrowFlag = true;
        m_FirstActiveFlag = true;
    }
}
