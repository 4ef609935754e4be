/*
 * Spawns moles, crabs, butterflies and funassyi moles into container transforms once the player is
 * above level 4 and not on a friend's island. Update rolls spawn checks once a second and
 * separately raises a per-kind cap on live animals over elapsed time, up to five. Each Appear
 * method refuses to spawn when its container already holds as many children as the cap allows.
 * Both mole kinds record their tile ids so they never share a tile. The public Delete and
 * Decrement methods release a tile and lower a cap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnimalController : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so it refers to whichever instance woke last.
    /// </summary>
    public static AnimalController sInstance;

    public MoleAnimationManager m_Mole;
    public MoleAnimationManager m_BigMole;
    public CrabAnimationManager m_Crab;
    public CrabAnimationManager m_BigCrab;
    public ButterflyAnimationManager m_Butterfly;
    public FunassyiMoleAnimationManager m_FunassyiMole;
    public FunassyiMoleAnimationManager m_BigFunassyiMole;

    public Transform m_BeachBg;
    public Transform m_GrassSeaBg;
    public Transform m_FlowerBedBox;
    /// <summary>
    /// Compared against Time.time in IsApperButterflyEnable; nothing in this class assigns it.
    /// </summary>
    public float m_ButterFlyLastSpawnTime;

    private float m_DeltaTime;
    /// <summary>
    /// Current cap on live animals of each kind; starting at zero, nothing spawns until the first
    /// period has been credited.
    /// </summary>
    private int m_MolePoolCount;
    private int m_CrabPoolCount;
    private int m_FunassyiMolePoolCount;

    /// <summary>
    /// Number of spawn periods already credited, compared against Time.time divided by each kind's
    /// period.
    /// </summary>
    private int m_MoleAddCount;
    private int m_CrabAddCount;
    private int m_FunassyiMoleAddCount;

    /// <summary>
    /// Period lengths in seconds: moles gain one cap slot per minute, crabs one per three minutes.
    /// </summary>
    private float m_MoleSpawnTime = 60f;
    private float m_CrabSpawnTime = 180f;
    private int m_PoolLimit = 5;
    private float m_BigMoleRate = 0.1f;
    private float m_BigCrabRate = 0.1f;

    public Transform m_MoleBox;
    public Transform m_CrabBox;
    public Transform m_ButterflyBox;
    public Transform m_FunassyiMoleBox;

    /// <summary>
    /// Tiles occupied by each mole kind, used to keep the two kinds off each other's tiles.
    /// </summary>
    private List<int> m_MoleMapIds = new List<int>();
    private List<int> m_FunassyiMoleMapIds = new List<int>();

    private void Awake() {
        sInstance = this;
    }

    private void Update() {

        if(PlayerController.GetLevel() > 4 && !FriendIslandController.In()) {

            //出現率調整
            m_DeltaTime += Time.deltaTime;
            // The accumulator is reset after each check, so every second gives independent 10%
            // rolls for a mole and a crab.
            if(m_DeltaTime > 1f) {
                if(UnityEngine.Random.value < 0.1f) {
                    AppearMole();
                }

                if(UnityEngine.Random.value < 0.1f) {
                    AppearCrab();
                }

                if(IsApperButterflyEnable()) {
                    AppearButterfly();
                }

                if(IsApperFunassyiMoleEnable()) {
                    AppearFunassyiMole();
                }
                
                m_DeltaTime = 0f;
            }

            //プールカウント調整
            if((int)(Time.time / m_MoleSpawnTime) > m_MoleAddCount) {
                // At Time.time 125 s, 125/60 is 2; with an add count of 1 it becomes 2. Only one
                // period is credited per frame, so a backlog from before the level gate is caught
                // up over several frames. The add count keeps rising past the cap.
                m_MoleAddCount++;
                if(m_MolePoolCount < m_PoolLimit) {
                    m_MolePoolCount++;
                }
            }
            if((int)(Time.time / m_CrabSpawnTime) > m_CrabAddCount) {
                m_CrabAddCount++;
                if(m_CrabPoolCount < m_PoolLimit) {
                    m_CrabPoolCount++;
                }
            }
            if((int)(Time.time / FunassyiSettings.FUNASSYIMOLE_REAPPER_TIME) > m_FunassyiMoleAddCount) {
                m_FunassyiMoleAddCount++;
                if(m_FunassyiMolePoolCount < m_PoolLimit) {
                    m_FunassyiMolePoolCount++;
                }
            }
        }
    }

    public void AppearMole() {

        int childCount = m_MoleBox.childCount;
        if(childCount >= m_MolePoolCount) {
            return;
        }

        // A big mole needs a 10% roll, level 10 or more and no existing big mole, found by its
        // clone name, so renaming the prefab changes this check.
        bool isBigMole = (UnityEngine.Random.value < m_BigMoleRate) && PlayerController.GetLevel() >= 10 && m_MoleBox.FindChild("BigMole(Clone)") == null;

        List<int> EmptyMapIdList = MapController.GetEmptyMapId();
        List<int> moleEmptyMapIdList = EmptyMapIdList.Except(m_FunassyiMoleMapIds).ToList();
        List<int> funassyiMoleEmptyMapIdList = EmptyMapIdList.Except(m_MoleMapIds).ToList();
        // After RemoveAll this list holds only empty tiles used by neither kind: empty {1,2,3},
        // moles {2}, funassyi moles {3} gives {1}.
        funassyiMoleEmptyMapIdList.RemoveAll(id => !moleEmptyMapIdList.Contains(id));
        
        // With no free tile nothing is created and the cap is untouched.
        if(funassyiMoleEmptyMapIdList.Count > 0) {
            MoleAnimationManager instance = Instantiate(isBigMole ? m_BigMole : m_Mole) as MoleAnimationManager;
            instance.transform.parent = m_MoleBox;

            int index = funassyiMoleEmptyMapIdList[UnityEngine.Random.Range(0, funassyiMoleEmptyMapIdList.Count)];
            // The tile stays blocked for both kinds until DeleteMoleMapId removes it.
            m_MoleMapIds.Add(index);

            Vector3 basePosition = MapController.GetPositionByMapID(index);
            // Lowers the animal by 0.3, or 0.8 when big, and adds base y plus 0.1 to z: a base of
            // (4,2,0) gives (4,1.7,2.1), so higher tiles sit further back.
            instance.transform.localPosition = basePosition + new Vector3(0f, isBigMole ? -0.8f : -0.3f, basePosition.y + 0.1f);
            instance.m_MapId = index;
        }
    }

    /// <summary>
    /// The checks run in order: the event must be on, live count and count for the term must be
    /// below their limits, then a random roll decides.
    /// </summary>
    private bool IsApperFunassyiMoleEnable() {

        if(!EventController.IsFunassyiPearEventEnable()) {
            return false;
        }

        if(FunassyiSettings.MAX_FUNASSYIMOLE_COUNT <= m_FunassyiMoleBox.childCount) {
            return false;
        }

        if(FunassyiSettings.MAX_FUNASSYIMOLE_COUNT_IN_TERM <= FunassyiSettings.I.GetFunassyiMoleDayCount()) {
            return false;
        }

        if(UnityEngine.Random.value < FunassyiSettings.FUNASSYIMOLE_APPER_RATE) {
            return true;
        }

        return false;
    }

    public void AppearFunassyiMole() {
        int childCount = m_FunassyiMoleBox.childCount;
        if(childCount >= m_FunassyiMolePoolCount) {
            return;
        }

        // The same rules as a big mole apply, with the funassyi rate and the funassyi clone name.
        bool isBigFunassyiMole = (UnityEngine.Random.value < FunassyiSettings.FUNASSYIBIGMOLE_APPER_RATE) && PlayerController.GetLevel() >= 10 && m_FunassyiMoleBox.FindChild("BigFunassyiMole(Clone)") == null;

        List<int> EmptyMapIdList = MapController.GetEmptyMapId();
        List<int> moleEmptyMapIdList = EmptyMapIdList.Except(m_MoleMapIds).ToList();
        List<int> funassyiMoleEmptyMapIdList = EmptyMapIdList.Except(m_FunassyiMoleMapIds).ToList();
        funassyiMoleEmptyMapIdList.RemoveAll(id => !moleEmptyMapIdList.Contains(id));
        
        if(funassyiMoleEmptyMapIdList.Count > 0) {
            FunassyiMoleAnimationManager instance = Instantiate(isBigFunassyiMole ? m_BigFunassyiMole : m_FunassyiMole) as FunassyiMoleAnimationManager;
            instance.transform.parent = m_FunassyiMoleBox;

            int index = funassyiMoleEmptyMapIdList[UnityEngine.Random.Range(0, funassyiMoleEmptyMapIdList.Count)];
            m_FunassyiMoleMapIds.Add(index);

            Vector3 basePosition = MapController.GetPositionByMapID(index);
            instance.transform.localPosition = basePosition + new Vector3(0f, isBigFunassyiMole ? -0.8f : -0.3f, basePosition.y + 0.1f);
            instance.m_MapId = index;
        }
    }

    public void DeleteFunassyiMoleMapId(int id) {
        // Removes every occurrence of the id, not just the first.
        m_FunassyiMoleMapIds = m_FunassyiMoleMapIds.Where(c => c != id).ToList();
    }

    public void DecrementFunassyiMoleCount() {
        // Lowers the cap by one; it grows again only at the next period boundary.
        m_FunassyiMolePoolCount--;
    }

    private bool IsApperButterflyEnable() {

        //タネ取りチュートリアルを超えてない場合は出力しない
        if(!TutorialController.IsTutorialEnd("SearchSeed")) {
            return false;
        }

        // Butterflies have their own fixed maximum instead of the time-based pool used by the
        // other kinds.
        if(FlowerBedSettings.MAX_BUTTERFLY_COUNT <= m_ButterflyBox.childCount) {
            return false;
        }

        //出現後のインターバルが経っていない
        if(Time.time - m_ButterFlyLastSpawnTime < FlowerBedSettings.BUTTERFLY_REAPPER_TIME) {
            return false;
        }

        // The count for the term comes from FlowerBedSettingsUtil and is not changed here.
        if(FlowerBedSettings.MAX_BUTTERFLY_COUNT_IN_TERM <= FlowerBedSettingsUtil.I.GetButterflyDayCount()) {
            return false;
        }

        // With seeds at or below the threshold, a butterfly always appears once the earlier checks
        // pass, skipping the random roll.
        if(PlayerController.GetSeedCount() <= FlowerBedSettings.BUTTERFLY_APPER_SEED_COUNT) {
            return true;
        }

        if(UnityEngine.Random.value < FlowerBedSettings.BUTTERFLY_APPER_RATE) {
            return true;
        }

        return false;
    }

    private void AppearButterfly() {

        List<ObjectManager> flowerBedList = new List<ObjectManager>();
        // Every child of the flower bed box is expected to carry an ObjectManager.
        foreach(Transform child in m_FlowerBedBox.transform) {
            flowerBedList.Add(child.GetComponent<ObjectManager>());
        }

        if(flowerBedList.Count == 0) {
            return;
        }

        ButterflyAnimationManager instance = Instantiate(m_Butterfly) as ButterflyAnimationManager;
        instance.transform.parent = m_ButterflyBox;

        ObjectManager flowerBed = flowerBedList[UnityEngine.Random.Range(0, flowerBedList.Count)];
        instance.m_MapId = flowerBed.m_MapId;
        // Uses world position, 2.5 units above the chosen bed, unlike moles, which use local
        // position.
        instance.transform.position = flowerBed.transform.position + Vector3.up * 2.5f;
    }

    /// <summary>
    /// Bypasses every spawn check and returns null when there are no flower beds.
    /// </summary>
    public ButterflyAnimationManager AppearButterflyInFriendIsland() {

        List<ObjectManager> flowerBedList = new List<ObjectManager>();

        foreach(Transform child in m_FlowerBedBox.transform) {
            flowerBedList.Add(child.GetComponent<ObjectManager>());
        }

        if(flowerBedList.Count == 0) {
            return null;
        }

        ButterflyAnimationManager instance = Instantiate(m_Butterfly) as ButterflyAnimationManager;
        instance.transform.parent = m_ButterflyBox;

        ObjectManager flowerBed = flowerBedList[UnityEngine.Random.Range(0, flowerBedList.Count)];
        instance.m_MapId = flowerBed.m_MapId;
        instance.transform.position = flowerBed.transform.position + Vector3.up * 2.5f;

        //帰らない
        instance.SetMinMoveCount(int.MaxValue);

        return instance;
    }

    /// <summary>
    /// Places the butterfly over the given bed with no random choice and no checks.
    /// </summary>
    public ButterflyAnimationManager AppearButterflyForTutorial(FlowerBedManager flowerbed) {

        ObjectManager flowerBed = flowerbed.GetComponent<ObjectManager>();

        ButterflyAnimationManager instance = Instantiate(m_Butterfly) as ButterflyAnimationManager;
        instance.transform.parent = m_ButterflyBox;

        instance.m_MapId = flowerBed.m_MapId;
        instance.transform.position = flowerBed.transform.position + Vector3.up * 2.5f;

        //帰らない
        instance.SetMinMoveCount(int.MaxValue);

        return instance;
    }

    //========================================================

    public void DeleteMoleMapId(int id) {
        m_MoleMapIds = m_MoleMapIds.Where(c => c != id).ToList();
    }

    public void DecrementMoleCount() {
        m_MolePoolCount--;
    }

    public void AppearCrab() {
        int childCount = m_CrabBox.childCount;

        if(childCount >= m_CrabPoolCount) {
            return;
        }
        // The same big-variant rule as moles applies, using the big-crab clone name.
        bool isBigCrab = (UnityEngine.Random.value < m_BigCrabRate) && PlayerController.GetLevel() >= 10 && m_CrabBox.FindChild("BigCrab(Clone)") == null;

        CrabAnimationManager instance = Instantiate(isBigCrab ? m_BigCrab : m_Crab) as CrabAnimationManager;
        instance.transform.parent = m_CrabBox;

        // With fx 30, width is -64, so the crab appears 64 left of, 30 above and 5 in front of the
        // beach background.
        float fx = UnityEngine.Random.Range(20f, 40f);
        float width = -((fx + 2f) * 2f);
        instance.transform.position = new Vector3(m_BeachBg.position.x + width, m_BeachBg.position.y + fx, m_BeachBg.position.z - 5f);
    }

    public void DecrementCrabCount() {
        // Lowers the crab cap by one, mirroring DecrementMoleCount.
        m_CrabPoolCount--;
    }
}
