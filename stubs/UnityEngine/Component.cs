// Stands in for the Unity engine: Component (a part of a GameObject) and Behaviour (a component that can be
// enabled and disabled).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }

		public override string name
		{
			// A component with no GameObject keeps its own name in this stub, whereas in Unity a
			// component's name is always its GameObject's name.
			get { return m_GameObject == null ? m_Name : m_GameObject.name; }
			set { if (m_GameObject != null) m_GameObject.name = value; else m_Name = value; }
		}


		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		// the Unity 4 shortcut properties
		public Renderer renderer { get { return m_GameObject.renderer; } }
		public Collider collider { get { return m_GameObject.collider; } }
		public Rigidbody rigidbody { get { return m_GameObject.rigidbody; } }
		public Animation animation { get { return m_GameObject.animation; } }
		public Camera camera { get { return m_GameObject.camera; } }

	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null) Engine.RefreshBehaviour(mb);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }

	}
}
