/*
 * Holds an event id and two remaining times, all starting at zero.
 */
using System;

[Serializable]
public class FunassyiPearEventModel
{
	public int eventId;
    public float e_remaining;
	public float t_remaining;
}
