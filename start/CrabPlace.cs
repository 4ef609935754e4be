// The start's part of a crab that comes up on the beach at a random place: it tells where it stands on the screen each time it stops
// (its WAIT, after coming up, walking or being touched), so that a player (or a test) can touch it.
using System;
using UnityEngine;

public class CrabPlace : MonoBehaviour
{
	CrabAnimationManager.AnimState m_Was;

	void Update()
	{
		CrabAnimationManager.AnimState state = SceneBuilder.Get<CrabAnimationManager.AnimState>(GetComponent<CrabAnimationManager>(), "m_AnimState");
		if (state == CrabAnimationManager.AnimState.WAIT && state != m_Was) {
			Vector3 at = Camera.main.WorldToScreenPoint(transform.position);
			Console.WriteLine("[start] " + name + " stops at " + (int)at.x + " " + (int)at.y);
		}
		m_Was = state;
	}
}
