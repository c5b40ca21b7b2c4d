// A stand-in for Unity's frame loop, not the engine: scripts' messages found by name, coroutines, one fixed step a frame,
// and triggers between sphere colliders. Engine.RunFrames and Engine.EndScene are the stand-in's own calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Component
	{
		internal readonly List<IEnumerator> coroutines = new List<IEnumerator>();
		internal bool awoken;
		internal bool live;
		internal bool started;

		// runs the routine to its first yield at once, then once a frame until it ends
		public void StartCoroutine(IEnumerator routine)
		{
			// Any yielded value waits one frame here, whereas Unity honours WaitForSeconds and
			// other yield instructions.
			if (routine.MoveNext())
			{
				coroutines.Add(routine);
			}
		}

		internal void resumeCoroutines()
		{
			foreach (IEnumerator routine in coroutines.ToArray())
			{
				if (!routine.MoveNext())
				{
					coroutines.Remove(routine);
				}
			}
		}

		internal void call(string message, params object[] args)
		{
			GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
		}
	}

	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		private static HashSet<(SphereCollider, SphereCollider)> overlaps = new HashSet<(SphereCollider, SphereCollider)>();

		// runs frames as Unity does: Start once, FixedUpdate, triggers, then coroutines; inactive objects get no calls
		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Time.frameCount++;
				eachLiveScript(script =>
				{
					if (!script.started)
					{
						script.started = true;
						script.call("Start");
					}
				});
				eachLiveScript(script => script.call("FixedUpdate"));
				triggers();
				eachLiveScript(script => script.resumeCoroutines());
			}
		}

		// destroys every object and resets the clock, as loading the next scene does
		public static void EndScene()
		{
			foreach (GameObject root in objects.Where(o => o.transform.parent == null).ToArray())
			{
				Object.Destroy(root);
			}
			overlaps.Clear();
			Time.frameCount = 0;
		}

		private static void eachLiveScript(Action<MonoBehaviour> step)
		{
			foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>())
			{
				if (script.gameObject.activeInHierarchy)
				{
					step(script);
				}
			}
		}

		/// <summary>
		/// Any two overlapping sphere colliders fire OnTriggerEnter here, whereas Unity also needs
		/// isTrigger and a Rigidbody.
		/// </summary>
		private static void triggers()
		{
			SphereCollider[] colliders = Object.FindObjectsOfType<SphereCollider>();
			HashSet<(SphereCollider, SphereCollider)> now = new HashSet<(SphereCollider, SphereCollider)>();
			for (int i = 0; i < colliders.Length; i++)
			{
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Vector3 d = colliders[i].transform.position - colliders[j].transform.position;
					float reach = colliders[i].radius + colliders[j].radius;
					if (d.x * d.x + d.y * d.y + d.z * d.z <= reach * reach)
					{
						now.Add((colliders[i], colliders[j]));
						if (!overlaps.Contains((colliders[i], colliders[j])))
						{
							enter(colliders[i], colliders[j]);
							enter(colliders[j], colliders[i]);
						}
					}
				}
			}
			overlaps = now;
		}

		private static void enter(Collider self, Collider other)
		{
			foreach (MonoBehaviour script in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
			{
				script.call("OnTriggerEnter", other);
			}
		}
	}

	public static class Time
	{
		internal static int frameCount;
		public static float fixedDeltaTime = 0.02f;

		public static float timeSinceLevelLoad => frameCount * fixedDeltaTime;
	}
}
