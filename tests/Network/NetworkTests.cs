// The network part: a user created, its game backed up and restored through WebRequest/HTTPRequest2 against the
// server stand-in (stubs/GameServer), server errors reaching the callers' error paths, SaveDataManager's save data,
// JSONSerializer's numbers and a missing asset bundle's error.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the same xUnit collection never run in parallel, which these tests need because they
/// share the engine, the HTTP singletons, the server and one environment variable.
/// </summary>
[Collection("Engine")]
public class NetworkTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts with a reset engine, a
	/// started server and HTTP pointed at the localhost host, saving under a temp folder named by
	/// process id.
	/// </summary>
	public NetworkTests()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "network-tests-" + Environment.ProcessId));
		UnityEngine.Engine.Reset();
		UnityEngine.Engine.FrameTime = 0.1f;
		GameServer.Start();
		Singleton<HTTP>.I.HttpHostType = HTTP_HOST.LOCALHOST;
		Singleton<HTTP>.I.Start();
	}

	/// <summary>
	/// Undoes the constructor after each test so the next one starts from a reset engine with no
	/// server running.
	/// </summary>
	public void Dispose()
	{
		GameServer.Stop();
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
		UnityEngine.Engine.Reset();
	}

	// Runs the player loop until the answer has come back.
	static void RunUntil(Func<bool> done)
	{
		// At most 500 frames with 5 ms sleeps, so about 2.5 s of sleeping; the final assert fails
		// the test instead of letting it hang.
		for (int i = 0; i < 500 && !done(); i++) {
			UnityEngine.Engine.RunFrames(1);
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	static WebRequest CreateUser()
	{
		// UIController.sInstance and its m_NetworkConnectPanel are set before CreateUserData runs,
		// and the UI object stays inactive.
		GameObject ui = new GameObject("UI");
		ui.SetActive(false);
		UIController.sInstance = ui.AddComponent<UIController>();
		UIController.sInstance.m_NetworkConnectPanel = new GameObject("NetworkConnectPanel");
		WebRequest web = new GameObject("WebRequest").AddComponent<WebRequest>();
		web.CreateUserData();
		RunUntil(() => web.m_CreateFlag);
		return web;
	}

	[Fact]
	public void UserCreatedAndGameBackedUpAndRestored()
	{
		CreateUser();
		// Single also checks that exactly one user exists on the server.
		ServerUser user = GameServer.Users.Single();
		Assert.Equal(NetworkNative.getUniqueDeviceId(), user.DeviceId);
		Assert.True(PlayerController.GetUserId() > 0);

		SaveDataModel data = new SaveDataModel();
		data.user = new UserModel();
		data.user.lv = 7;
		data.user.money = 1234;
		data.user.name = "Neko";
		SaveDataManager.write(data);
		string json = SaveDataManager.GetSaveData();
		bool? backedUp = null;
		// The test waits on the server's stored copy, then checks that the callback reported
		// success and that the server holds the local JSON string unchanged.
		SaveDataManager.Backup(json, ok => backedUp = ok);
		RunUntil(() => user.SaveData != null);
		Assert.True(backedUp);
		Assert.Equal(json, user.SaveData);

		// With the local key deleted, the values read below can only come from the restore.
		PlayerPrefs.DeleteKey(SaveDataManager.SAVE_DATA_KEY);
		bool restored = false;
		GameController.Restore(user.Id.ToString(), () => restored = true, errors => Assert.Fail("restore failed"));
		RunUntil(() => restored);
		SaveDataModel back = SaveDataManager.read();
		Assert.Equal(7, back.user.lv);
		Assert.Equal(1234, back.user.money);
		Assert.Equal("Neko", back.user.name);
	}

	[Fact]
	public void ServerErrorsReachTheCallersErrorPaths()
	{
		CreateUser();
		UseRubyModel answer = null;
		// The error answer still reaches the success callback as a model carrying its error code.
		Singleton<HTTPRequest2>.I.RequestAPI<UseRubyModel>("/gold/use", HTTP.MakePostParams2("type", "1", "amount", "999"), r => answer = r);
		RunUntil(() => answer != null);
		Assert.Equal(ErrorCode.ERR_GOLD_LACK_GOLD, answer.GetErrorCode());
		Assert.True(answer.IsErrorHarmless());

		bool failed = false;
		// An unknown path must take the failure callback, never the answer callback.
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/no/such/api", r => Assert.Fail("answered"), () => failed = true);
		RunUntil(() => failed);

		System.Collections.Generic.List<string> errors = null;
		// An unknown user id reaches the error callback, whose list starts with "1".
		GameController.Restore("999", () => Assert.Fail("restored"), e => errors = e);
		RunUntil(() => errors != null);
		Assert.Equal("1", errors[0]);
	}

	[Fact]
	public void SaveDataManagerWritesAndReadsTheGame()
	{
		SaveDataModel data = new SaveDataModel();
		data.user = new UserModel();
		data.user.id = 3;
		data.user.lv = 12;
		data.version = Property.SAVE_DATA_VERSION;
		SaveDataManager.write(data);
		SaveDataModel back = SaveDataManager.read();
		Assert.Equal(3, back.user.id);
		Assert.Equal(12, back.user.lv);
		Assert.Equal(Property.SAVE_DATA_VERSION, back.version);

		// After SetDirty, GetSaveData returns exactly the string stored under the backup key.
		PlayerPrefs.SetString(SaveDataManager.BACKUP_SAVE_DATA_KEY, "{\"version\":1}");
		SaveDataManager.SetDirty();
		Assert.Equal("{\"version\":1}", SaveDataManager.GetSaveData());
	}

	public class Distance
	{
		public double meters;
	}

	[Fact]
	public void JSONSerializerWritesAndReadsADoubleField()
	{
		Distance d = new Distance();
		d.meters = 1234.5;
		// 1234.5 is exact in binary floating point, so the round trip can be compared with plain
		// equality.
		Assert.Equal(1234.5, Nyanko.JSONSerializer.Deserialize<Distance>(Nyanko.JSONSerializer.Serialize(d)).meters);
	}

	[Fact]
	public void AMissingAssetBundleCompletesWithAnError()
	{
		ErrorCode? code = null;
		LoadCommand command = new LoadCommand("NoSuchBundle", DynamicAtlas.ResourceLoader.PRIORITY.HIGH, 1);
		// Only the completion callback's error argument is recorded; the two progress callbacks do
		// nothing.
		HTTP.RequestAssetBundles2("http://localhost:8110/no/NoSuchBundle.android.unity3d", command, i => { }, p => { }, (list, error, c) => code = error, 10f);
		RunUntil(() => code != null);
		Assert.Equal(ErrorCode.ERR_UNKNOWN, code);
	}
}
