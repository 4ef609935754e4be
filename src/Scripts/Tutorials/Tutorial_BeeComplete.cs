/*
 * Has a single empty DUMMY step and asks to abort on every check.
 */
using UnityEngine;

public class Tutorial_BeeComplete : TutorialBase2<Tutorial_BeeComplete>
{
	enum StateList
	{
		DUMMY,
	}
	
	public void DUMMY()
	{
	}
	
	//チュートリアルを中止するか？
	public override bool IsAbort()
	{
		return true;
	}
}
