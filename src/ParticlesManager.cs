/*
 * Drives the race's visual effects by showing and hiding prefab copies in response to static
 * EventManager events. Start builds everything once. Per-player effects are created as children of
 * inspector-assigned parents and shown by activating the parent at GameplayData.PlayerInd. Shared
 * effects are pooled as loose instances that are borrowed, placed and released. Timed effects last
 * for their prefab's longest ParticleSystem duration, measured on GameplayData.RaceTime, while
 * shots and the fall crack last until they are no longer ahead of the main camera on z. Front
 * turbo and combo effects exist only for the THREE1 players category, and shot pools only when
 * shots are ON, so each use repeats that check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


#pragma warning disable 649


/// <summary>
/// Every per-player parent list is indexed by GameplayData.PlayerInd, so it needs an entry at that
/// index whenever a matching event is raised.
/// </summary>
public class ParticlesManager : MonoBehaviour
{
	// attributes
	public GameObject turboCamRays;

	[Space(20.0f)]
	public GameObject takeTurboPlayerPrefab;
	/// <summary>
	/// Holds one parent per player; the prefab copy lives under it, and the effect is shown or
	/// hidden by toggling the parent rather than the copy.
	/// </summary>
	public List<GameObject> takeTurboPlayerParent;
	/// <summary>
	/// Holds the longest ParticleSystem duration in the prefab, set in initPlayerParticles; it is
	/// zero if the prefab has none.
	/// </summary>
	private float takeTurboPlayerDuration;

	[Space(20.0f)]
	public GameObject takeCoinPlayerPrefab;
	public List<GameObject> takeCoinPlayerParent;
	private float takeCoinPlayerDuration;

	[Space(20.0f)]
	public GameObject takeEvilReductivePlayerPrefab;
	public List<GameObject> takeEvilReductivePlayerParent;
	private float takeEvilReductivePlayerDuration;

	[Space(20.0f)]
	public GameObject fallPlayerPrefab;
	public List<GameObject> fallPlayerParent;
	private float fallPlayerDuration;
	public GameObject fallCrackPlayerPrefab;
	/// <summary>
	/// This is a single shared instance, not pooled, so a second fall moves the crack that is
	/// already showing.
	/// </summary>
	private GameObject fallCrackPlayerInstance;

	[Space(20.0f)]
	public GameObject immunePlayerPrefab;
	/// <summary>
	/// Immune has no duration; it stays on from EnableImmune until DisableImmune.
	/// </summary>
	public List<GameObject> immunePlayerParent;

	[Space(20.0f)]
	public GameObject turboPlayerFrontPrefab;
	public List<GameObject> turboPlayerFrontParent;

	[Space(20.0f)]
	public GameObject turboPlayerBackPrefab;
	public List<GameObject> turboPlayerBackParent;

	[Space(20.0f)]
	public GameObject comboPlayersFrontPrefab;
	public List<GameObject> comboPlayerFrontParent;

	[Space(20.0f)]
	public GameObject comboPlayerBackPrefab;
	public List<GameObject> comboPlayerBackParent;

	[Space(20.0f)]
	public GameObject hitPlayerPrefab;
	public List<GameObject> hitPlayerParent;
	private float hitPlayerDuration;

	[Space(20.0f)]
	public GameObject hitOpponentPrefab;
	/// <summary>
	/// Pool size, read once in Start; with 10, an eleventh hit effect requested while all ten are
	/// active is not shown.
	/// </summary>
	public int hitOpponentInstancesAmount = 10;
	private List<GameObject> hitOpponentInstances;
	private float hitOpponentDuration;

	[Space(20.0f)]
	public GameObject hitSmokePrefab;
	public int hitSmokeInstancesAmount = 10;
	private List<GameObject> hitSmokeInstances;
	private float hitSmokeDuration;

	[Space(20.0f)]
	public GameObject explosionHitPrefab;
	public int explosionHitInstancesAmount = 10;
	private List<GameObject> explosionHitInstances;
	private float explosionHitDuration;

	[Space(20.0f)]
	public GameObject explosionTurboPrefab;
	public int explosionTurboInstancesAmount = 10;
	private List<GameObject> explosionTurboInstances;
	private float explosionTurboDuration;

	[Space(20.0f)]
	public GameObject shotPrefab;
	public int shotInstancesAmount = 10;
	/// <summary>
	/// Shots have no duration, because their lifetime depends on position. The list stays null when
	/// shots are OFF.
	/// </summary>
	private List<GameObject> shotInstances;

	[Space(20.0f)]
	public GameObject shotStartPrefab;
	public int shotStartInstancesAmount = 10;
	private List<GameObject> shotStartInstances;
	private float shotStartDuration;

	[Space(20.0f)]
	public GameObject convertReductivePrefab;
	public int convertReductiveInstancesAmount = 10;
	private List<GameObject> convertReductiveInstances;
	private float convertReductiveDuration;

	/// <summary>
	/// Local offset used to centre each per-player effect on its parent.
	/// </summary>
	private Vector3 zero = Vector3.zero;


   	// methods
   	private void init()
   	{
   		// Player effects are created first, then the pools; disableAll in Start needs both to be
   		// filled.
   		initPlayerParticles();
   		initPoolParticles();
   	}

   	private void initPlayerParticles()
   	{
   		// take turbo
   		for (int i=0; i<takeTurboPlayerParent.Count; i++)
   		{
   			// With a parent given, the copy keeps the prefab's stored position relative to that
   			// parent, so zeroing it centres the effect on the parent.
   			GameObject newParticle = Instantiate(takeTurboPlayerPrefab, takeTurboPlayerParent[i].transform);
   			newParticle.transform.localPosition = zero;
   		}
   		// Only effects that are shown for a time record a duration; immune, turbo and combo are
   		// held on by enable and disable events instead.
   		this.takeTurboPlayerDuration = getDuration(takeTurboPlayerPrefab);

   		// take coin
   		for (int i=0; i<takeCoinPlayerParent.Count; i++)
   		{
   			GameObject newParticle = Instantiate(takeCoinPlayerPrefab, takeCoinPlayerParent[i].transform);
   			newParticle.transform.localPosition = zero;
   		}
   		this.takeCoinPlayerDuration = getDuration(takeCoinPlayerPrefab);

   		// take reductive evil
   		for (int i=0; i<takeEvilReductivePlayerParent.Count; i++)
   		{
   			GameObject newParticle = Instantiate(takeEvilReductivePlayerPrefab, takeEvilReductivePlayerParent[i].transform);
   			newParticle.transform.localPosition = zero;
   		}
   		this.takeEvilReductivePlayerDuration = getDuration(takeEvilReductivePlayerPrefab);

   		// turbo front
   		if (CoreConfig.Instance.playersCategory == CoreConfig.PlayersCategories.THREE1)
   		{
	   		for (int i=0; i<turboPlayerFrontParent.Count; i++)
	   		{
	   			GameObject newParticle = Instantiate(turboPlayerFrontPrefab, turboPlayerFrontParent[i].transform);
   				newParticle.transform.localPosition = zero;
	   		}
   		}

   		// fall
   		for (int i=0; i<fallPlayerParent.Count; i++)
   		{
   			GameObject newParticle = Instantiate(fallPlayerPrefab, fallPlayerParent[i].transform);
   			newParticle.transform.localPosition = zero;
   		}
   		this.fallPlayerDuration = getDuration(fallPlayerPrefab);

   		// immune
   		for (int i=0; i<immunePlayerParent.Count; i++)
   		{
   			GameObject newParticle = Instantiate(immunePlayerPrefab, immunePlayerParent[i].transform);
   			newParticle.transform.localPosition = zero;
   		}

   		// turbo back
   		for (int i=0; i<turboPlayerBackParent.Count; i++)
   		{
   			GameObject newParticle = Instantiate(turboPlayerBackPrefab, turboPlayerBackParent[i].transform);
   			newParticle.transform.localPosition = zero;
   		}

   		// combo front
   		if (CoreConfig.Instance.playersCategory == CoreConfig.PlayersCategories.THREE1)
   		{
	   		for (int i=0; i<comboPlayerFrontParent.Count; i++)
	   		{
	   			GameObject newParticle = Instantiate(comboPlayersFrontPrefab, comboPlayerFrontParent[i].transform);
   				newParticle.transform.localPosition = zero;
	   		}
   		}

   		// combo back
   		for (int i=0; i<comboPlayerBackParent.Count; i++)
   		{
   			GameObject newParticle = Instantiate(comboPlayerBackPrefab, comboPlayerBackParent[i].transform);
   			newParticle.transform.localPosition = zero;
   		}

   		// hit
   		for (int i=0; i<hitPlayerParent.Count; i++)
   		{
   			GameObject newParticle = Instantiate(hitPlayerPrefab, hitPlayerParent[i].transform);
   			newParticle.transform.localPosition = zero;
   		}
   		this.hitPlayerDuration = getDuration(hitPlayerPrefab);
   	}

   	/// <summary>
   	/// Each timed pool gets its duration right after creation.
   	/// </summary>
   	private void initPoolParticles()
   	{
   		// hit opponent
   		instantiatePool(hitOpponentPrefab, hitOpponentInstancesAmount, out hitOpponentInstances);
   		hitOpponentDuration = getDuration(hitOpponentPrefab);

   		// hit smoke
		instantiatePool(hitSmokePrefab, hitSmokeInstancesAmount, out hitSmokeInstances);
   		hitSmokeDuration = getDuration(hitSmokePrefab);

   		// explosion hit
   		instantiatePool(explosionHitPrefab, explosionHitInstancesAmount, out explosionHitInstances);
   		explosionHitDuration = getDuration(explosionHitPrefab);

   		// explosion turbo
		instantiatePool(explosionTurboPrefab, explosionTurboInstancesAmount, out explosionTurboInstances);
   		explosionTurboDuration = getDuration(explosionTurboPrefab);



		// When shots are OFF, shotInstances and shotStartInstances stay null, so disableAll and
		// opponentShotHandler repeat this check before touching them.
		if (CoreConfig.Instance.gameShots == CoreConfig.GameShots.ON)
		{
	   		// shot 
	   		instantiatePool(shotPrefab, shotInstancesAmount, out shotInstances);

			// shot start
			instantiatePool(shotStartPrefab, shotStartInstancesAmount, out shotStartInstances);
			shotStartDuration = getDuration(shotStartPrefab);
		}


   		// convert evil
   		instantiatePool(convertReductivePrefab, convertReductiveInstancesAmount, out convertReductiveInstances);
   		convertReductiveDuration = getDuration(convertReductivePrefab);

   		// fall crack
   		instantiateSingle(fallCrackPlayerPrefab, out fallCrackPlayerInstance);
   	}

   	private void instantiateSingle(GameObject prefab, out GameObject instance)
   	{
   		instance = Instantiate(prefab);
		// The single instance is named like the first pool entry, with the prefab name plus _1.
		instance.name = prefab.name + "_1";
   	}

   	private void instantiatePool(GameObject prefab, int amount, out List<GameObject> instances)
   	{
   		// Copies take the prefab's own active state and have no parent; disableAll in Start then
   		// deactivates them, so getFreePoolParticle sees them as free.
   		instances = new List<GameObject>();
   		for (int i=0; i<amount; i++)
   		{
   			instances.Add(Instantiate(prefab));   		
   			// The suffix counts from 1, so a prefab named X with amount 3 gives X_1, X_2 and X_3.
   			instances[i].name = prefab.name + "_" + (i+1);
   		}
   	}

   	/// <summary>
   	/// Returns the longest duration among the ParticleSystems on the prefab and its children,
   	/// inactive ones included; systems of 0.8 and 1.5 give 1.5. With no ParticleSystem it returns
   	/// 0, and a timed effect then hides in the same frame it is shown.
   	/// </summary>
   	private float getDuration(GameObject particle)
   	{
   		float instDuration = 0;

   		ParticleSystem[] systems = particle.GetComponentsInChildren<ParticleSystem>(true);
   		foreach (ParticleSystem system in systems)
   		{
   			if (system.duration > instDuration)
   			{
   				instDuration = system.duration;
   			}
   		}

   		return instDuration;
   	}

   	/// <summary>
   	/// Hides every effect: per-player ones by their parent, and pooled ones through
   	/// disablePoolParticle, so they are also detached from whatever they followed.
   	/// </summary>
   	private void disableAll()
   	{
   		turboCamRays.SetActive(false);

		for (int i=0; i<takeTurboPlayerParent.Count; i++)
   		{
   			takeTurboPlayerParent[i].SetActive(false);
   		}

		for (int i=0; i<takeCoinPlayerParent.Count; i++)
   		{
   			takeCoinPlayerParent[i].SetActive(false);
   		}

		for (int i=0; i<takeEvilReductivePlayerParent.Count; i++)
   		{
   			takeEvilReductivePlayerParent[i].SetActive(false);
   		}

		if (CoreConfig.Instance.playersCategory == CoreConfig.PlayersCategories.THREE1)
		{
			for (int i=0; i<turboPlayerFrontParent.Count; i++)
	   		{
	   			turboPlayerFrontParent[i].SetActive(false);
	   		}
		}

		for (int i=0; i<fallPlayerParent.Count; i++)
   		{
   			fallPlayerParent[i].SetActive(false);
   		}

		for (int i=0; i<immunePlayerParent.Count; i++)
   		{
   			immunePlayerParent[i].SetActive(false);
   		}

		for (int i=0; i<turboPlayerBackParent.Count; i++)
   		{
   			turboPlayerBackParent[i].SetActive(false);
   		}

		if (CoreConfig.Instance.playersCategory == CoreConfig.PlayersCategories.THREE1)
		{
			for (int i=0; i<comboPlayerFrontParent.Count; i++)
	   		{
	   			comboPlayerFrontParent[i].SetActive(false);
	   		}
		}

		for (int i=0; i<comboPlayerBackParent.Count; i++)
   		{
   			comboPlayerBackParent[i].SetActive(false);
   		}

		for (int i=0; i<hitPlayerParent.Count; i++)
   		{
   			hitPlayerParent[i].SetActive(false);
   		}


		for (int i=0; i<hitOpponentInstances.Count; i++)
		{
			disablePoolParticle(hitOpponentInstances[i]);
		}

  		for (int i=0; i<hitSmokeInstances.Count; i++)
		{
			disablePoolParticle(hitSmokeInstances[i]);
		}

  		for (int i=0; i<explosionHitInstances.Count; i++)
		{
			disablePoolParticle(explosionHitInstances[i]);
		}

  		for (int i=0; i<explosionTurboInstances.Count; i++)
		{
			disablePoolParticle(explosionTurboInstances[i]);
		}

		if (CoreConfig.Instance.gameShots == CoreConfig.GameShots.ON)
		{
			for (int i=0; i<shotInstances.Count; i++)
			{
				disablePoolParticle(shotInstances[i]);
			}
			for (int i=0; i<shotStartInstances.Count; i++)
			{
				disablePoolParticle(shotStartInstances[i]);
			}
		}


  		for (int i=0; i<convertReductiveInstances.Count; i++)
		{
			disablePoolParticle(convertReductiveInstances[i]);
		}

		fallCrackPlayerInstance.SetActive(false);
   	}


   	/// <summary>
   	/// The order matters: init creates what disableAll hides, and the listeners are added last, so
   	/// no handler runs before the effects exist.
   	/// </summary>
   	private void Start()
   	{
   		init();
   		disableAll();
   		addEventListeners();
   	}

	/// <summary>
	/// EventManager's events are static, so without this they would keep calling handlers on this
	/// destroyed component.
	/// </summary>
	private void OnDestroy()
	{
		removeEventListeners();
	}

   	private void addEventListeners()
   	{
		// Picking up a turbo and destroying one both play the same turbo pickup burst.
		EventManager.DestroyTurbo 				+= takeTurboHandler;
		EventManager.TakeTurbo 					+= takeTurboHandler;
		EventManager.TakeCoin 					+= takeCoinHandler;
		EventManager.PlayerFall					+= playerFallHandler;
		EventManager.EnableImmune			 	+= enableImmuneHandler;
		EventManager.DisableImmune			 	+= disableImmuneHandler;
		EventManager.EnableTurbo			 	+= enableTurboHandler;
		EventManager.DisableTurbo			 	+= disableTurboHandler;
		EventManager.EnableSlipSteam		 	+= enableSlipSteamHandler;
		EventManager.DisableSlipSteam		 	+= disableSlipSteamHandler;
		// The good reductive reuses the slip steam handlers, so it shows the same combo effects.
		EventManager.EnableGoodReductive	 	+= enableSlipSteamHandler;
		EventManager.DisableGoodReductive	 	+= disableSlipSteamHandler;
		EventManager.EnableEvilReductive		+= enableEvilReductiveHandler;
		EventManager.DisableEvilReductive		+= disableEvilReductiveHandler;
		EventManager.ConvertReductive			+= convertReductiveHandler;
		EventManager.PlayerHit					+= playerHitHandler;
		EventManager.ShotHitPlayer				+= shotHitPlayerHandler;
		EventManager.OpponentHit				+= opponentHitHandler;
		EventManager.OpponentExplosion			+= opponentExplosionHandler;
		EventManager.StartRace					+= startRaceHandler;
		EventManager.EndRace 					+= endRaceHandler;
		EventManager.OpponentShot				+= opponentShotHandler;
   	}
   	/// <summary>
   	/// Each line must remove exactly the handler that was added for that event, or the added one
   	/// stays subscribed.
   	/// </summary>
   	private void removeEventListeners()
   	{
		EventManager.DestroyTurbo 				-= takeTurboHandler;
		EventManager.TakeTurbo 					-= takeTurboHandler;
		EventManager.TakeCoin 					-= takeCoinHandler;
		EventManager.PlayerFall					-= playerFallHandler;
		EventManager.EnableImmune			 	-= enableImmuneHandler;
		EventManager.DisableImmune			 	-= disableImmuneHandler;
		EventManager.EnableTurbo			 	-= enableTurboHandler;
		EventManager.DisableTurbo			 	-= disableTurboHandler;
		EventManager.EnableSlipSteam		 	-= enableSlipSteamHandler;
		EventManager.DisableSlipSteam		 	-= disableSlipSteamHandler;
		EventManager.EnableGoodReductive	 	-= enableSlipSteamHandler;
		EventManager.DisableGoodReductive	 	-= disableSlipSteamHandler;
		EventManager.EnableEvilReductive		-= enableEvilReductiveHandler;
		EventManager.DisableEvilReductive		-= disableEvilReductiveHandler;
		EventManager.ConvertReductive			-= convertReductiveHandler;
		EventManager.PlayerHit					-= playerHitHandler;
		EventManager.ShotHitPlayer				-= shotHitPlayerHandler;
		EventManager.OpponentHit				-= opponentHitHandler;
		EventManager.OpponentExplosion			-= opponentExplosionHandler;
		EventManager.StartRace					-= startRaceHandler;
		EventManager.EndRace 					-= endRaceHandler;
		EventManager.OpponentShot				-= opponentShotHandler;
   	}

   	/////////////////////////////////


	private void startRaceHandler(object sender, StartRaceEventArgs e)
	{
	}
	
	/// <summary>
	/// The shot itself moves freely and is never parented, while its start flash follows the
	/// shooter's ParticleParent for its duration.
	/// </summary>
	private void opponentShotHandler(object sender, OpponentShotEventArgs e)
	{
		if (CoreConfig.Instance.gameShots == CoreConfig.GameShots.ON)
		{
			StartCoroutine (enableShotParticle(shotInstances, e.ParticleParent.position, e.ParticleParent));
			StartCoroutine (enablePoolParticle(shotStartInstances, e.ParticleParent.position, e.ParticleParent, shotStartDuration));
		}
	}

	private void takeTurboHandler(object sender, EventArgs e)
	{
		// Only the local player's effect is shown, chosen by GameplayData.PlayerInd; the event
		// arguments are not read.
		StartCoroutine (enablePlayerParticle(takeTurboPlayerParent[GameplayData.PlayerInd], takeTurboPlayerDuration));
	}

	private void takeCoinHandler(object sender, EventArgs e)
	{
		StartCoroutine (enablePlayerParticle(takeCoinPlayerParent[GameplayData.PlayerInd], takeCoinPlayerDuration));
	}

	private void playerFallHandler(object sender, EventArgs e)
	{
		// A fall plays a timed burst on the player and also leaves the crack on the track.
		StartCoroutine(enablePlayerParticle(fallPlayerParent[GameplayData.PlayerInd], fallPlayerDuration));
		StartCoroutine(enableCrack());
	}

	private void enableImmuneHandler(object sender, EventArgs e)
	{
		immunePlayerParent[GameplayData.PlayerInd].SetActive(true);
	}

	private void disableImmuneHandler(object sender, EventArgs e)
	{
		immunePlayerParent[GameplayData.PlayerInd].SetActive(false);
	}

	private void enableTurboHandler(object sender, EventArgs e)
	{
		if (CoreConfig.Instance.playersCategory == CoreConfig.PlayersCategories.THREE1)
		{
			turboPlayerFrontParent[GameplayData.PlayerInd].SetActive(true);
		}
		turboPlayerBackParent[GameplayData.PlayerInd].SetActive(true);
	}

	private void disableTurboHandler(object sender, EventArgs e)
	{
		// Hides the turbo camera rays along with the player's turbo effects.
		turboCamRays.SetActive(false);
		if (CoreConfig.Instance.playersCategory == CoreConfig.PlayersCategories.THREE1)
		{
			turboPlayerFrontParent[GameplayData.PlayerInd].SetActive(false);
		}
		turboPlayerBackParent[GameplayData.PlayerInd].SetActive(false);
	}

	/// <summary>
	/// Like turbo, the front part is touched only for THREE1, matching what initPlayerParticles
	/// built.
	/// </summary>
	private void enableSlipSteamHandler(object sender, EventArgs e)
	{
		if (CoreConfig.Instance.playersCategory == CoreConfig.PlayersCategories.THREE1)
		{
			comboPlayerFrontParent[GameplayData.PlayerInd].SetActive(true);
		}
		comboPlayerBackParent[GameplayData.PlayerInd].SetActive(true);
	}

	private void disableSlipSteamHandler(object sender, EventArgs e)
	{
		if (CoreConfig.Instance.playersCategory == CoreConfig.PlayersCategories.THREE1)
		{
			comboPlayerFrontParent[GameplayData.PlayerInd].SetActive(false);
		}
		comboPlayerBackParent[GameplayData.PlayerInd].SetActive(false);
	}

	private void playerHitHandler(object sender, PlayerHitEventArgs e)
	{
		// Only front hits show the player hit burst, whereas a shot hit always shows it.
		if (e.FrontHit)
		{
			StartCoroutine(enablePlayerParticle(hitPlayerParent[GameplayData.PlayerInd], hitPlayerDuration));
		}
	}

	private void shotHitPlayerHandler(object sender, ShotHitPlayerEventArgs e)
	{
		StartCoroutine(enablePlayerParticle(hitPlayerParent[GameplayData.PlayerInd], hitPlayerDuration));
	}

	private void convertReductiveHandler(object sender, ConvertReductiveEventArgs e)
	{
		StartCoroutine(enablePoolParticle(convertReductiveInstances, e.MyTransform.position, e.MyTransform, convertReductiveDuration));
	}

	private void enableEvilReductiveHandler(object sender, EventArgs e)
	{
		takeEvilReductivePlayerParent[GameplayData.PlayerInd].SetActive(true);
	}

	private void disableEvilReductiveHandler(object sender, EventArgs e)
	{
		takeEvilReductivePlayerParent[GameplayData.PlayerInd].SetActive(false);
	}
		

	/// <summary>
	/// The hit burst sits at the contact point moved 0.5 toward negative z, and back hits add smoke
	/// 0.5 above the opponent's position.
	/// </summary>
	private void opponentHitHandler(object sender, OpponentHitEventArgs e)
	{
		// hit
		StartCoroutine(enablePoolParticle(hitOpponentInstances, e.ContactPoint - new Vector3(0f, 0f, 0.5f), e.MyTransform, hitOpponentDuration));

		// smoke
		if (e.BackHit)
		{
			StartCoroutine(enablePoolParticle(hitSmokeInstances, e.MyTransform.position + new Vector3(0f, 0.5f, 0f), e.MyTransform, hitSmokeDuration));
		}
	}

	private void opponentExplosionHandler(object sender, OpponentExplosionEventArgs e)
	{
		// GameplayData.IsTurboEnabled at the moment of the event picks the effect: the turbo
		// explosion sits 2 units up, the normal one 1 unit up.
		if (GameplayData.IsTurboEnabled)
		{
			StartCoroutine(enablePoolParticle(explosionTurboInstances, e.MyTransform.position + new Vector3(0f, 2f, 0f), e.MyTransform, explosionTurboDuration));
		}
		else
		{
			StartCoroutine(enablePoolParticle(explosionHitInstances, e.MyTransform.position + new Vector3(0f, 1f, 0f), e.MyTransform, explosionHitDuration));
		}
	}

	/// <summary>
	/// Borrows the first inactive instance and sets its world position, then attaches it to
	/// particleParent so it follows that object; assigning transform.parent keeps the world
	/// position just set. If the pool is exhausted, nothing is shown.
	/// </summary>
	private IEnumerator enablePoolParticle(List<GameObject> particleInstances, Vector3 particlePos, Transform particleParent, float particleDuration)
	{
		GameObject particle = getFreePoolParticle(particleInstances, particleParent);
		if (particle != null)
		{
			particle.transform.position = particlePos;
			particle.transform.parent = particleParent;
			particle.SetActive(true);


			// The timing uses RaceTime, so a stopped race clock holds the effect. With tEnable
			// 12.0 and duration 1.5, the effect is released on the first frame RaceTime reaches
			// 13.5, or earlier if the parent object goes inactive.
			float tEnable = GameplayData.RaceTime;
			GameObject particleParentGO = particleParent.gameObject;
			
			while (GameplayData.RaceTime - tEnable < particleDuration && particleParentGO.activeInHierarchy)
			{
				yield return 0;
			}

			// Releasing deactivates the effect and detaches it, so it no longer follows its last
			// parent and can be borrowed again.
			disablePoolParticle(particle);
		}

		yield return 0;
	}

	/// <summary>
	/// Shot moves the instance itself, so it is never parented. It stays until its z is no longer
	/// greater than the main camera's, until the shooter goes inactive, or until Shot deactivates
	/// it after a trigger contact.
	/// </summary>
	private IEnumerator enableShotParticle(List<GameObject> particleInstances, Vector3 particlePos, Transform particleParent)
	{
		GameObject particle = getFreePoolParticle(particleInstances, particleParent);
		if (particle != null)
		{
			particle.transform.position = particlePos;
			particle.SetActive(true);


			GameObject particleParentGO = particleParent.gameObject;
			
			while (particle.transform.position.z > Camera.main.transform.position.z && particleParentGO.activeInHierarchy && particle.activeSelf)
			{
				yield return 0;
			}

			// A plain deactivate is enough here, because the shot was never attached to anything.
			particle.SetActive(false);
		}

		yield return 0;
	}

	/// <summary>
	/// Toggles the per-player parent rather than a pooled copy, using the same RaceTime timing as
	/// pooled effects but with no early exit.
	/// </summary>
	private IEnumerator enablePlayerParticle(GameObject particle, float particleDuration)
	{
		particle.SetActive(true);

		float tEnable = GameplayData.RaceTime;
		while (GameplayData.RaceTime - tEnable < particleDuration)
		{
			yield return 0;
		}

		particle.SetActive(false);
	}

	private IEnumerator enableCrack()
	{
		// The crack is placed at the player's centre on x and z, with its height fixed at 0.1.
		fallCrackPlayerInstance.transform.position =  new Vector3(GameplayData.Player.GetCenterPos().x, 0.1f, GameplayData.Player.GetCenterPos().z);
		fallCrackPlayerInstance.SetActive(true);

		// It stays until the camera reaches its z or something deactivates it, such as disableAll
		// at race end.
		while (fallCrackPlayerInstance.transform.position.z > Camera.main.transform.position.z && fallCrackPlayerInstance.activeSelf)
		{
			yield return 0;
		}

		fallCrackPlayerInstance.SetActive(false);
	}

	/////////////////////////////////

	private void endRaceHandler(object sender, EventArgs e)
	{
		disableAll();
	}

	/// <summary>
	/// An inactive instance counts as free for getFreePoolParticle.
	/// </summary>
	private void disablePoolParticle(GameObject particle)
	{
		particle.SetActive(false);
		particle.transform.parent = null;
	}

	/// <summary>
	/// Scans the list and keeps the first inactive entry; with entries 0 and 1 active and entry 2
	/// inactive, it returns entry 2. It returns null when every entry is active or the list is
	/// empty.
	/// </summary>
	private GameObject getFreePoolParticle(List<GameObject> particleInstances, Transform particleParent)
	{
		GameObject freeParticle = null;

		for (int i=0; i<particleInstances.Count; i++)
		{
			if (freeParticle == null)
			{
				if (particleInstances[i].activeSelf == false)
				{
					freeParticle = particleInstances[i];
				}
			}
		}

		return freeParticle;
	}
}
