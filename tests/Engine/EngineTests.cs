// Tests of the Unity engine stand-in: the player loop, coroutines, Destroy, the transform hierarchy, trigger events and PlayerPrefs.
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class EngineTests
{
	public class Counter : MonoBehaviour
	{
		public int awakes, starts, updates;
		public float waitedAt = -1f;

		void Awake() { awakes++; }

		void Start()
		{
			starts++;
			StartCoroutine(Wait());
		}

		void Update() { updates++; }

		IEnumerator Wait()
		{
			yield return new WaitForSeconds(0.5f);
			waitedAt = Time.time;
		}
	}

	public class Toucher : MonoBehaviour
	{
		public string events = "";

		void OnTriggerEnter(Collider other) { events += "enter " + other.name + ";"; }
		void OnTriggerExit(Collider other) { events += "exit " + other.name + ";"; }
	}

	public EngineTests()
	{
		UnityEngine.Engine.Reset();
		UnityEngine.Engine.FrameTime = 0.1f;
	}

	[Fact]
	public void PlayerLoopCallsAwakeStartUpdateAndRunsCoroutine()
	{
		Counter c = new GameObject("counter").AddComponent<Counter>();
		Assert.Equal(1, c.awakes);
		Assert.Equal(0, c.starts);
		UnityEngine.Engine.RunFrames(3);
		Assert.Equal(1, c.starts);
		Assert.Equal(3, c.updates);
		Assert.True(c.waitedAt < 0f);
		UnityEngine.Engine.RunFrames(5);
		Assert.Equal(0.6f, c.waitedAt, 3);
		Assert.Equal(1, c.awakes);
	}

	[Fact]
	public void DestroyMakesObjectEqualNull()
	{
		GameObject go = new GameObject("doomed");
		Counter c = go.AddComponent<Counter>();
		UnityEngine.Object.Destroy(go);
		UnityEngine.Engine.RunFrames(1);
		Assert.True(go == null);
		Assert.True(c == null);
		Assert.Null(GameObject.Find("doomed"));
	}

	[Fact]
	public void ChildFollowsMovedParent()
	{
		Transform parent = new GameObject("parent").transform;
		Transform child = new GameObject("child").transform;
		child.parent = parent;
		child.localPosition = new Vector3(1f, 0f, 0f);
		parent.position = new Vector3(10f, 0f, 0f);
		parent.localScale = new Vector3(2f, 2f, 2f);
		Assert.Equal(12f, child.position.x, 3);
		parent.rotation = Quaternion.Euler(0f, 90f, 0f);
		Assert.Equal(10f, child.position.x, 3);
		Assert.Equal(-2f, child.position.z, 3);
	}

	[Fact]
	public void TriggerEntersOnOverlapAndExitsOnParting()
	{
		GameObject ring = new GameObject("ring");
		ring.AddComponent<BoxCollider>().isTrigger = true;
		Toucher inRing = ring.AddComponent<Toucher>();
		GameObject body = new GameObject("body");
		body.transform.position = new Vector3(5f, 0f, 0f);
		body.AddComponent<SphereCollider>();
		body.AddComponent<Rigidbody>();
		Toucher inBody = body.AddComponent<Toucher>();
		UnityEngine.Engine.RunFrames(1);
		Assert.Equal("", inRing.events);
		body.transform.position = new Vector3(0.5f, 0f, 0f);
		UnityEngine.Engine.RunFrames(2);
		Assert.Equal("enter body;", inRing.events);
		Assert.Equal("enter ring;", inBody.events);
		body.transform.position = new Vector3(5f, 0f, 0f);
		UnityEngine.Engine.RunFrames(1);
		Assert.Equal("enter body;exit body;", inRing.events);

		// Without a trigger, overlapping colliders send nothing.
		ring.GetComponent<BoxCollider>().isTrigger = false;
		body.transform.position = Vector3.zero;
		UnityEngine.Engine.RunFrames(2);
		Assert.Equal("enter body;exit body;", inRing.events);
	}

	[Fact]
	public void PlayerPrefsSurviveRestart()
	{
		string dir = Path.Combine(Path.GetTempPath(), "engine-tests-" + Guid.NewGuid());
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
		try
		{
			PlayerPrefs.SetInt("level", 7);
			PlayerPrefs.SetString("name", "Tama");
			PlayerPrefs.Save();
			UnityEngine.Engine.Reset();
			Assert.Equal(7, PlayerPrefs.GetInt("level"));
			Assert.Equal("Tama", PlayerPrefs.GetString("name"));
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
			UnityEngine.Engine.Reset();
			Directory.Delete(dir, true);
		}
	}
}
