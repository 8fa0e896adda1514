using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Steamworks;
using Xunit;

// One class: the stand-ins are static, and xunit runs classes in parallel.
public class SteamAchievementsTests : IDisposable {
	/// <summary>
	/// xunit makes a new instance for each test, so each test gets its own folder.
	/// </summary>
	private readonly string folder = Directory.CreateTempSubdirectory().FullName;
	private readonly string startFolder = Directory.GetCurrentDirectory();
	private readonly TextWriter console = Console.Out;
	private readonly StringWriter output = new StringWriter();
	private GameObject steam;
	private SteamStats stats;

	public SteamAchievementsTests() {
		Directory.SetCurrentDirectory(folder);
		Console.SetOut(output);
	}

	public void Dispose() {
		Console.SetOut(console);
		Directory.SetCurrentDirectory(startFolder);
		Directory.Delete(folder, true);
	}

	// Builds the object as the example does, with Steam started or not.
	private void Start(bool steamRunning) {
		if (steamRunning) {
			File.WriteAllText("steam_appid.txt", "480");
		}
		steam = new GameObject("Steam");
		steam.AddComponent<SteamManager>();
		stats = steam.AddComponent<SteamStats>();
		steam.AddComponent<SteamAchievements>().stats = stats;
	}

	private string[] Lines() {
		// Empty output splits to an empty array, which Assert.Empty expects.
		return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
	}

	// Runs one frame at the distance and returns what it logged.
	private string[] Frame(float dist) {
		output.GetStringBuilder().Clear();
		stats.dist = dist;
		steam.SendMessage("Update");
		return Lines();
	}

	[Fact]
	public void UnlocksEachAchievementOnceItsDistanceIsReachedAndReportsItStored() {
		Start(true);
		Assert.Empty(Frame(4));
		// Components get Update in the order they were added, so SteamManager runs the callbacks
		// that StoreStats queued before the script updates, and lines can arrive a frame after the
		// change that caused them.
		Assert.Equal(new[] { "Achievement 'k_1' unlocked!", "Achievement 'k_3' unlocked!" }, Frame(10));
		Assert.Equal(new[] { "Achievement 'k_5' unlocked!", "Achievement 'k_10' unlocked!" }, Frame(10));
		Assert.Empty(Frame(10));
	}

	[Fact]
	public void NothingUnlocksWhileSteamIsNotRunning() {
		Start(false);
		Assert.Empty(Frame(1113));
		Assert.Empty(Frame(1113));

		// Steam starts later and the script is enabled again: every achievement is still to unlock.
		File.WriteAllText("steam_appid.txt", "480");
		// Its Awake calls SteamAPI.Init again, which now finds the file and clears every
		// registered callback and queued action.
		steam.AddComponent<SteamManager>();
		steam.SendMessage("OnEnable");
		Assert.Equal(315, Frame(1113).Length);
	}

	[Fact]
	public void ReportsProgressOfThisGameAndIgnoresOtherGames() {
		Start(true);
		// 480 is the app id that Start wrote, so only the first message is of this game.
		steam.SendMessage("OnAchievementStored", new UserAchievementStored_t { m_nGameID = 480, m_rgchAchievementName = "k_20", m_nCurProgress = 3, m_nMaxProgress = 10 });
		steam.SendMessage("OnAchievementStored", new UserAchievementStored_t { m_nGameID = 730, m_rgchAchievementName = "k_25" });
		Assert.Equal(new[] { "Achievement 'k_20' progress callback, (3,10)" }, Lines());
	}

	[Fact]
	public void QuitKillsTheProcessOutsideTheEditorOnly() {
		File.WriteAllText("steam_appid.txt", "480");
		// Runs the built example as its own process with distances 2 and 4, since the test expects
		// that process to end with exit code 137.
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
		start.ArgumentList.Add("2");
		start.ArgumentList.Add("4");
		using (Process example = Process.Start(start)) {
			string printed = example.StandardOutput.ReadToEnd();
			example.WaitForExit();
			Assert.Equal("Achievement 'k_1' unlocked!\nAchievement 'k_3' unlocked!\n", printed);
			Assert.Equal(137, example.ExitCode);
		}

		// In the editor, quitting leaves this test's own process running.
		Start(true);
		Application.isEditor = true;
		try {
			steam.SendMessage("OnApplicationQuit");
		} finally {
			// isEditor is static and shared by all tests, so it goes back to false even if the
			// call throws.
			Application.isEditor = false;
		}
	}
}
