/*
 * Registers its GameObject as a dialog on Awake, then hides it.
 */
using UnityEngine;

public class AddToDialogList : MonoBehaviour
{
	private void Awake()
	{
		UIController.AddDialog(base.gameObject);
		base.gameObject.SetActive(value: false);
	}
}
