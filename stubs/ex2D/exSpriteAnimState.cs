// Stands in for the ex2D sprite plug-in: the play state of one clip in an exSpriteAnimation (time and frame ends).
using System.Collections.Generic;

public class exSpriteAnimState
{
	public exSpriteAnimClip clip;
	public string name;
	public float time;
	public float length;
	public List<float> frameTimes = new List<float>();

	public exSpriteAnimState(exSpriteAnimClip clip)
	{
		this.clip = clip;
		name = clip.name;
		foreach (ex2D.exFrameInfo f in clip.frameInfos) frameTimes.Add(length += f.length);
	}
}
