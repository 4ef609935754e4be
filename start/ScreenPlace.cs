// The start's part of what comes up on the island at a place of its own (the cat food of a friend's island, a butterfly over a flower
// bed, a mole): it tells where it is on the screen each time the camera comes to rest, as the start tells the cats' places, so that a
// player (or a test) can touch it.
using System;
using UnityEngine;

public class ScreenPlace : MonoBehaviour
{
	// What it is, as the start names it.
	public string m_What;
	Vector3 m_Last, m_Told;

	void Update()
	{
		Vector3 at = Camera.main.WorldToScreenPoint(transform.position);
		at = new Vector3((int)at.x, (int)at.y, 0f);
		if (at == m_Last && at != m_Told) {
			m_Told = at;
			Console.WriteLine("[start] the " + m_What + " is at " + at.x + " " + at.y);
		}
		m_Last = at;
	}
}
