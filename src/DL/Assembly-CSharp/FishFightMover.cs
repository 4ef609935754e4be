/*
 * Ends a fish fight on behalf of a fishing character. SetUp links the mover to its fishing circle,
 * shows the ripple and enables the component. FishingLose tells the character the fish escaped,
 * stops the ripple emitter and destroys the fish held in FishingController's static target slot.
 */
using System;
using UnityEngine;

public class FishFightMover : MonoBehaviour
{
	private FishingCircle2 m_FishingCircle;

	public float m_NextWeight;

	public Character character;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetUp(FishingCircle2 fishingCircle)
	{
		this.m_FishingCircle = fishingCircle;
		base.transform.Find("Ripple").gameObject.SetActive(true);
		base.enabled = true;
	}

	public void FishingWin()
	{
	}

	private void _DestroyFish()
	{
		// The static slot is cleared even when it is already null, so later callers see no target.
		if (FishingController.m_TargetFish != null)
		{
			UnityEngine.Object.Destroy(FishingController.m_TargetFish.gameObject);
		}
		FishingController.m_TargetFish = null;
	}

	public void FishingLose()
	{
		this.NotifyEscapeFish();
		base.transform.Find("Ripple").GetComponent<ParticleEmitter>().emit = false;
		this._DestroyFish();
	}

	public void NotifyCatchFish()
	{
		CharacterState_Fishing stateClass = this.character.GetStateClass<CharacterState_Fishing>();
		// If the character is not in the fishing state, nothing is notified.
		if (stateClass == null)
		{
			return;
		}
		stateClass.CatchFish();
	}

	private void NotifyEscapeFish()
	{
		CharacterState_Fishing stateClass = this.character.GetStateClass<CharacterState_Fishing>();
		if (stateClass == null)
		{
			return;
		}
		stateClass.EscapeFish();
	}
}
