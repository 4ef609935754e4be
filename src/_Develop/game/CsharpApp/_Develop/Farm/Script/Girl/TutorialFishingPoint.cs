/*
 * Holds the scene objects for a tutorial fishing spot and drives the tutorial cat through them.
 * Awake puts the cat into its tutorial-fishing state with this point as context, SummonCat resets
 * that state and restarts the cat, StartFishing forwards to the state, Reset hides the float and
 * line and stops the cat, and destroying the point destroys the cat.
 */
using UnityEngine;

/// <summary>
/// Tutorial fishing point.
/// </summary>
public class TutorialFishingPoint : MonoBehaviour
{
	[SerializeField]
	public Vector3[]		Routes;
	// 釣りウキ
	[SerializeField]
	public Float	fishingFloat;
	// リール
	[SerializeField]
	public FishingRod rod;
	// 釣り糸
	[SerializeField]
	public FishingLine line;						
	
	// 猫
	[SerializeField]
	public Character cat;
	
	[SerializeField]
	public Vector3 fishingPoint;
	
	// チュートリアル用猫キャラをセット
	public void Awake() {
		cat.SetStartState(CharacterState.TutorialFishing, this);
	}

	public void SummonCat()
	{
		CharacterState_TutorialFishing tfishing = cat.GetStateClass<CharacterState_TutorialFishing>();
		if(tfishing != null) {
			tfishing.Reset();
		}
		cat.Restart();
	}
	
	public void StartFishing()
	{
		cat.GetStateClass<CharacterState_TutorialFishing>().StartFishing();
	}
	
	public void Reset()
	{
		//Release Objects, and clear Commands.
		fishingFloat.gameObject.SetActive(false);
		line.gameObject.SetActive(false);
		cat.Stop();
	}

	private void OnDestroy()
	{
		cat.Destroy();
	}
}
