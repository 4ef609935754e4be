/*
 * Wraps one instantiated arrow prefab so it can be shown at a position and rotation and later
 * hidden again under its default parent. Create must run first, because Active and Deactive use
 * the instance and the TutorialArrowObject found in its children.
 */
using UnityEngine;

/// <summary>
/// 矢印オブジェクトを操作するクラスです。
/// </summary>
public class TutorialArrow
{
	public Transform defaultParent;
	public GameObject arrow;
	public TutorialArrowObject arrowObject;

	public static TutorialArrow Create(Transform defaultParent, GameObject prefab)
	{
		TutorialArrow arrow = new TutorialArrow();
		arrow.defaultParent = defaultParent;
		arrow.arrow = Object.Instantiate(prefab) as GameObject;
		arrow.arrowObject = arrow.arrow.GetComponentInChildren<TutorialArrowObject>();
		return arrow;
	}

	/// <summary>
	/// With a parent, pos is local to that parent; without one, the arrow goes under defaultParent
	/// and pos is used as a world position. Scale is set back to one on every call.
	/// </summary>
	public GameObject Active(Vector3 pos, Quaternion rotate, Transform parent = null)
	{
		arrowObject.Reset();
		if (parent != null)
		{
			arrow.transform.parent = parent;
			arrow.transform.localPosition = pos;
		}
		else
		{
			arrow.transform.parent = defaultParent;
			arrow.transform.position = pos;
		}
		arrow.transform.localScale = Vector3.one;
		arrow.transform.localRotation = rotate;
		arrow.SetActive(true);
		return arrow;
	}

	public void Deactive()
	{
		arrow.transform.parent = defaultParent;
		arrow.SetActive(false);
	}

}
