// Stand-in for the Unity engine: the scene objects (Object, GameObject, Component, MonoBehaviour,
// Transform). Only what the game's scripts and the host call; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		// Scene objects (game objects and their components) in the order they were made.
		static List<Object> live = new List<Object>();
		bool destroyed;

		public string name { get; set; }

		internal void register() { live.Add(this); }
		internal void unregister() { live.Remove(this); }

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		/// <summary>
		/// Unlike Unity, which copies every component and child, this stub copies only the name
		/// with "(Clone)", the local scale, a MeshFilter's mesh and a Renderer's material, and it
		/// throws if given anything but a GameObject.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = (GameObject)original;
			GameObject clone = new GameObject(source.name + "(Clone)");
			clone.transform.localScale = source.transform.localScale;
			MeshFilter filter = source.GetComponent<MeshFilter>();
			if (filter != null)
				clone.AddComponent<MeshFilter>().mesh = new Mesh(filter.mesh);
			Renderer renderer = source.renderer;
			if (renderer != null)
				clone.AddComponent<Renderer>().material = new Material(renderer.material);
			return clone;
		}

		/// <summary>
		/// Destruction takes effect at once here, children first, whereas Unity delays it until the
		/// end of the frame.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (!o)
				return;
			GameObject g = o as GameObject;
			if (g != null)
			{
				for (int i = g.transform.childCount - 1; i >= 0; i--)
					Destroy(g.transform.GetChild(i).gameObject);
				g.transform.parent = null;
				foreach (Component c in g.components)
					c.destroyed = true;
				g.components.Clear();
			}
			Component component = o as Component;
			if (component != null)
				component.gameObject.components.Remove(component);
			o.destroyed = true;
		}

		/// <summary>
		/// Inactive objects are returned too, unlike Unity.
		/// </summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			live.RemoveAll(o => o.destroyed);
			return live.FindAll(o => type.IsInstanceOfType(o)).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
	}

	public class MonoBehaviour : Component
	{
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public Transform transform { get; private set; }
		public bool active = true;

		public GameObject() : this("New Game Object") {}

		public GameObject(string name)
		{
			this.name = name;
			register();
			transform = AddComponent<Transform>();
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		// Active itself and under active parents, as the engine runs behaviours only there.
		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(className);
				if (type != null && typeof(Component).IsAssignableFrom(type))
					return AddComponent(type);
			}
			Debug.LogError("No component class named " + className);
			return null;
		}

		Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			c.register();
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.Find(c => c is T) as T;
		}

		public Component GetComponent(string className)
		{
			return components.Find(c => c.GetType().Name == className);
		}
	}

	// Parents' rotation and scale are not applied: a position is the parent's plus the local one.
	public class Transform : Component
	{
		Transform parentTransform;
		List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		// Keeps the world position, as the engine does.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
				position = world;
			}
		}

		public int childCount { get { return children.Count; } }

		public int GetChildCount() { return children.Count; }

		public Transform GetChild(int i) { return children[i]; }
	}
}
