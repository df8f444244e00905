// Stand-in for the Unity engine's frame loop, screen, input and time. Engine is for the host and the tests only.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Engine {
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();

		internal static void Add(Component component) {
			MonoBehaviour behaviour = component as MonoBehaviour;
			if(behaviour != null) {
				behaviours.Add(behaviour);
				behaviour.Send("Awake");
			}
		}

		// Runs the routine to its first yield at once.
		internal static Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine coroutine = new Coroutine();
			coroutine.routine = routine;
			if(Resume(coroutine))
				coroutines.Add(coroutine);
			return coroutine;
		}

		static bool Resume(Coroutine coroutine) {
			if(!coroutine.routine.MoveNext())
				return false;
			WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
			coroutine.wait = wait != null ? wait.seconds : 0;
			return true;
		}

		// One frame: Start before a behaviour's first Update, Update on active objects, then coroutines.
		public static void Frame(float deltaTime, Vector3 mousePosition, bool mouseButton) {
			Time.deltaTime = deltaTime;
			Input.mousePosition = mousePosition;
			Input.lastMouseButton = Input.mouseButton;
			Input.mouseButton = mouseButton;
			foreach(MonoBehaviour behaviour in behaviours.ToList()) {
				if(!behaviour.gameObject.activeInHierarchy)
					continue;
				if(started.Add(behaviour))
					behaviour.Send("Start");
				behaviour.Send("Update");
			}
			foreach(Coroutine coroutine in coroutines.ToList()) {
				coroutine.wait -= deltaTime;
				if(coroutine.wait <= 0 && !Resume(coroutine))
					coroutines.Remove(coroutine);
			}
		}

		public static void Clear() {
			behaviours.Clear();
			started.Clear();
			coroutines.Clear();
			Input.mouseButton = false;
		}
	}

	public static class Time {
		public static float deltaTime;
	}

	public static class Screen {
		public static int width;
		public static int height;
	}

	public static class Input {
		public static Vector3 mousePosition;
		internal static bool mouseButton;
		internal static bool lastMouseButton;

		/// <summary>
		/// The button argument is ignored in this stub, and every number reads the one simulated
		/// button, unlike Unity, which tracks each mouse button on its own; GetMouseButtonDown and
		/// GetMouseButtonUp ignore it too.
		/// </summary>
		public static bool GetMouseButton(int button) {
			return mouseButton;
		}

		public static bool GetMouseButtonDown(int button) {
			return mouseButton && !lastMouseButton;
		}

		public static bool GetMouseButtonUp(int button) {
			return !mouseButton && lastMouseButton;
		}
	}
}
