// Stand-in for the Unity engine: GameObject, Component, MonoBehaviour (messages found by reflection,
// coroutines stepped once a frame, SendMessage), AudioSource and Camera.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			Messages.Invoke(c, "Awake");
			return c;
		}

		public T[] GetComponents<T>() where T : class
		{
			return components.OfType<T>().ToArray();
		}

		public static GameObject Find(string name)
		{
			return all.FirstOrDefault(g => g.name == name);
		}

		// Calls the method of that name (with one parameter, or none) on every component that has it.
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MethodInfo m = Messages.Find(c.GetType(), methodName, 1) ?? Messages.Find(c.GetType(), methodName, 0);
				if (m == null)
				{
					continue;
				}
				received = true;
				Messages.Call(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			if (!received)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		internal bool started;

		public T[] GetComponents<T>() where T : class { return gameObject.GetComponents<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;

		// Steps until the coroutine waits: null waits a frame, a WWW waits until it is done, a nested
		// IEnumerator runs as a sub-coroutine, a Coroutine waits until that one has finished.
		internal void Step()
		{
			while (!done)
			{
				if (stack.Count == 0)
				{
					done = true;
					return;
				}
				IEnumerator top = stack.Peek();
				object waiting = top.Current;
				if (waiting is WWW www && !www.isDone || waiting is Coroutine co && !co.done)
				{
					return;
				}
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					done = true;
					return;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				if (top.Current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				return;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

		// Runs the routine at once up to its first yield, then once a frame.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.stack.Push(routine);
			coroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void StepCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				c.Step();
			}
			coroutines.RemoveAll(c => c.done);
		}
	}

	// Unity's messages (Awake, Start, Update ...) are methods of any access found by name.
	internal static class Messages
	{
		private static readonly Dictionary<(Type, string, int), MethodInfo> found = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			MethodInfo m;
			if (!found.TryGetValue(key, out m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
				{
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == parameters);
				}
				found[key] = m;
			}
			return m;
		}

		internal static void Invoke(Component c, string name)
		{
			MethodInfo m = Find(c.GetType(), name, 0);
			if (m != null)
			{
				Call(c, m, null);
			}
		}

		// An exception in a message is logged and the frame goes on, as in Unity.
		internal static void Call(Component c, MethodInfo m, object[] args)
		{
			try
			{
				m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}
	}

	public class AudioSource : Behaviour
	{
		public bool mute;
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = clip != null;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip oneShot)
		{
		}
	}

	public class Camera : Behaviour
	{
		private static Camera main_;

		public static Camera main
		{
			get
			{
				if (main_ == null)
				{
					main_ = new GameObject("Main Camera").AddComponent<Camera>();
				}
				return main_;
			}
		}

		public static Camera mainCamera { get { return main; } }

		public Matrix4x4 worldToCameraMatrix { get; set; } = Matrix4x4.identity;

		internal static void Reset()
		{
			main_ = null;
		}
	}
}
