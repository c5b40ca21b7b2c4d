using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The race scene, as Unity's scene file would build it: the config, the camera, the player with its two models,
// an opponent, blank placeholder prefabs under an inactive holder, and the ParticlesManager with every field set.
public class RaceScene
{
	public GameObject cameraObject;
	public GameObject player;
	public GameObject opponent;
	public GameObject shotParent;
	public ParticlesManager manager;

	public RaceScene(CoreConfig.PlayersCategories playersCategory, CoreConfig.GameShots gameShots)
	{
		// The config is made first so that its Awake sets CoreConfig.Instance before the manager
		// wakes.
		CoreConfig config = new GameObject("CoreConfig").AddComponent<CoreConfig>();
		config.playersCategory = playersCategory;
		config.gameShots = gameShots;

		cameraObject = new GameObject("Camera");
		cameraObject.AddComponent<Camera>();
		cameraObject.transform.position = new Vector3(0f, 2f, -5f);

		player = new GameObject("Player");
		GameplayData.Player = player.AddComponent<Player>();
		player.AddComponent<SphereCollider>().radius = 1f;
		GameObject[] models = { child("Model0", player), child("Model1", player) };
		GameplayData.PlayerInd = 1;
		GameplayData.IsTurboEnabled = false;

		opponent = new GameObject("Opponent");
		opponent.transform.position = new Vector3(2f, 0f, 20f);
		shotParent = child("ShotParent", opponent);
		shotParent.transform.localPosition = new Vector3(-2f, 0.5f, -1f);

		GameObject holder = new GameObject("Prefabs");
		// The holder is inactive, so the prefabs get no Awake or Start and never count in
		// ActiveParticles.
		holder.SetActive(false);
		// AddComponent wakes the manager here, before the loop below sets its fields, so its Awake
		// sees none of them.
		manager = new GameObject("ParticlesManager").AddComponent<ParticlesManager>();
		// Each prefab gets its own duration in field order: 0.11, 0.15, 0.19 s and so on.
		float duration = 0.11f;
		foreach (FieldInfo field in typeof(ParticlesManager).GetFields())
		{
			if (field.Name.EndsWith("Prefab"))
			{
				field.SetValue(manager, placeholder(field.Name.Replace("Prefab", ""), duration, holder));
				duration += 0.04f;
			}
			else if (field.FieldType == typeof(List<GameObject>))
			{
				// Index 0 is under Model0 and index 1 under Model1, which PlayerInd 1 picks.
				field.SetValue(manager, new List<GameObject> { child(field.Name, models[0]), child(field.Name, models[1]) });
			}
		}
		// The loop skips turboCamRays, a plain GameObject field, so it is set here, under the
		// camera.
		manager.turboCamRays = placeholder("turboCamRays", 1f, cameraObject);
		Shot shot = manager.shotPrefab.AddComponent<Shot>();
		shot.speedMin = 5f;
		shot.speedMax = 10f;
		// With the player's radius of 1, a shot touches it within 1.5 units.
		manager.shotPrefab.AddComponent<SphereCollider>().radius = 0.5f;
	}

	// a blank placeholder: an empty object, saved off the origin as a prefab may be, with a particle system child of the given duration
	private static GameObject placeholder(string name, float duration, GameObject parent)
	{
		GameObject particle = child(name, parent);
		particle.transform.localPosition = new Vector3(0f, 1f, 0f);
		child("system", particle).AddComponent<ParticleSystem>().duration = duration;
		return particle;
	}

	private static GameObject child(string name, GameObject parent)
	{
		GameObject newObject = new GameObject(name);
		newObject.transform.parent = parent.transform;
		return newObject;
	}

	// the particle objects that show, each as its path in the scene and its position
	public static List<string> ActiveParticles()
	{
		List<string> active = new List<string>();
		foreach (ParticleSystem system in Object.FindObjectsOfType<ParticleSystem>())
		{
			Transform particle = system.transform.parent;
			string path = particle.gameObject.name;
			for (Transform t = particle.parent; t != null; t = t.parent)
			{
				path = t.gameObject.name + "/" + path;
			}
			active.Add(path + " " + particle.position);
		}
		return active;
	}
}
