using UnityEngine;

public static class GameplayData
{
	// the chosen player model: the index into every parent list
	public static int PlayerInd;
	public static Player Player;
	public static bool IsTurboEnabled;

	// the race clock runs with the frames
	public static float RaceTime
	{
		get
		{
			// Race time resets on a scene load, not at race start.
			return Time.timeSinceLevelLoad;
		}
	}
}
