/*
 * Guides the player to spend a ruby on honey once the Bee tutorial has ended. After a speech and a
 * camera move above the apiary, Update re-aims one arrow each frame during WAIT. Progress is
 * compared with StateList values cast to int, so the enum order matters. The tutorial quits when
 * honey grows during WAIT, and it aborts after the ruby dialog's OK was pushed or once honey is
 * owned.
 */
using System;
using UnityEngine;
using ex2D;

public class Tutorial_Ruby : TutorialBase2<Tutorial_Ruby>
{
	public enum StateList
	{
		WAIT_BEE_TUTORIAL,
		DELAY,
		MSG0,
		MOVE_CAMERA,
		WAIT
	}

	private Transform bee;

	public void WAIT_BEE_TUTORIAL()
	{

	}

	public void DELAY()
	{
		NextTutorial(18f);
	}

	public void MSG0()
	{
		Speech(Tutorial.SpeechCatType.CAT, 19);
	}

	public void MOVE_CAMERA()
	{
		Transform apiary = TutorialUtility.GetApiary();
		if(apiary == null)
		{
			QuitTutorial();
			return;
		}

		MoveCamera(apiary.position + Vector3.up * 3f);
		NextTutorial(0f);
	}

	public void WAIT()
	{
		SaveProgress();

		var bees = TutorialUtility.GetBee();
		// Only the first bee is kept; with none, bee stays null and no game arrow is shown.
		bee = bees.Length > 0 ? bees[0] : null;
	}

	private void _ShowArrowToApiary()
	{
		if(bee == null)
			return;

		ActiveArrow(ArrowType.Game, null, bee.position + new Vector3(0f, 3f, -1f), Quaternion.identity);
	}

	enum ArrowType
	{
		Unknown = 0,
		UI,
		Game,
	}

	private ArrowType beforeArrowType = ArrowType.Unknown;
	private Transform arrowParent;

	protected override void Update()
	{
		base.Update();

		if(Progress == (int)StateList.WAIT_BEE_TUTORIAL)
		{
			if(TutorialController.IsTutorialEnd("Bee"))
				MoveTutorial(StateList.DELAY);
		}
		else if(Progress == (int)StateList.WAIT)
		{
			GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
			if(growMeter == null)
			{
				_ShowArrowToApiary();
				return;
			}

			// Arrow priority: an open use-ruby dialog for a honey animal gets the arrow on its OK
			// button. Otherwise a hidden meter or a non-honey animal sends the arrow back over the
			// bee. Failing both, it points at the shortage button.
			var dialog = growMeter.transform.parent.Find("DialogUseRuby");
			if(dialog != null && dialog.gameObject.activeSelf)
			{
				// A scale above 0.1 skips the dialog while it is still nearly closed.
				if(dialog.localScale.x > 0.1f)
				{
					var d = dialog.GetComponent<UseRubyDialog>();
					if(d != null && d.Animal != null)
					{
						if((ItemList)d.Animal.m_GrowItem == ItemList.HONEY)
						{
							ActiveArrow(ArrowType.UI, d.transform.FindChild("SkipTimeButtonList/ButtonOK"), new Vector3(0f, -100f, -5f), Quaternion.Euler(0f, 0f, 180f));
							return;
						}
					}
				}
			}

			if(growMeter.gameObject.activeSelf == false || growMeter.Animal == null || (ItemList)growMeter.Animal.m_GrowItem != ItemList.HONEY)
			{
				_ShowArrowToApiary();
				return;
			}

			ActiveArrow(ArrowType.UI, growMeter.transform.FindChild("ShortageButton"), new Vector3(0f, 95f, -3f), Quaternion.identity);
		}
	}

	private void ActiveArrow(ArrowType type, Transform parent, Vector3 offset, Quaternion rotate)
	{
		// Only type and parent are compared, so repeated per-frame calls do nothing and a new
		// offset with the same pair is ignored; Game arrows always pass a null parent.
		if(type == beforeArrowType && arrowParent == parent)
			return;

		beforeArrowType = type;
		arrowParent = parent;

		if(type == ArrowType.Game)
		{
			ResetAdvertise();
			DeactiveUIArrow();
			ActiveGameArrow(offset);
		}
		else
		{
			DeactiveGameArrow();
			ActiveUIArrow(offset, rotate, parent);
		}
	}

	private bool pushOkButton = false;

	public override void OnPushOkRubyDialog()
	{
		pushOkButton = true;
	}

	public override bool IsAbort()
	{
		return pushOkButton || PlayerController.GetItemCount(ItemList.HONEY) > 0;
	}

	public override void OnGrowth(AnimalManager animal)
	{
		if((ItemList)animal.m_GrowItem == ItemList.HONEY && Progress == (int)StateList.WAIT)
		{
			QuitTutorial();
		}
	}
}
