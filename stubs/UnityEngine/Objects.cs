// A stand-in for Unity's UnityEngine, not the engine: only the members that the project's scripts,
// its example and its tests call. The object tree, without rotation or scale: positions add along the parent chain.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static GameObject Instantiate(GameObject original)
		{
			return Instantiate(original, null);
		}

		public static GameObject Instantiate(GameObject original, Transform parent)
		{
			GameObject clone = original.cloneTree(parent);
			clone.name = original.name + "(Clone)";
			clone.refresh();
			return clone;
		}

		/// <summary>
		/// This stub destroys at once: the objects leave FindObjectsOfType and their parent before
		/// it returns, and no OnDisable is called. Unity calls OnDisable as well as OnDestroy and
		/// removes the objects only at the end of the frame.
		/// </summary>
		public static void Destroy(GameObject target)
		{
			foreach (MonoBehaviour script in target.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (script.awoken)
				{
					script.call("OnDestroy");
				}
				script.coroutines.Clear();
			}
			foreach (Transform child in target.GetComponentsInChildren<Transform>(true))
			{
				Engine.objects.Remove(child.gameObject);
			}
			target.transform.link(null);
		}

		public static T[] FindObjectsOfType<T>(bool includeInactive = false)
		{
			return Engine.objects.ToArray().Where(o => includeInactive || o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = attach(new Transform());
			Engine.objects.Add(this);
		}

		public Transform transform { get; }

		public bool activeSelf => active;

		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public T AddComponent<T>() where T : Component, new()
		{
			T component = attach(new T());
			refresh();
			return component;
		}

		/// <summary>
		/// Turning an object off calls no OnDisable in this stub, unlike Unity; only a change to on
		/// reaches scripts, through refresh.
		/// </summary>
		public void SetActive(bool value)
		{
			active = value;
			refresh();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			collect(found, includeInactive);
			return found.ToArray();
		}

		private void collect<T>(List<T> found, bool includeInactive)
		{
			if (includeInactive || activeInHierarchy)
			{
				found.AddRange(components.OfType<T>());
				foreach (Transform child in transform.children)
				{
					child.gameObject.collect(found, includeInactive);
				}
			}
		}

		private T attach<T>(T component) where T : Component
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		// a clone copies each component's public fields, as Unity copies serialized fields
		internal GameObject cloneTree(Transform parent)
		{
			GameObject clone = new GameObject(name);
			clone.active = active;
			clone.transform.localPosition = transform.localPosition;
			clone.transform.link(parent);
			foreach (Component component in components.Where(c => !(c is Transform)))
			{
				Component copy = clone.attach((Component)Activator.CreateInstance(component.GetType()));
				foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					field.SetValue(copy, field.GetValue(component));
				}
			}
			foreach (Transform child in transform.children)
			{
				child.gameObject.cloneTree(clone.transform);
			}
			return clone;
		}

		// Awake once, then OnEnable, each time a script's object becomes active in the hierarchy
		internal void refresh()
		{
			foreach (MonoBehaviour script in GetComponentsInChildren<MonoBehaviour>(true))
			{
				bool wasLive = script.live;
				script.live = script.gameObject.activeInHierarchy;
				if (script.live && !wasLive)
				{
					if (!script.awoken)
					{
						script.awoken = true;
						script.call("Awake");
					}
					script.call("OnEnable");
				}
			}
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;
		public Vector3 localPosition;

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		// setting the parent keeps the world position
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				link(value);
				position = world;
				gameObject.refresh();
			}
		}

		public void Translate(Vector3 translation)
		{
			localPosition = localPosition + translation;
		}

		internal void link(Transform newParent)
		{
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
		}
	}
}
