// A plain stand-in for the Unity engine, which can't be had here: only the members that the scripts call, and two of
// Unity's real calls that do the engine's own part for them: AddComponent, which wakes and enables a component, and
// SendMessage, which calls a method of each component, as the engine calls Update every frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;

		// The stand-in has no scenes to unload, so there is nothing to keep.
		public static void DontDestroyOnLoad(Object target) {
		}
	}

	public class GameObject : Object {
		private readonly List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
		}

		public T AddComponent<T>() where T : Component {
			T component = (T)Activator.CreateInstance(typeof(T), true);
			component.gameObject = this;
			components.Add(component);
			Call(component, "Awake", null);
			Call(component, "OnEnable", null);
			return component;
		}

		public void SendMessage(string methodName, object value = null) {
			foreach (Component component in components.ToArray()) {
				Call(component, methodName, value);
			}
		}

		private static void Call(Component component, string methodName, object value) {
			MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null) {
				method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
	}

	public class MonoBehaviour : Component {
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	public static class Application {
		// False, as in a built player.
		public static bool isEditor { get; set; }
	}
}
