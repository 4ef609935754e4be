// Rules of the core own types: Encryption/AES round trip, GameString by language, PrefsAccessor across a restart.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class CoreTypesTests
{
	/// <summary>
	/// Resolves the repository's src folder from this file's compile-time path, two folders up from
	/// its own folder; for example tests/Core/CoreTypesTests.cs gives &lt;repo&gt;/src.
	/// </summary>
	static string SrcDir([CallerFilePath] string path = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "..", "src"));
	}

	[Fact]
	public void EncryptionRoundTrip()
	{
		string token = Encryption.EncryptRJ256("467710");
		Assert.NotEqual("467710", token);
		Assert.DoesNotContain("+", token);
		Assert.DoesNotContain("/", token);
		Assert.Equal("467710", Encryption.DecryptRJ256(token));
		Assert.True(Encryption.EncryptionCheck("zalbetix"));

		byte[] data = Encoding.UTF8.GetBytes("asset bundle bytes");
		byte[] cipher = AES.Encrypt(data, "cipher-key");
		Assert.NotEqual(data, cipher);
		Assert.Equal(data, AES.Decrypt(cipher, "cipher-key"));
	}

	[Fact]
	public void GameStringByLanguage()
	{
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(SrcDir(), "Resources"));
		// The language is static state shared with other tests, so it is saved here and put back
		// in the finally block.
		Property.LANGUAGES language = Property.LanguageIndex;
		try {
			Property.LanguageIndex = Property.LANGUAGES.JP;
			Assert.Equal("ねこの島", GameString.GetString("GAME_TITLE"));
			Property.LanguageIndex = Property.LANGUAGES.EN;
			Assert.Equal("Cat Island", GameString.GetString("GAME_TITLE"));
			Assert.Equal("apple Tree", GameString.GetStringInSentence("APPLETREE"));
			Assert.Equal("A network error occurred.\nPlease try again.", GameString.GetString("NETWORK_ERROR_FATAL", false));
			Assert.Equal("ねこの島", GameString.GetJpString("GAME_TITLE"));
			// A missing key comes back as the key itself by default, and as null when the second
			// argument is false.
			Assert.Equal("NO_SUCH_KEY", GameString.GetString("NO_SUCH_KEY"));
			Assert.Null(GameString.GetString("NO_SUCH_KEY", false));
		} finally {
			Property.LanguageIndex = language;
		}
	}

	[Fact]
	public void PrefsAccessorKeepsValueAcrossRestart()
	{
		// A temporary folder named by process id keeps these prefs apart from other processes.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "core-types-tests-" + Environment.ProcessId));
		try {
			PrefsAccessor.SetUseBGM(false);
			PrefsAccessor.SetButterflyTerm("20261210", "AM");
			// Resetting the engine between the writes and the reads stands in for a restart, so
			// the values must come back from disk.
			Engine.Reset();
			Assert.False(PrefsAccessor.GetUseBGM());
			Assert.Equal("20261210AM", PrefsAccessor.GetButterflyTerm());
			// Sound effects are never set here, so true is their default.
			Assert.True(PrefsAccessor.GetUseSE());
		} finally {
			// Clears the override and resets the engine so later tests do not read this folder's
			// prefs.
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
			Engine.Reset();
		}
	}
}
