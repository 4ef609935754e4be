/*
 * Shows a butterfly how-to dialog, spawns a butterfly at the first flowerbed and waits for the
 * player to touch it. Update handles both the spawn and the touch check for the current Progress,
 * which follows StateList order. m_Butterfly, set during APPER_BUTTERFLY, is used by
 * WAIT_TAP_BUTTERFLY and must be set before that step runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_SearchSeed : TutorialBase2<Tutorial_SearchSeed>
{
	public enum StateList
	{
		DELAY,
		SPEECH30,
		BUTTERFLY_DIALOG,
		APPER_BUTTERFLY,
		WAIT_TAP_BUTTERFLY,
		SPEECH31
	}

	private int m_SetUppedFlowerBedCount;

	private ButterflyAnimationManager m_Butterfly;

	private List<FlowerBedManager> m_Flowerbeds = new List<FlowerBedManager>();

	public void DELAY()
	{
		SaveProgress();
		// Waits two seconds before the first speech.
		NextTutorial(2f);
	}

	public void SPEECH30()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 30);
	}

	public void BUTTERFLY_DIALOG()
	{
		OpenDialog("FLOWERSEEDTUTORIALTITLE1", "FLOWERSEEDTUTORIALCOMMENT1", line.Controller.m_animeHowToButterflyPrefab, "Tutorial_HowToButterfly");
	}

	public void APPER_BUTTERFLY()
	{
		SaveProgress();
	}

	public void WAIT_TAP_BUTTERFLY()
	{
		Vector3 position = new Vector3(0f, 2f, -1f);
		Transform transform = m_Butterfly.transform.FindChild("Sprite");
		line.ActiveGameArrow(position, transform);
	}

	public void SPEECH31()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 31);
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == 3)
		{
			// Checked before spawning, so a butterfly made in one frame advances the step on a
			// later frame, 0.1 seconds on.
			if (m_Butterfly != null)
			{
				NextTutorial(0.1f);
			}
			if (m_Flowerbeds.Count != GameController.sInstance.m_FlowerBedBox.transform.childCount)
			{
				UpdateCachedFlowerbed();
			}
			if (m_Flowerbeds.Count != 0 && m_Butterfly == null)
			{
				m_Butterfly = AnimalController.sInstance.AppearButterflyForTutorial(m_Flowerbeds[0]);
			}
		}
		else if (Progress == 4 && (m_Butterfly.State == ButterflyAnimationManager.AnimeState.TOUCH || m_Butterfly.State == ButterflyAnimationManager.AnimeState.END))
		{
			// Touch or end both count as success; the arrow is removed and the next speech follows
			// after three seconds.
			line.DeactiveGameArrow();
			NextTutorial(3f);
		}
	}

	private void UpdateCachedFlowerbed()
	{
		m_Flowerbeds = new List<FlowerBedManager>();
		foreach (Transform item in GameController.sInstance.m_FlowerBedBox.transform)
		{
			FlowerBedManager component = item.GetComponent<FlowerBedManager>();
			if (!(component == null))
			{
				m_Flowerbeds.Add(component);
			}
		}
	}
}
