/*
 * ADD_CAT raises the static forceCoin flag, calls ShopLineManager.SetVisitor and quits;
 * ForcePresentCoin then reads the flag and clears it, so it reports true once.
 */
using UnityEngine;

/*******
 * 空いてるスロットに
 * 猫を誘導するチュートリアル
 *******/
public class Tutorial_AddCoinCat : TutorialBase2<Tutorial_AddCoinCat>
{
	public enum StateList
	{
		ADD_CAT,
	}

	static bool forceCoin = false;
	
	/*==============================
	 * 猫チュートリアル
	 *==============================*/
	public void ADD_CAT()
	{
		forceCoin = true;
		ShopLineManager man = ShopLineManager.sInstance;
		man.SetVisitor();
		QuitTutorial();
	}

	/********************************
	 * チュートリアルで訪問を駆動させるならtrue
	 ********************************/
	public static bool ForcePresentCoin()
    {
		// On a friend island this returns false and leaves the flag set for a later call.
		if(FriendIslandController.In()) return false;
		bool ret = forceCoin;
		forceCoin = false;
		return ret;
    }
}
