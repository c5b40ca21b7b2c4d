/*
 * Plays a race through the particle code and prints what shows after each event. Main builds a
 * RaceScene with THREE1 and shots on, then calls step for each event. step raises the event,
 * prints the visible particles through describe, and, when given frames, runs them and prints
 * again so timed particles can be seen ending. At the end the scene is torn down and the objects
 * left are counted.
 */
using System;
using UnityEngine;

// Does Unity's part: builds the race scene, runs the frames, and raises the game's events as the rest of the game would.
// After each event, one line: the particle objects that show, and where.
public static class Program
{
	public static void Main()
	{
		RaceScene scene = new RaceScene(CoreConfig.PlayersCategories.THREE1, CoreConfig.GameShots.ON);
		// Start runs only inside a frame, so this first frame must come before any event is
		// raised.
		Engine.RunFrames(1);
		Console.WriteLine("start: " + describe());
		// 50 frames is one second of race time at the stub's 0.02 s step.
		step("take turbo", () => EventManager.OnTakeTurbo(null), 50);
		step("destroy turbo", () => EventManager.OnDestroyTurbo(null), 50);
		step("take coin", () => EventManager.OnTakeCoin(null), 50);
		step("player fall", () => EventManager.OnPlayerFall(null), 50);
		// The camera goes from z -5 to 5, the player from 0 to 10 and the opponent from 20 to 30,
		// which leaves the spot where the player fell behind the camera; the one frame lets
		// FixedUpdate run with the new positions.
		step("camera and player pass the crack", () => move(10f, scene.cameraObject, scene.player, scene.opponent), 1);
		// These on and off states are not timed, so no frames follow them.
		step("enable immune", () => EventManager.OnEnableImmune(null), 0);
		step("disable immune", () => EventManager.OnDisableImmune(null), 0);
		step("enable turbo", () => EventManager.OnEnableTurbo(null), 0);
		step("disable turbo", () => EventManager.OnDisableTurbo(null), 0);
		step("enable slipstream", () => EventManager.OnEnableSlipSteam(null), 0);
		step("disable slipstream", () => EventManager.OnDisableSlipSteam(null), 0);
		step("enable good reductive", () => EventManager.OnEnableGoodReductive(null), 0);
		step("disable good reductive", () => EventManager.OnDisableGoodReductive(null), 0);
		step("enable evil reductive", () => EventManager.OnEnableEvilReductive(null), 0);
		step("disable evil reductive", () => EventManager.OnDisableEvilReductive(null), 0);
		Transform opponent = scene.opponent.transform;
		step("convert reductive", () => EventManager.OnConvertReductive(null, new ConvertReductiveEventArgs { MyTransform = opponent }), 50);
		step("player hit from the front", () => EventManager.OnPlayerHit(null, new PlayerHitEventArgs { FrontHit = true }), 50);
		step("player hit from behind", () => EventManager.OnPlayerHit(null, new PlayerHitEventArgs { FrontHit = false }), 50);
		// One unit in front of the opponent along z, (2, 0, 29) after the move.
		Vector3 contact = opponent.position - new Vector3(0f, 0f, 1f);
		step("opponent hit from the front", () => EventManager.OnOpponentHit(null, new OpponentHitEventArgs { ContactPoint = contact, MyTransform = opponent }), 50);
		step("opponent hit from behind", () => EventManager.OnOpponentHit(null, new OpponentHitEventArgs { ContactPoint = contact, MyTransform = opponent, BackHit = true }), 50);
		GameplayData.IsTurboEnabled = true;
		step("opponent explosion with turbo", () => EventManager.OnOpponentExplosion(null, new OpponentExplosionEventArgs { MyTransform = opponent }), 50);
		// IsTurboEnabled is a static, so it is set back here for the next raise to take the other
		// branch.
		GameplayData.IsTurboEnabled = false;
		step("opponent explosion without turbo", () => EventManager.OnOpponentExplosion(null, new OpponentExplosionEventArgs { MyTransform = opponent }), 50);
		bool hit = false;
		// Subscribed before the shot is raised so the hit is not missed; the handler stays on the
		// static event for the rest of the run.
		EventManager.ShotHitPlayer += (sender, e) => hit = true;
		step("opponent shot", () => EventManager.OnOpponentShot(null, new OpponentShotEventArgs { ParticleParent = scene.shotParent.transform }), 20);
		// At most 500 frames, ten seconds; the line below prints whether or not the hit came.
		for (int frame = 0; frame < 500 && !hit; frame++)
		{
			Engine.RunFrames(1);
		}
		Console.WriteLine("shot hit player: " + describe());
		step("end race", () => EventManager.OnEndRace(null), 0);
		Engine.EndScene();
		// Inactive objects are counted too, so prefabs left behind would show up here.
		Console.WriteLine("scene ended: " + UnityEngine.Object.FindObjectsOfType<Transform>(true).Length + " objects left");
	}

	private static void step(string label, Action raise, int frames)
	{
		raise();
		Console.WriteLine(label + ": " + describe());
		if (frames > 0)
		{
			Engine.RunFrames(frames);
			Console.WriteLine("  after " + frames + " frames: " + describe());
		}
	}

	private static string describe()
	{
		string shown = string.Join(", ", RaceScene.ActiveParticles());
		return shown == "" ? "none" : shown;
	}

	private static void move(float z, params GameObject[] objects)
	{
		foreach (GameObject moved in objects)
		{
			moved.transform.Translate(new Vector3(0f, 0f, z));
		}
	}
}
