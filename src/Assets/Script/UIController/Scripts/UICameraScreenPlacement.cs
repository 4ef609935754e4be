/*
 * Points this screen placement at the UICamera object before running the base setup.
 */
using UnityEngine;

/**
	UICameraのScreenPlacementはここ
*/
[ExecuteInEditMode]
public class UICameraScreenPlacement : ScreenPlacement 
{
	void Awake()
	{
		m_Camera = GameObject.Find( "UICamera" ).camera;
		base.Awake();
	}
}
