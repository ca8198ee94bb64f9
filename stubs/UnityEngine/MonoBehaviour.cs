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
		private static readonly List<MonoBehaviour> components = new List<MonoBehaviour>();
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
			components.Add(component);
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
			foreach (MonoBehaviour component in components.ToArray())
			{
				MethodInfo update = component.GetType().GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (update != null)
					update.Invoke(component, null);
			}
		}
	}

	public static class Time
	{
		public static float deltaTime;
	}
}
