// A plain stand-in for Steam and Steamworks.NET, which can't be had here: NuGet doesn't serve Steamworks.NET, and
// Steam needs its client running. It has only the members that src/ calls, with Steamworks.NET's signatures, and keeps
// Steam's state in this process's memory. As for a game started outside the Steam client, Steam starts when
// steam_appid.txt in the working directory holds the game's app id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Steamworks {
	public class SteamManager : MonoBehaviour {
		public static bool Initialized {
			get { return SteamAPI.initialized; }
		}

		void Awake() {
			SteamAPI.Init();
		}

		void Update() {
			SteamAPI.RunCallbacks();
		}
	}

	public static class SteamAPI {
		internal static bool initialized;
		internal static AppId_t appId;
		internal static readonly List<string> unstored = new List<string>();
		internal static readonly List<Delegate> callbacks = new List<Delegate>();
		private static readonly Queue<Action> pending = new Queue<Action>();

		// Each start is a fresh Steam: nothing set, registered or queued.
		public static bool Init() {
			unstored.Clear();
			callbacks.Clear();
			pending.Clear();
			uint id = 0;
			initialized = File.Exists("steam_appid.txt") && uint.TryParse(File.ReadAllText("steam_appid.txt").Trim(), out id);
			appId = new AppId_t(id);
			if (!initialized) {
				Console.Error.WriteLine("SteamAPI.Init() failed: no steam_appid.txt holding the game's app id in the working directory");
			}
			return initialized;
		}

		public static void RunCallbacks() {
			while (pending.Count > 0) {
				pending.Dequeue()();
			}
		}

		internal static void Post<T>(T param) {
			pending.Enqueue(() => {
				foreach (Callback<T>.DispatchDelegate func in callbacks.OfType<Callback<T>.DispatchDelegate>().ToArray()) {
					func(param);
				}
			});
		}
	}

	public static class SteamUtils {
		public static AppId_t GetAppID() {
			return SteamAPI.appId;
		}
	}

	public static class SteamUserStats {
		// Marks the achievement in Steam's memory only; StoreStats sends it.
		public static bool SetAchievement(string pchName) {
			if (!SteamAPI.initialized) {
				return false;
			}
			SteamAPI.unstored.Add(pchName);
			return true;
		}

		public static bool StoreStats() {
			if (!SteamAPI.initialized) {
				return false;
			}
			foreach (string name in SteamAPI.unstored) {
				SteamAPI.Post(new UserAchievementStored_t { m_nGameID = (ulong)new CGameID(SteamAPI.appId), m_rgchAchievementName = name });
			}
			SteamAPI.unstored.Clear();
			return true;
		}
	}

	public sealed class Callback<T> {
		public delegate void DispatchDelegate(T param);

		public static Callback<T> Create(DispatchDelegate func) {
			SteamAPI.callbacks.Add(func);
			return new Callback<T>();
		}
	}

	public struct AppId_t {
		public uint m_AppId;

		public AppId_t(uint value) {
			m_AppId = value;
		}
	}

	public struct CGameID {
		public ulong m_GameID;

		// The game id of an app is its app id.
		public CGameID(AppId_t nAppID) {
			m_GameID = nAppID.m_AppId;
		}

		public static explicit operator ulong(CGameID that) {
			return that.m_GameID;
		}
	}

	public struct UserAchievementStored_t {
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		public uint m_nCurProgress;
		public uint m_nMaxProgress;
	}
}
