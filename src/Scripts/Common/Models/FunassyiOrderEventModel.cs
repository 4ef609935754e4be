/*
 * Holds a connection flag and a remaining time, defaulting to false and zero.
 */
using System;

[Serializable]
public class FunassyiOrderEventModel
{
	public bool isConnected;
	public float e_remaining;
}
