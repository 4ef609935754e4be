/*
 * Handles taps on the cat food object. The first tap blocks touch input and requests the item from
 * the server. Success opens the reward dialog; only failure allows another tap. sInstance holds
 * the most recently awakened instance. Remove clears the object's map cell and destroys the
 * object.
 */
using UnityEngine;

public class CatFood : MonoBehaviour {
	public static CatFood sInstance;

	bool isTouched = false;
	void Awake()
	{
		sInstance = this;
	}

	public void Tap()
	{
		if (isTouched == false)
		{
			isTouched = true;

			TouchController.m_TouchableFlag = false;

			WebRequest.sInstance.GetCatfoodItem(result =>
			{
				UIController.OpenNekocanDialog(result);
				TouchController.m_TouchableFlag = true;
			}, () =>
			{
				isTouched = false;
				TouchController.m_TouchableFlag = true;
			});
		}
	}
	
	public void Remove()
	{
		ObjectManager objinfo = this.gameObject.GetComponent<ObjectManager> ();
		MapController.SetObjectType (objinfo.m_MapId, 1, -1, objinfo);
		GameObject.Destroy (this.gameObject);

	}
}
