/*
 * Unlocks opening the player shop. Once the dummy level reaches 3 or the Seed2 tutorial has ended,
 * it shows a speech, opens the shop and waits for the shop cat. The opened flag, set by the first
 * OnOpenPlayerShop, makes SPEECH0 and SHOPOPEN skip straight to WAIT_ACTIVE_SHOPCAT.
 */
using System;
using UnityEngine;
using ex2D;

public class Tutorial_ShopOpen : TutorialBase2<Tutorial_ShopOpen>
{
	private enum StateList
	{
		WAIT,
		SPEECH0,
		SHOPOPEN,
		WAIT_ACTIVE_SHOPCAT
	}

	public override void OnTutorialStart()
	{
		line.Controller.UnlockedOpenPlayerShop = true;
	}

	public override void OnTutorialResume(int progress)
	{
		line.Controller.UnlockedOpenPlayerShop = true;
	}

	public void WAIT()
	{
		// do nothing
	}

	protected override void Update()
	{
		base.Update();

		// WAIT has no work of its own; Update polls every frame for the condition to leave it.
		if(Progress == (int)StateList.WAIT)
		{
			if(PlayerController.GetDummyLevel() >= 3 || TutorialController.IsTutorialEnd("Seed2"))
			{
				MoveTutorial(StateList.SPEECH0);
			}
		}
	}

	private bool opened = false;

	public void SPEECH0()
	{
		this.SaveProgress();

		if(opened)
		{
			MoveTutorial(StateList.WAIT_ACTIVE_SHOPCAT);
			return;
		}

		Speech(Tutorial.SpeechCatType.CAT, 6);
	}

	public void SHOPOPEN()
	{
		// 購入済みなら飛ばす
		if(opened)
		{
			MoveTutorial(StateList.WAIT_ACTIVE_SHOPCAT);
			return;
		}

		ShopOrderManager.sInstance.OpenShop();
		this.NextTutorial(0f);
	}

	public void WAIT_ACTIVE_SHOPCAT()
	{
		this.SaveProgress();
	}

	public override void OnPreOpenPlayerShop()
	{
		ResetAdvertise();
	}

	public override void OnOpenPlayerShop()
	{
		// Later calls are ignored, so the tutorial advances only once.
		if(opened)
			return;
		opened = true;
		NextTutorial(0f);
	}

	private bool _IsShopCatActive()
	{
		var o = OrderShopPositionManager.sInstance.m_Cat;
		return o.gameObject.activeSelf;
	}

	public override bool IsAbort()
	{
		// 購入済み かつ ショップキャットが表示されていたら飛ばす
		return TutorialSaveManager.GetShopOpenData() && _IsShopCatActive();
	}

	// デバッグ用スキップ
	public static void DebugSkip()
	{
		TutorialController.sInstance.UnlockedOpenPlayerShop = true;
	}
}
