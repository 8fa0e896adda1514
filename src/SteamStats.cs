using UnityEngine;

// The game's own stats, which the game sets.
public class SteamStats : MonoBehaviour {
	// The distance the player has covered
	public float dist;
}
