// Stand-in for the Unity engine's objects: GameObject, its components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }

		// Copies the whole GameObject tree of the original, components included, and re-points the
		// copies' fields that point inside that tree at the copies.
		public static T Instantiate<T>(T original) where T : Object {
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			Copy(source, copies);
			foreach(Component copy in copies.Values.OfType<Component>()) {
				for(Type type = copy.GetType(); type != typeof(Object); type = type.BaseType) {
					foreach(FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						Object target = field.GetValue(copy) as Object;
						if(target != null && copies.ContainsKey(target))
							field.SetValue(copy, copies[target]);
					}
				}
			}
			return (T)copies[original];
		}

		static GameObject Copy(GameObject original, Dictionary<Object, Object> copies) {
			// In this stub the copy keeps the original's name, while Unity's Instantiate adds
			// "(Clone)" to the new root object's name.
			GameObject copy = new GameObject(original.name);
			copy.activeSelf = original.activeSelf;
			copies[original] = copy;
			copies[original.transform] = copy.transform;
			foreach(Component component in original.components.Skip(1)) {
				Component clone = (Component)component.MemberwiseClone();
				copies[component] = clone;
				copy.Add(clone);
			}
			foreach(Transform child in original.transform.children)
				Copy(child.gameObject, copies).transform.parent = copy.transform;
			return copy;
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		public bool activeSelf { get; internal set; }

		public GameObject(string name) {
			this.name = name;
			this.activeSelf = true;
			this.AddComponent<Transform>();
		}

		public Transform transform { get { return (Transform)this.components[0]; } }

		public bool activeInHierarchy {
			get { return this.activeSelf && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			this.activeSelf = value;
		}

		public T AddComponent<T>() where T : Component, new() {
			return (T)this.Add(new T());
		}

		internal Component Add(Component component) {
			component.gameObject = this;
			this.components.Add(component);
			// Here Awake runs at once, even on an inactive object; Unity puts off Awake on an
			// inactive GameObject until it is activated.
			Engine.Add(component);
			return component;
		}

		public T GetComponent<T>() {
			return this.components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>() {
			if(!this.activeInHierarchy)
				return default(T);
			T found = this.GetComponent<T>();
			foreach(Transform child in this.transform.children) {
				if(found == null)
					found = child.gameObject.GetComponentInChildren<T>();
			}
			return found;
		}

		// Calls the named method on every behaviour of the object, as NGUI does for OnClick.
		public void SendMessage(string methodName) {
			foreach(MonoBehaviour behaviour in this.components.OfType<MonoBehaviour>().ToList())
				behaviour.Send(methodName);
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public override string name {
			get { return this.gameObject.name; }
			set { this.gameObject.name = value; }
		}

		public Transform transform { get { return this.gameObject.transform; } }

		public T GetComponent<T>() {
			return this.gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() {
			return this.gameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInParent<T>() {
			T found = this.GetComponent<T>();
			if(found == null && this.transform.parent != null)
				found = this.transform.parent.GetComponentInParent<T>();
			return found;
		}
	}

	public class Transform : Component {
		internal List<Transform> children = new List<Transform>();
		private Transform parentTransform;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return this.parentTransform; }
			set {
				if(this.parentTransform != null)
					this.parentTransform.children.Remove(this);
				this.parentTransform = value;
				if(value != null)
					value.children.Add(this);
			}
		}

		public int childCount { get { return this.children.Count; } }

		public Transform GetChild(int index) {
			return this.children[index];
		}

		public Transform FindChild(string name) {
			// This stub matches only a direct child with the exact name, unlike Unity's lookup,
			// which also follows paths written with '/'.
			return this.children.Find(child => child.name == name);
		}
	}

	public class MonoBehaviour : Component {
		public Coroutine StartCoroutine(IEnumerator routine) {
			return Engine.StartCoroutine(routine);
		}

		// Unity's messages (Awake, Start, Update, OnClick) may be private and declared on a base class.
		internal void Send(string message) {
			for(Type type = this.GetType(); type != null; type = type.BaseType) {
				MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if(method != null) {
					method.Invoke(this, null);
					return;
				}
			}
		}
	}

	public sealed class Coroutine {
		internal IEnumerator routine;
		internal float wait;
	}
}
