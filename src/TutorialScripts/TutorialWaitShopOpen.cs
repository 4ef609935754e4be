/*
 * Two tutorials with one idle WAIT state each, ending through IsAbort: one once the shop is open,
 * the other once the shop button is active.
 */
using UnityEngine;
using ex2D;

public class Tutorial_WaitShopOpen : TutorialBase2<Tutorial_WaitShopOpen>
{
	private enum StateList
	{
		WAIT,
	}

	public void WAIT()
	{
		// do nothing
	}

	public override bool IsAbort()
	{
		return IsShopOpend();
	}
}

public class Tutorial_WaitAkindoShopOpen : TutorialBase2<Tutorial_WaitAkindoShopOpen>
{
	private enum StateList
	{
		WAIT,
	}

	public void WAIT()
	{
		// do nothing
	}

	public override bool IsAbort()
	{
		return line.Controller.IsActivedShopButton();
	}
}
