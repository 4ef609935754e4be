// Stands in for the ex2D sprite plug-in: a named sprite animation, its frames and events, played once or looped.
using System.Collections.Generic;
using ex2D;

public class exSpriteAnimClip
{
	public string name;
	public bool loop;
	public float speed = 1f;
	public List<exFrameInfo> frameInfos = new List<exFrameInfo>();
	public List<exEventInfo> eventInfos = new List<exEventInfo>();
}
