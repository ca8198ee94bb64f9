// Stand-in for the Unity engine: components, game objects and the frame loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour
	{
	}

	public class GameObject
	{
		/// <summary>
		/// The Update of every added component that has one, found once when it is added.
		/// </summary>
		private static readonly List<Action> updates = new List<Action>();
		public string name;

		public GameObject(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// Like the engine's serializer, gives a null serialized list field an empty list.
		/// </summary>
		public MonoBehaviour AddComponent(Type type)
		{
			MonoBehaviour component = (MonoBehaviour)Activator.CreateInstance(type, true);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!field.IsDefined(typeof(NonSerializedAttribute)) && field.GetValue(component) == null && field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					field.SetValue(component, Activator.CreateInstance(field.FieldType));
			}
			MethodInfo update = type.GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (update != null)
				updates.Add((Action)Delegate.CreateDelegate(typeof(Action), component, update));
			return component;
		}

		private static readonly Stopwatch clock = Stopwatch.StartNew();

		/// <summary>
		/// One engine frame: sets Time.deltaTime to the real time since the last frame and calls
		/// Update on every added component that has one.
		/// </summary>
		public static void Frame()
		{
			Time.deltaTime = (float)clock.Elapsed.TotalSeconds;
			clock.Restart();
			foreach (Action update in updates.ToArray())
				update();
		}
	}

	public static class Time
	{
		public static float deltaTime;
	}
}
