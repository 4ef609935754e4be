// Stands in for the ex2D sprite plug-in: a named sprite animation asset, its frames and events, played once or looped.
using System.Collections.Generic;
using ex2D;
using UnityEngine;

public class exSpriteAnimClip : ScriptableObject
{
	public bool loop;
	public float speed = 1f;
	public List<exFrameInfo> frameInfos = new List<exFrameInfo>();
	public List<exEventInfo> eventInfos = new List<exEventInfo>();
}
