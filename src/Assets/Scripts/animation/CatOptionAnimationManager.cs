/*
 * SetAnimation plays the "<object name>_waitflont_Animation" clip, but only while this object is
 * itself active and the type is "wait".
 */
using UnityEngine;

public class CatOptionAnimationManager : MonoBehaviour
{
	public exSpriteAnimation m_SpriteAnimation;

	private string m_AnimationType = "wait";

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetAnimation()
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		switch (this.m_AnimationType)
		{
		case "wait":
			this.m_SpriteAnimation.Play(base.name + "_waitflont_Animation");
			break;
		}
	}
}
