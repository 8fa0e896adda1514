// Does the engine's part for the script and no more: builds the object, runs one frame for each distance on the
// command line and one more for the last stored achievements, then quits as a player quits.
using System.Globalization;
using UnityEngine;
using Steamworks;

class Program {
	static void Main(string[] args) {
		GameObject steam = new GameObject("Steam");
		steam.AddComponent<SteamManager>();
		SteamStats stats = steam.AddComponent<SteamStats>();
		steam.AddComponent<SteamAchievements>().stats = stats;

		foreach (string distance in args) {
			stats.dist = float.Parse(distance, CultureInfo.InvariantCulture);
			steam.SendMessage("Update");
		}
		steam.SendMessage("Update");
		steam.SendMessage("OnApplicationQuit");
	}
}
