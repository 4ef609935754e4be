/*
 * Holds one int, latestNewsId, which defaults to 0.
 */
using System;

[Serializable]
public class NewsModel
{
	public int latestNewsId;
}
