// Stands in for the ex2D sprite plug-in: plays sprite clips by name over the engine's frames, sending their events and stopping at the end.
using System;
using System.Collections.Generic;
using UnityEngine;
using ex2D;
using ex2D.Math;

[RequireComponent(typeof(exSprite))]
public class exSpriteAnimation : MonoBehaviour
{
	public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();
	public exSpriteAnimClip defaultAnimation;
	// Play state is not copied by Instantiate, as in Unity.
	[NonSerialized] Dictionary<string, exSpriteAnimState> m_States = new Dictionary<string, exSpriteAnimState>();
	[NonSerialized] exSpriteAnimState m_Cur;
	[NonSerialized] bool m_Playing, m_Started, m_DefaultSaved;
	[NonSerialized] exAtlas m_DefaultAtlas;
	[NonSerialized] int m_DefaultIndex;

	exSprite sprite { get { return GetComponent<exSprite>(); } }

	// A clip of no name (the cats' CharaAnime.None) is none, as a name that no clip has.
	public exSpriteAnimState GetAnimation(string name)
	{
		exSpriteAnimState state;
		if (name == null) return null;
		if (m_States.TryGetValue(name, out state)) return state;
		exSpriteAnimClip clip = animations.Find(c => c != null && c.name == name);
		if (clip == null) return null;
		return m_States[name] = new exSpriteAnimState(clip);
	}

	public exSpriteAnimState GetCurrentAnimation() { return m_Cur; }

	public bool IsPlaying(string name = "")
	{
		return m_Playing && m_Cur != null && (string.IsNullOrEmpty(name) || m_Cur.name == name);
	}

	public void Play(string name)
	{
		SaveDefault();
		m_Cur = GetAnimation(name);
		m_Playing = m_Cur != null;
		m_Started = false;
		if (m_Cur == null) return;
		m_Cur.time = 0f;
		ShowFrame();
	}

	public void PlayDefault() { if (defaultAnimation != null) Play(defaultAnimation.name); }

	public void Stop()
	{
		if (m_Cur != null) m_Cur.time = 0f;
		m_Cur = null;
		m_Playing = false;
	}

	public void SetFrame(string name, int index)
	{
		SaveDefault();
		m_Playing = false;
		m_Cur = GetAnimation(name);
		if (m_Cur == null || m_Cur.frameTimes.Count == 0) return;
		m_Cur.time = index > 0 ? m_Cur.frameTimes[Mathf.Min(index, m_Cur.frameTimes.Count) - 1] : 0f;
		ShowFrame();
	}

	public int GetCurFrameIndex()
	{
		if (m_Cur == null) return 0;
		float time = m_Cur.time;
		int i = m_Cur.frameTimes.FindIndex(t => time < t);
		return i < 0 ? Mathf.Max(0, m_Cur.frameTimes.Count - 1) : i;
	}

	public void SetDefaultSprite()
	{
		if (m_DefaultSaved && sprite != null) sprite.SetSprite(m_DefaultAtlas, m_DefaultIndex);
	}

	void SaveDefault()
	{
		if (m_DefaultSaved || sprite == null) return;
		m_DefaultSaved = true;
		m_DefaultAtlas = sprite.atlas;
		m_DefaultIndex = sprite.index;
	}

	void ShowFrame()
	{
		if (m_Cur.clip.frameInfos.Count == 0 || sprite == null) return;
		exFrameInfo frame = m_Cur.clip.frameInfos[GetCurFrameIndex()];
		sprite.SetSprite(frame.atlas, frame.index);
	}

	void Update()
	{
		if (!m_Playing || m_Cur == null) return;
		exSpriteAnimState state = m_Cur;
		float from = state.time;
		float to = from + Time.deltaTime * state.clip.speed;
		bool first = !m_Started;
		m_Started = true;
		if (state.clip.loop && state.length > 0f && to >= state.length)
		{
			if (!Send(state, from, state.length, first)) return;
			from = 0f;
			first = true;
		}
		to = exMath.Wrap(to, state.length, state.clip.loop);
		state.time = to;
		if (!Send(state, from, to, first)) return;
		ShowFrame();
		if (!state.clip.loop && to >= state.length) Stop();
	}

	// Sends the events between two times; false when one of them played or stopped another clip.
	bool Send(exSpriteAnimState state, float from, float to, bool withFrom)
	{
		foreach (exEventInfo e in state.clip.eventInfos.ToArray())
		{
			if ((e.time > from || withFrom && e.time == from) && e.time <= to)
			{
				gameObject.SendMessage(e.methodName, e.param, SendMessageOptions.DontRequireReceiver);
				if (m_Cur != state || !m_Playing) return false;
			}
		}
		return true;
	}
}
