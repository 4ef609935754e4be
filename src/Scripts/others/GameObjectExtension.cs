/*
 * Extension helpers for GameObject: a component search up the parent chain, plus shortcuts for
 * local position, scale and parent.
 */
using UnityEngine;

public static class GameObjectExtension {
	public static T GetComponentInParents<T>(this GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}

		T ret = go.GetComponent<T>();

		if (ret == null)
		{
			// The increment reads the component from trans before stepping to its parent, so each
			// ancestor is checked once and the loop stops at the first hit or above the root.
			for (Transform trans = go.transform.parent;
			     trans != null && ret == null;
			     ret = trans.gameObject.GetComponent<T>(), trans = trans.parent)
			{
				// GCが入る気がするけどどうしてもつかいたいときは使ってもらって良いよ
			}
		}
		return ret;
	}
	
	public static void SetlocalPosition(this GameObject go,Vector3 pos)
	{
		go.transform.localPosition = pos;
	}
	
	public static void SetlocalOneScale(this GameObject go)
	{
		go.transform.localScale = Vector3.one;
	}
	
	public static void SetParent(this GameObject go, Transform parent)
	{
		go.transform.parent = parent;
	}
	
	public static Vector3 GetlocalPosition(this GameObject go)
	{
		return go.transform.localPosition;
	}
}
