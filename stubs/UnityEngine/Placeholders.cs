// Stands in for the Unity engine's prefabs, which are engine data and not written: a prefab is a blank
// placeholder GameObject (an asset: outside the scene, never updated) named after the path's last part,
// carrying the project's component of that name where there is one, and an empty renderer and animation (it
// stands for art; any other engine part that the code asks for through the Unity 4 shortcut properties,
// .camera, .collider, ..., is added empty when asked for). Its serialized fields of a component
// type hold child placeholders (a child named after the field, carrying that component, filled the same way
// to a depth limit and never again with a type already on the way down), of type GameObject a blank child,
// of type Material a blank material; strings become "", lists and arrays empty, [Serializable] classes new instances (filled the same way, as
// are the instances that their initializers made).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		const int MaxDepth = 3;
		const int MaxClassDepth = 7;
		static Dictionary<string, Type> s_Types;
		static int s_AssemblyCount;

		internal static GameObject Prefab(string name, Type wanted)
		{
			GameObject go = Blank(name, null);
			HashSet<Type> path = new HashSet<Type>();
			Type own = ProjectType(name);
			if (own != null && typeof(Component).IsAssignableFrom(own)) AddFilled(go, own, path, 0);
			// a prefab stands for art: it has a renderer (with one blank material) and an animation, both empty
			if (go.GetComponent<Renderer>() == null) go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
			if (go.GetComponent<Animation>() == null) go.AddComponent<Animation>();
			if (wanted != null && !wanted.IsAbstract && go.GetComponent(wanted) == null) AddFilled(go, wanted, path, 0);
			return go;
		}

		static GameObject Blank(string name, GameObject parent)
		{
			GameObject go = new GameObject(name, false);
			go.m_IsAsset = true;
			go.m_Placeholder = true;
			go.m_Transform.m_IsAsset = true;
			if (parent != null) go.m_Transform.Attach(parent.m_Transform);
			return go;
		}

		internal static Component AddFilled(GameObject go, Type type)
		{
			return AddFilled(go, type, new HashSet<Type>(), 0);
		}

		static Component AddFilled(GameObject go, Type type, HashSet<Type> path, int depth)
		{
			Component c = go.AddComponent(type);
			if (c == null) return null;
			path.Add(type);
			Fill(go, c, path, depth, 0);
			path.Remove(type);
			return c;
		}

		static void Fill(GameObject go, object target, HashSet<Type> path, int depth, int classDepth)
		{
			foreach (FieldInfo f in Serialization.Fields(target.GetType()))
			{
				if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
				Type ft = f.FieldType;
				object value = f.GetValue(target);
				if (value != null)
				{
					// an instance its class's initializer made: the prefab's data fills it all the same
					if (Serialization.IsSerializableClass(ft) && classDepth < MaxClassDepth) Fill(go, value, path, depth, classDepth + 1);
					continue;
				}
				if (ft == typeof(string))
					f.SetValue(target, "");
				else if (ft.IsArray)
					f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
				else if (Serialization.IsList(ft))
					f.SetValue(target, Activator.CreateInstance(ft));
				else if (ft == typeof(GameObject))
					f.SetValue(target, Blank(f.Name, go));
				else if (ft == typeof(Material))
					f.SetValue(target, new Material());	// art: a blank material
				else if (typeof(Component).IsAssignableFrom(ft))
				{
					if (depth >= MaxDepth || path.Contains(ft) || ft.IsAbstract || ft == typeof(Component)) continue;
					GameObject child = Blank(f.Name, go);
					Component c = typeof(Transform).IsAssignableFrom(ft) ? child.m_Transform : AddFilled(child, ft, path, depth + 1);
					f.SetValue(target, c);
				}
				else if (Serialization.IsSerializableClass(ft) && classDepth < MaxClassDepth)
				{
					object instance = Serialization.Create(ft);
					Fill(go, instance, path, depth, classDepth + 1);
					f.SetValue(target, instance);
				}
			}
		}

		// the project's component or ScriptableObject class of that name (a top-level class; one in the global
		// namespace first)
		internal static Type ComponentType(string name)
		{
			Type t = ProjectType(name);
			return t != null && typeof(Component).IsAssignableFrom(t) ? t : null;
		}

		internal static Type ClassByName(string name) { return ProjectType(name); }

		// a class of the game's assemblies by its full name
		internal static Type ClassByFullName(string fullName)
		{
			lock (typeof(Placeholders))
			{
				if (s_Types == null || AppDomain.CurrentDomain.GetAssemblies().Length != s_AssemblyCount) Scan();
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (a.IsDynamic || IsFramework(a.GetName().Name)) continue;
					Type t = a.GetType(fullName, false);
					if (t != null) return t;
				}
				return null;
			}
		}

		static Type ProjectType(string name)
		{
			lock (typeof(Placeholders))
			{
				Type found;
				if (s_Types != null && s_Types.TryGetValue(name, out found)) return found;
				if (s_Types == null || AppDomain.CurrentDomain.GetAssemblies().Length != s_AssemblyCount) Scan();
				return s_Types.TryGetValue(name, out found) ? found : null;
			}
		}

		static bool IsFramework(string name)
		{
			return name == "netstandard" || name == "mscorlib" || name.StartsWith("System") || name.StartsWith("Microsoft")
				|| name.StartsWith("xunit") || name.StartsWith("testhost") || name.StartsWith("NuGet");
		}

		static void Scan()
		{
			// the game's assembly may not be loaded yet: the host names its classes only by strings
			foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				try
				{
					AssemblyName name = AssemblyName.GetAssemblyName(file);
					if (!IsFramework(name.Name)) Assembly.Load(name);
				}
				catch (Exception) { }
			}
			for (bool loaded = true; loaded; )
			{
				loaded = false;
				HashSet<string> have = new HashSet<string>();
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				foreach (Assembly a in assemblies) have.Add(a.GetName().Name);
				foreach (Assembly a in assemblies)
				{
					if (a.IsDynamic || IsFramework(a.GetName().Name)) continue;
					foreach (AssemblyName r in a.GetReferencedAssemblies())
					{
						if (IsFramework(r.Name) || have.Contains(r.Name)) continue;
						have.Add(r.Name);
						try { Assembly.Load(r); loaded = true; } catch (Exception) { }
					}
				}
			}
			Dictionary<string, Type> types = new Dictionary<string, Type>();
			Assembly engine = typeof(Object).Assembly;
			Assembly[] all = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly a in all)
			{
				if (a == engine || a.IsDynamic || IsFramework(a.GetName().Name)) continue;
				bool usesEngine = false;
				foreach (AssemblyName r in a.GetReferencedAssemblies()) if (r.Name == engine.GetName().Name) usesEngine = true;
				if (!usesEngine) continue;
				Type[] list;
				try { list = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { list = e.Types; }
				foreach (Type t in list)
				{
					if (t == null || t.IsNested || t.IsAbstract || t.IsGenericTypeDefinition) continue;
					if (!typeof(Component).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t)) continue;
					Type existing;
					if (!types.TryGetValue(t.Name, out existing) || (existing.Namespace != null && t.Namespace == null))
						types[t.Name] = t;
				}
			}
			s_Types = types;
			s_AssemblyCount = all.Length;
		}
	}
}
