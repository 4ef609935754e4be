// The start's part of the cat food that comes up on a friend's island at a random empty place: it tells where it is on the screen
// each time the camera comes to rest, as the start tells the cats' places, so that a player (or a test) can touch it.
using System;
using UnityEngine;

public class CatFoodPlace : MonoBehaviour
{
	Vector3 m_Last, m_Told;

	void Update()
	{
		Vector3 at = Camera.main.WorldToScreenPoint(transform.position);
		at = new Vector3((int)at.x, (int)at.y, 0f);
		if (at == m_Last && at != m_Told) {
			m_Told = at;
			Console.WriteLine("[start] the cat food is at " + at.x + " " + at.y);
		}
		m_Last = at;
	}
}
