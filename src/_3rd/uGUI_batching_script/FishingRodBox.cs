/*
 * Rod box at the fishing point: the repair flow calls the static SummonCat to send a cat here, and
 * the cat's route comes from GetPath.
 */
using UnityEngine;
using System;

public class FishingRodBox : MonoBehaviour {

	[SerializeField]
	private FishingPoint FishingPoint;

	[SerializeField]
	public Vector3[]	ExtendGoPath;

	[SerializeField]
	private Character workingCat;

    static FishingRodBox sIntance;

    /// <summary>
    /// Found once under Game/FishingPointLocater/FishingPoint/RodBox, then cached.
    /// </summary>
    private static FishingRodBox GetIntance()
    {
        if ( sIntance != null ) return sIntance;
        var _fishingPoint = GameObject.Find("Game").transform.Find("FishingPointLocater/FishingPoint");
        sIntance = _fishingPoint.Find("RodBox").GetComponent<FishingRodBox>();
        return sIntance;
    }

    public static bool SummonCat(bool resume=false)
    {
        return GetIntance()._SummonCat(resume);
    }


	void PushRodBox() {

		if (!FishingController.IsModeFishing ()) {
			FishingPoint._TapRodBox ();
		}

	}
	
	/// <summary>
	/// Offsets are relative to the box: (1,0,0) with the box at (5,0,2) gives (6,0,2).
	/// </summary>
	public Vector3[] GetPath(){
		Vector3 basePosition = transform.position;
		return Array.ConvertAll (ExtendGoPath, (Vector3 p) => {
			return p + basePosition;
		});
	}

	/// <summary>
	/// Resuming skips the free-cat check; a new summon needs a free cat, otherwise the cat-empty
	/// dialog opens and false is returned.
	/// </summary>
	bool _SummonCat(bool isResumed) {
		if (isResumed) {
			workingCat = CatController.ResumeRodBox (this);
			return true;
		} else if (PlayerController.GetFreeCatCount () > 0) {
			workingCat = CatController.RodBox (this);
			return true;
		} 
        else 
        {
			UIController.OpenCatEmptyDialog();
			return false;
		}
	}
	
	public void QuitRepair() {
		workingCat = null;
	}
	
}
