using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Tracks the fish inside its trigger in a set and keeps a separate entry list. A fish is added on
/// entering only while no target fish is set in FishingController, and removed on leaving. The set
/// is cleared when the object is disabled. ResetEnterList empties the entry list, stops the fade
/// scaling and restores the default colour.
/// </summary>
public class StartCircle : MonoBehaviour {
    const float m_WaitTime = 3.0f;
    public List<GameObject> m_EnterList;

    [SerializeField]
    private Color defaultColor;
    [SerializeField]
    private Color enterColor;
    
    private FishingCircle2 m_FishingCircle;
    

    [SerializeField]
    private float m_HitRate;
    [SerializeField]
    private float m_FeintRate = 0.0f;
    private static Predicate<GameObject> brk;

    private HashSet<Fish> nearFishList = new HashSet<Fish>();

	void Start () {
        
        m_FishingCircle = transform.parent.GetComponent<FishingCircle2>();

	}

    void OnDisable() {
        UnregisterFish();
    }

    public void UnregisterFish() {
        nearFishList.Clear();
    }

    void OnTriggerEnter(Collider hitObj) {
        var fish = hitObj.GetComponent<Fish>();
        if (fish != null) {
            _EnterFish(fish);
        }
    }

    void _EnterFish(Fish fish) {
        if (FishingController.m_TargetFish != null) {
            return;
        }

        // A HashSet ignores a fish that enters twice.
        nearFishList.Add(fish);
    }

    void _ExitFish(Fish fish) {
        if (nearFishList.Contains(fish)) {
            nearFishList.Remove(fish);
        }
    }

    void OnTriggerExit(Collider hitObj) {
        var fish = hitObj.GetComponent<Fish>();
        if (fish != null) {
            _ExitFish(fish);
        }
    }

    /// <summary>
    /// エントリーリストをリセット
    /// </summary>
    public void ResetEnterList() {
        this.m_EnterList.Clear();
        this.GetComponent<CircleFadeout>().SetScaling(false, 1.0f);
        this.GetComponent<exSprite>().color = this.defaultColor;
    }

    /// <summary>
    /// リストを整頓
    /// </summary>
    void RefleshEnterList() {
        // Destroyed Unity objects compare equal to null, so this drops entries whose objects are
        // gone.
        this.m_EnterList.RemoveAll(fish => fish == null);
    }
}
