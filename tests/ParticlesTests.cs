/*
 * Checks the ParticlesManager against the race scene. start builds a scene and runs the one frame
 * that calls Start. Dispose, which xUnit calls after each test on that test's own instance, ends
 * the scene, so the next test begins with no objects and the clock at zero. A particle counts as
 * showing when a ParticleSystem under it is active in the hierarchy, and the chosen model is index
 * 1, the PlayerInd the scene sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// the game keeps its state in statics
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's race scene, raises the game's events through EventManager and runs frames through the stand-in.
public class ParticlesTests : IDisposable
{
	private const CoreConfig.PlayersCategories THREE1 = CoreConfig.PlayersCategories.THREE1;
	private const CoreConfig.PlayersCategories THREE2 = CoreConfig.PlayersCategories.THREE2;
	private RaceScene scene;

	private ParticlesManager manager => scene.manager;

	private void start(CoreConfig.PlayersCategories category = THREE1, CoreConfig.GameShots shots = CoreConfig.GameShots.ON)
	{
		scene = new RaceScene(category, shots);
		Engine.RunFrames(1);
	}

	public void Dispose()
	{
		Engine.EndScene();
	}

	/// <summary>
	/// Passing false makes an object that is off, or has an ancestor that is off, yield no systems.
	/// </summary>
	private static bool shows(GameObject particle)
	{
		return particle.GetComponentsInChildren<ParticleSystem>(false).Length > 0;
	}

	/// <summary>
	/// Inactive objects are included because prefabs sit under the inactive holder; [0] is the
	/// first system found, the prefab's own placeholder system.
	/// </summary>
	private static float duration(GameObject prefab)
	{
		return prefab.GetComponentsInChildren<ParticleSystem>(true)[0].duration;
	}

	/// <summary>
	/// Single throws on zero or several matches, so this also asserts that the name is unique among
	/// all objects, inactive ones too.
	/// </summary>
	private static GameObject find(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<Transform>(true).Single(t => t.gameObject.name == name).gameObject;
	}

	// on until the given time has passed in race time, then off
	private static void assertShowsFor(GameObject particle, float seconds)
	{
		// The division truncates: 0.51 s gives 25 frames, so the particle must still show after 24
		// more frames and be gone after 26.
		int frames = (int)(seconds / Time.fixedDeltaTime);
		Engine.RunFrames(frames - 1);
		Assert.True(shows(particle));
		Engine.RunFrames(2);
		Assert.False(shows(particle));
	}

	// on for the chosen model only, the front one only with THREE1, then all off
	private static void assertOnOff(Action<object> enable, Action<object> disable, List<GameObject> parents, List<GameObject> frontParents = null)
	{
		enable(null);
		Assert.True(shows(parents[1]));
		Assert.False(shows(parents[0]));
		if (frontParents != null)
		{
			// Front parents are expected to show only with THREE1, the one category in which they
			// are built.
			Assert.Equal(CoreConfig.Instance.playersCategory == THREE1, shows(frontParents[1]));
		}
		disable(null);
		Assert.Empty(RaceScene.ActiveParticles());
	}

	[Theory]
	[InlineData(THREE1, CoreConfig.GameShots.ON)]
	[InlineData(THREE2, CoreConfig.GameShots.OFF)]
	public void StartPutsAParticleOnEveryParentFillsThePoolsAndTurnsAllOff(CoreConfig.PlayersCategories category, CoreConfig.GameShots shots)
	{
		start(category, shots);
		foreach (FieldInfo field in typeof(ParticlesManager).GetFields().Where(f => f.FieldType == typeof(List<GameObject>)))
		{
			bool built = category == THREE1 || !field.Name.Contains("Front");
			foreach (GameObject parent in (List<GameObject>)field.GetValue(manager))
			{
				ParticleSystem[] systems = parent.GetComponentsInChildren<ParticleSystem>(true);
				Assert.Equal(built ? 1 : 0, systems.Length);
				// The placeholder prefab sits at local (0, 1, 0), so a zero local position means
				// the particle was moved onto its parent's origin.
				Assert.All(systems, s => Assert.Equal(Vector3.zero, s.transform.parent.localPosition));
			}
		}
		string[] names = UnityEngine.Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject.name).ToArray();
		foreach (FieldInfo field in typeof(ParticlesManager).GetFields().Where(f => f.Name.EndsWith("InstancesAmount")))
		{
			string pool = field.Name.Replace("InstancesAmount", "");
			// Pools whose field names start with shot are expected empty with shots off; the rest
			// hold exactly their amount, named in order, e.g. an amount of 3 gives pool_1, pool_2,
			// pool_3. The underscore keeps shotStart_ names out of the shot pool.
			int amount = pool.StartsWith("shot") && shots == CoreConfig.GameShots.OFF ? 0 : (int)field.GetValue(manager);
			Assert.Equal(Enumerable.Range(1, amount).Select(i => pool + "_" + i), names.Where(n => n.StartsWith(pool + "_")));
		}
		Assert.Contains("fallCrackPlayer_1", names);
		// turboCamRays holds a ParticleSystem too, so it must also be off after Start.
		Assert.Empty(RaceScene.ActiveParticles());
	}

	[Fact]
	public void TakeTurboDestroyTurboAndTakeCoinShowTheChosenModelsParticleForTheLongestDuration()
	{
		// Built without start() so the longer system is in the prefab before the first frame runs
		// Start.
		scene = new RaceScene(THREE1, CoreConfig.GameShots.ON);
		GameObject longer = new GameObject("longer");
		longer.transform.parent = manager.takeTurboPlayerPrefab.transform;
		// The test expects these 0.51 s, the longest of the prefab's systems, to set the time.
		longer.AddComponent<ParticleSystem>().duration = 0.51f;
		Engine.RunFrames(1);
		foreach (Action<object> raise in new Action<object>[] { EventManager.OnTakeTurbo, EventManager.OnDestroyTurbo })
		{
			raise(null);
			Assert.False(shows(manager.takeTurboPlayerParent[0]));
			assertShowsFor(manager.takeTurboPlayerParent[1], 0.51f);
		}
		EventManager.OnTakeCoin(null);
		assertShowsFor(manager.takeCoinPlayerParent[1], duration(manager.takeCoinPlayerPrefab));
	}

	[Fact]
	public void PlayerFallShowsTheFallParticleAndTheCrackUntilTheCameraPassesIt()
	{
		start();
		// The crack is expected at the player's x and z at the fall, with y 0.10.
		scene.player.transform.position = new Vector3(3f, 2f, 4f);
		EventManager.OnPlayerFall(null);
		assertShowsFor(manager.fallPlayerParent[1], duration(manager.fallPlayerPrefab));
		Assert.Equal(new[] { "fallCrackPlayer_1 (3.00, 0.10, 4.00)" }, RaceScene.ActiveParticles());
		// Camera z 5 is past the crack at z 4; one frame later the crack is expected to be gone.
		scene.cameraObject.transform.position = new Vector3(0f, 2f, 5f);
		Engine.RunFrames(1);
		Assert.Empty(RaceScene.ActiveParticles());
	}

	[Theory]
	[InlineData(THREE1)]
	[InlineData(THREE2)]
	public void ImmuneTurboSlipstreamAndReductivesShowOnTheChosenModelUntilTurnedOff(CoreConfig.PlayersCategories category)
	{
		start(category);
		assertOnOff(EventManager.OnEnableImmune, EventManager.OnDisableImmune, manager.immunePlayerParent);
		assertOnOff(EventManager.OnEnableTurbo, EventManager.OnDisableTurbo, manager.turboPlayerBackParent, manager.turboPlayerFrontParent);
		assertOnOff(EventManager.OnEnableSlipSteam, EventManager.OnDisableSlipSteam, manager.comboPlayerBackParent, manager.comboPlayerFrontParent);
		assertOnOff(EventManager.OnEnableGoodReductive, EventManager.OnDisableGoodReductive, manager.comboPlayerBackParent, manager.comboPlayerFrontParent);
		assertOnOff(EventManager.OnEnableEvilReductive, EventManager.OnDisableEvilReductive, manager.takeEvilReductivePlayerParent);
		// DisableTurbo is expected to turn the camera rays off even when they were turned on by
		// hand.
		manager.turboCamRays.SetActive(true);
		EventManager.OnDisableTurbo(null);
		Assert.False(manager.turboCamRays.activeSelf);
	}

	[Fact]
	public void ConvertReductiveShowsAPoolParticleOnTheTransformForTheConvertDuration()
	{
		start();
		EventManager.OnConvertReductive(null, new ConvertReductiveEventArgs { MyTransform = scene.opponent.transform });
		GameObject particle = find("convertReductive_1");
		// The pool particle is expected under the opponent, at its world position (2, 0, 20).
		Assert.Equal(new[] { "Opponent/convertReductive_1 (2.00, 0.00, 20.00)" }, RaceScene.ActiveParticles());
		assertShowsFor(particle, duration(manager.convertReductivePrefab));
		// Once its time ends, it is expected back at the root, off any racer.
		Assert.Null(particle.transform.parent);
	}

	[Fact]
	public void APlayerHitFromTheFrontOrByAShotShowsTheHitParticle()
	{
		start();
		EventManager.OnPlayerHit(null, new PlayerHitEventArgs { FrontHit = false });
		Assert.Empty(RaceScene.ActiveParticles());
		EventManager.OnPlayerHit(null, new PlayerHitEventArgs { FrontHit = true });
		assertShowsFor(manager.hitPlayerParent[1], duration(manager.hitPlayerPrefab));
		EventManager.OnShotHitPlayer(null);
		// A shot hit shows the hit particle again after the timed one has ended.
		Assert.True(shows(manager.hitPlayerParent[1]));
	}

	[Theory]
	[InlineData(false, "Opponent/hitOpponent_1 (1.00, 0.00, 18.50)")]
	[InlineData(true, "Opponent/hitOpponent_1 (1.00, 0.00, 18.50), Opponent/hitSmoke_1 (2.00, 0.50, 20.00)")]
	public void AnOpponentHitShowsTheHitAtTheContactAndSmokeOnlyFromBehind(bool backHit, string shown)
	{
		start();
		EventManager.OnOpponentHit(null, new OpponentHitEventArgs { ContactPoint = new Vector3(1f, 0f, 19f), MyTransform = scene.opponent.transform, BackHit = backHit });
		// Both particles are expected under the opponent: the hit near the contact (1, 0, 19), and
		// smoke only with BackHit.
		Assert.Equal(shown, string.Join(", ", RaceScene.ActiveParticles()));
	}

	[Theory]
	[InlineData(true, "Opponent/explosionTurbo_1 (2.00, 2.00, 20.00)")]
	[InlineData(false, "Opponent/explosionHit_1 (2.00, 1.00, 20.00)")]
	public void AnOpponentExplosionShowsTheTurboExplosionOnlyWithTurbo(bool turbo, string shown)
	{
		start();
		// RaceScene sets this static back to false on each build, so the value does not carry into
		// the next test.
		GameplayData.IsTurboEnabled = turbo;
		EventManager.OnOpponentExplosion(null, new OpponentExplosionEventArgs { MyTransform = scene.opponent.transform });
		Assert.Equal(new[] { shown }, RaceScene.ActiveParticles());
	}

	[Fact]
	public void AnOpponentShotFliesAtTheCameraAndHitsThePlayerOnlyWithShotsOn()
	{
		start();
		Transform parent = scene.shotParent.transform;
		EventManager.OnOpponentShot(null, new OpponentShotEventArgs { ParticleParent = parent });
		// ShotParent's world position is (2, 0, 20) plus (-2, 0.5, -1), which is (0, 0.5, 19); the
		// shot is expected at the root there and shotStart under ShotParent.
		Assert.Equal(new[] { "shot_1 (0.00, 0.50, 19.00)", "Opponent/ShotParent/shotStart_1 (0.00, 0.50, 19.00)" }, RaceScene.ActiveParticles());
		GameObject shot = find("shot_1");
		Engine.RunFrames(1);
		Shot prefab = manager.shotPrefab.GetComponentsInChildren<Shot>(true)[0];
		// Speed from one frame: the z distance moved, divided by 0.02 s, must lie between 5 and 10
		// with 0.01 slack; e.g. 0.14 units gives 7.
		Assert.InRange((parent.position.z - shot.transform.position.z) / Time.fixedDeltaTime, prefab.speedMin - 0.01f, prefab.speedMax + 0.01f);
		// Up to 300 frames, six seconds, for the shot to switch itself off; reaching the player
		// must show the hit particle.
		for (int i = 0; i < 300 && shot.activeSelf; i++)
		{
			Engine.RunFrames(1);
		}
		Assert.False(shot.activeSelf);
		Assert.True(shows(manager.hitPlayerParent[1]));

		Engine.EndScene();
		start(THREE1, CoreConfig.GameShots.OFF);
		EventManager.OnOpponentShot(null, new OpponentShotEventArgs { ParticleParent = scene.shotParent.transform });
		Assert.Empty(RaceScene.ActiveParticles());
	}

	[Fact]
	public void AFullPoolShowsNoMoreAndAParticleGoesBackWhenItsParentTurnsOff()
	{
		start();
		// The <= raises one more than the pool holds; only the pool's amount may show.
		for (int i = 0; i <= manager.explosionHitInstancesAmount; i++)
		{
			EventManager.OnOpponentExplosion(null, new OpponentExplosionEventArgs { MyTransform = scene.opponent.transform });
		}
		Assert.Equal(manager.explosionHitInstancesAmount, RaceScene.ActiveParticles().Count);
		// Turning the opponent off hides its children; after a frame the particle is expected to
		// be off and back at the root.
		scene.opponent.SetActive(false);
		Engine.RunFrames(1);
		GameObject particle = find("explosionHit_1");
		Assert.False(particle.activeSelf);
		Assert.Null(particle.transform.parent);
	}

	[Fact]
	public void EndRaceTurnsEverythingOff()
	{
		start();
		manager.turboCamRays.SetActive(true);
		EventManager.OnEnableImmune(null);
		EventManager.OnEnableTurbo(null);
		EventManager.OnPlayerFall(null);
		EventManager.OnConvertReductive(null, new ConvertReductiveEventArgs { MyTransform = scene.opponent.transform });
		EventManager.OnOpponentShot(null, new OpponentShotEventArgs { ParticleParent = scene.shotParent.transform });
		EventManager.OnEndRace(null);
		Assert.Empty(RaceScene.ActiveParticles());
	}

	[Fact]
	public void ADestroyedManagerHearsTheEventsNoMore()
	{
		start();
		UnityEngine.Object.Destroy(manager.gameObject);
		// The parents live under the player's models, not under the manager, so they stay in the
		// scene and would show if the manager still listened.
		EventManager.OnTakeCoin(null);
		Assert.False(shows(manager.takeCoinPlayerParent[1]));
	}
}
