// Stand-in for the Unity engine: AndroidJavaClass / AndroidJavaObject call, by reflection, the C# class
// whose full name is the Java class name; UnityPlayer.UnitySendMessage is the Java side's way back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal object target;
		internal Type type;

		internal AndroidJavaObject() { }

		internal AndroidJavaObject(object target)
		{
			this.target = target;
			type = target.GetType();
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Convert<T>(Invoke(methodName, false, args));
		}

		/// <summary>
		/// Does nothing, where Unity's Dispose releases the reference to the Java object; here the
		/// target is a plain C# object.
		/// </summary>
		public void Dispose()
		{
		}

		internal object Invoke(string methodName, bool isStatic, object[] args)
		{
			args = args ?? new object[0];
			BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			// Takes the first public method with this name and argument count, where Unity picks
			// the Java method by the signature it builds from the argument types.
			MethodInfo m = type.GetMethods(flags).FirstOrDefault(mi => mi.Name == methodName && mi.GetParameters().Length == args.Length);
			if (m == null)
			{
				// Throws a plain Exception whose message names the Java error, where Unity throws
				// an AndroidJavaException.
				throw new Exception("AndroidJavaException: java.lang.NoSuchMethodError: " + type.FullName + "." + methodName);
			}
			ParameterInfo[] ps = m.GetParameters();
			object[] callArgs = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				object a = args[i];
				Type pt = ps[i].ParameterType;
				callArgs[i] = a != null && !pt.IsInstanceOfType(a) && a is IConvertible ? System.Convert.ChangeType(a, pt) : a;
			}
			try
			{
				return m.Invoke(isStatic ? null : target, callArgs);
			}
			catch (TargetInvocationException e)
			{
				throw new Exception("AndroidJavaException: " + e.InnerException.Message, e.InnerException);
			}
		}

		internal static T Convert<T>(object value)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return value == null ? default(T) : (T)(object)(value as AndroidJavaObject ?? new AndroidJavaObject(value));
			}
			if (value == null || value is T)
			{
				return (T)value;
			}
			return (T)System.Convert.ChangeType(value, typeof(T));
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
			type = FindType(className);
			if (type == null)
			{
				throw new Exception("AndroidJavaException: java.lang.ClassNotFoundException: " + className);
			}
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Invoke(methodName, true, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Convert<T>(Invoke(methodName, true, args));
		}

		private static Type FindType(string name)
		{
			Type t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
			if (t != null)
			{
				return t;
			}
			foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				try
				{
					t = Assembly.LoadFrom(file).GetType(name);
				}
				catch (Exception)
				{
					continue;
				}
				if (t != null)
				{
					return t;
				}
			}
			return null;
		}
	}
}

namespace com.unity3d.player
{
	public static class UnityPlayer
	{
		internal static readonly List<(string objectName, string method, string arg)> queue = new List<(string, string, string)>();

		// Queued; delivered at the start of the next frame via SendMessage to the GameObject of that name.
		public static void UnitySendMessage(string objectName, string method, string arg)
		{
			lock (queue)
			{
				queue.Add((objectName, method, arg));
			}
		}

		internal static void Deliver()
		{
			List<(string objectName, string method, string arg)> now;
			lock (queue)
			{
				now = new List<(string, string, string)>(queue);
				queue.Clear();
			}
			foreach (var m in now)
			{
				GameObject go = GameObject.Find(m.objectName);
				if (go != null)
				{
					go.SendMessage(m.method, m.arg);
				}
				else
				{
					Debug.LogError("UnitySendMessage: no GameObject named " + m.objectName);
				}
			}
		}

		internal static void Clear()
		{
			lock (queue)
			{
				queue.Clear();
			}
		}
	}
}
