// Tests of the plug-in stand-ins: ex2D sprite animation, iTween and MiniJSON.
using System.Collections.Generic;
using ex2D;
using Facebook.MiniJSON;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PluginTests
{
	public class Receiver : MonoBehaviour
	{
		public List<object> calls = new List<object>();
		void OnHit(object param) { calls.Add(param); }
		void Done() { calls.Add("done"); }
	}

	[Fact]
	public void SpriteAnimationPlaysClipFiresEventAndEnds()
	{
		Engine.Reset();
		GameObject go = new GameObject("cat");
		Receiver receiver = go.AddComponent<Receiver>();
		exSpriteAnimation anim = go.AddComponent<exSpriteAnimation>();
		exAtlas atlas = new exAtlas();
		exSpriteAnimClip clip = new exSpriteAnimClip { name = "walk" };
		for (int i = 0; i < 3; i++) clip.frameInfos.Add(new exFrameInfo { atlas = atlas, index = 10 + i, length = 0.1f });
		clip.eventInfos.Add(new exEventInfo { time = 0.15f, methodName = "OnHit", param = "mid" });
		anim.animations.Add(clip);

		anim.Play("walk");
		Assert.True(anim.IsPlaying("walk"));
		Engine.RunFrames(5);
		Assert.Equal(1, anim.GetCurFrameIndex());
		Assert.Equal(new object[] { "mid" }, receiver.calls);
		Engine.RunFrames(10);
		Assert.False(anim.IsPlaying());
		Assert.Equal(12, go.GetComponent<exSprite>().index);
		Assert.Single(receiver.calls);
	}

	[Fact]
	public void MoveToReachesTargetOverFrames()
	{
		Engine.Reset();
		GameObject go = new GameObject("fish");
		Receiver receiver = go.AddComponent<Receiver>();
		iTween.MoveTo(go, iTween.Hash("position", new Vector3(3f, 0f, 0f), "time", 0.5f, "easetype", iTween.EaseType.linear, "oncomplete", "Done"));

		Engine.RunFrames(5);
		Assert.InRange(go.transform.position.x, 0.5f, 2.5f);
		Assert.Empty(receiver.calls);
		Engine.RunFrames(20);
		Assert.Equal(new Vector3(3f, 0f, 0f), go.transform.position);
		Assert.Equal(new object[] { "done" }, receiver.calls);
		Assert.Null(go.GetComponent<iTween>());
	}

	[Fact]
	public void MiniJsonRoundTripsNestedObject()
	{
		Dictionary<string, object> cat = new Dictionary<string, object>
		{
			{ "name", "tama" },
			{ "level", 3L },
			{ "items", new List<object> { 1L, "bell", true, null } },
			{ "home", new Dictionary<string, object> { { "island", "south" }, { "rate", 0.5 } } }
		};
		string json = Json.Serialize(cat);
		Dictionary<string, object> back = (Dictionary<string, object>)Json.Deserialize(json);

		Assert.Equal("tama", back["name"]);
		Assert.Equal(3L, back["level"]);
		Assert.Equal(new List<object> { 1L, "bell", true, null }, back["items"]);
		Assert.Equal(0.5, ((Dictionary<string, object>)back["home"])["rate"]);
		Assert.Equal(json, Json.Serialize(back));
	}
}
