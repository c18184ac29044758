// Stand-in for the game engine (UnityEngine): prefab descriptions (<path>.prefab.json) and Instantiate (from a description or a live object).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	// One object of a prefab description: { "name", "active", "components": [...], "values": {"Class.member": value}, "children": [...] }
	internal sealed class PrefabDescription
	{
		internal string Name;
		internal bool Active = true;
		internal readonly List<string> Components = new List<string>();
		internal readonly List<KeyValuePair<string, JsonElement>> Values = new List<KeyValuePair<string, JsonElement>>();
		internal readonly List<PrefabDescription> Children = new List<PrefabDescription>();

		internal static PrefabDescription Parse(JsonElement e, string defaultName)
		{
			PrefabDescription d = new PrefabDescription { Name = defaultName };
			if (e.ValueKind != JsonValueKind.Object)
				return d;
			foreach (JsonProperty p in e.EnumerateObject())
			{
				switch (p.Name)
				{
					case "name":
						d.Name = p.Value.GetString();
						break;
					case "active":
						d.Active = p.Value.ValueKind != JsonValueKind.False;
						break;
					case "components":
						foreach (JsonElement c in p.Value.EnumerateArray())
							d.Components.Add(c.GetString());
						break;
					case "values":
						foreach (JsonProperty v in p.Value.EnumerateObject())
							d.Values.Add(new KeyValuePair<string, JsonElement>(v.Name, v.Value.Clone()));
						break;
					case "children":
						foreach (JsonElement c in p.Value.EnumerateArray())
							d.Children.Add(Parse(c, "GameObject"));
						break;
				}
			}
			return d;
		}
	}

	internal static class Prefabs
	{
		const int FillDepth = 2;
		static readonly Assembly s_Engine = typeof(Object).Assembly;
		static readonly JsonDocumentOptions s_DocOptions = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
		static readonly JsonSerializerOptions s_JsonOptions = new JsonSerializerOptions
		{
			IncludeFields = true,
			PropertyNameCaseInsensitive = true,
			ReadCommentHandling = JsonCommentHandling.Skip,
			AllowTrailingCommas = true
		};
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		// ---- templates ----

		internal static GameObject LoadTemplate(string file, string name)
		{
			return LoadTemplateText(File.ReadAllText(file), name);
		}

		internal static GameObject LoadTemplateText(string json, string name)
		{
			PrefabDescription d;
			using (JsonDocument doc = JsonDocument.Parse(json, s_DocOptions))
				d = PrefabDescription.Parse(doc.RootElement, name);
			GameObject root = Build(d, true);
			root.m_Prefab = d;
			return root;
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, bool placed, Vector3 pos, Quaternion rot)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
			if (src == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			if (src.m_IsAsset && src.m_Prefab != null)
			{
				// A prefab asset is rebuilt from its parsed description. Changes made at runtime
				// to the loaded asset's fields or children therefore never reach the clone, unlike
				// Unity, which clones the asset as it currently stands in memory.
				root = Build(src.m_Prefab, false);
				MapParallel(src, root, map);
			}
			else
			{
				root = CloneLive(src, map);
			}
			root.name = src.name + "(Clone)";
			Transform t = root.m_Transform;
			if (!ReferenceEquals(parent, null))
				t.SetParentInternal(parent, worldSpace);
			if (placed)
			{
				t.position = pos;
				t.rotation = rot;
			}
			root.m_Suspended = false;
			EngineLoop.Refresh(root);
			if (original is GameObject)
				return root;
			Object counterpart;
			return map.TryGetValue(original, out counterpart) ? counterpart : null;
		}

		// Builds the tree of a description: objects and components first, then values, then the fill of unwired fields.
		// A live (non-asset) root comes back suspended: the caller releases it, which runs Awake/OnEnable.
		internal static GameObject Build(PrefabDescription d, bool asset)
		{
			List<KeyValuePair<GameObject, PrefabDescription>> created = new List<KeyValuePair<GameObject, PrefabDescription>>();
			GameObject root = Create(d, null, asset, created);
			Dictionary<object, HashSet<string>> set = new Dictionary<object, HashSet<string>>(ReferenceEqualityComparer.Instance);
			foreach (KeyValuePair<GameObject, PrefabDescription> pair in created)
				ApplyValues(pair.Key, pair.Value, root, set);
			foreach (KeyValuePair<GameObject, PrefabDescription> pair in created)
				foreach (Component c in pair.Key.m_Components.ToArray())
					if (!(c is Transform))
						Fill(c, 0, set);
			return root;
		}

		static GameObject Create(PrefabDescription d, GameObject parent, bool asset, List<KeyValuePair<GameObject, PrefabDescription>> created)
		{
			GameObject go = new GameObject(string.IsNullOrEmpty(d.Name) ? "GameObject" : d.Name, asset, parent == null && !asset);
			go.m_ActiveSelf = d.Active;
			if (parent != null)
				Link(go, parent);
			created.Add(new KeyValuePair<GameObject, PrefabDescription>(go, d));
			foreach (string cn in d.Components)
			{
				Type t = FindType(cn);
				if (t == null || !typeof(Component).IsAssignableFrom(t))
					Debug.LogError("Prefab '" + d.Name + "': unknown component '" + cn + "'");
				else if (t != typeof(Transform) && go.GetComponent(t) == null)
					go.AddComponent(t);
			}
			foreach (PrefabDescription child in d.Children)
				Create(child, go, asset, created);
			return go;
		}

		static void Link(GameObject child, GameObject parent)
		{
			child.m_Transform.m_Parent = parent.m_Transform;
			parent.m_Transform.m_Children.Add(child.m_Transform);
		}

		static void MapParallel(GameObject a, GameObject b, Dictionary<Object, Object> map)
		{
			map[a] = b;
			for (int i = 0; i < a.m_Components.Count && i < b.m_Components.Count; i++)
				map[a.m_Components[i]] = b.m_Components[i];
			for (int i = 0; i < a.m_Transform.m_Children.Count && i < b.m_Transform.m_Children.Count; i++)
				MapParallel(a.m_Transform.m_Children[i].m_GameObject, b.m_Transform.m_Children[i].m_GameObject, map);
		}

		// ---- values ----

		static void ApplyValues(GameObject go, PrefabDescription d, GameObject root, Dictionary<object, HashSet<string>> set)
		{
			foreach (KeyValuePair<string, JsonElement> pair in d.Values)
			{
				int dot = pair.Key.LastIndexOf('.');
				if (dot <= 0)
				{
					Debug.LogError("Prefab '" + root.name + "': value key '" + pair.Key + "' is not Class.member");
					continue;
				}
				string cls = pair.Key.Substring(0, dot);
				string member = pair.Key.Substring(dot + 1);
				object target = null;
				if (cls == "GameObject")
					target = go;
				else
				{
					foreach (Component c in go.m_Components)
						if (c.GetType().Name == cls || c.GetType().FullName == cls)
						{
							target = c;
							break;
						}
					if (target == null)
					{
						Type t = FindType(cls);
						if (t != null && typeof(Component).IsAssignableFrom(t))
							target = go.GetComponent(t);
					}
				}
				if (target == null)
				{
					Debug.LogError("Prefab '" + root.name + "': no component " + cls + " on '" + go.name + "' for " + pair.Key);
					continue;
				}
				try
				{
					if (!SetMember(target, member, pair.Value, root))
						Debug.LogError("Prefab '" + root.name + "': no member " + pair.Key);
				}
				catch (Exception e)
				{
					Debug.LogError("Prefab '" + root.name + "': cannot set " + pair.Key + ": " + (e.InnerException ?? e).Message);
				}
				HashSet<string> names;
				if (!set.TryGetValue(target, out names))
					set[target] = names = new HashSet<string>();
				names.Add(member);
			}
		}

		static bool SetMember(object target, string member, JsonElement v, GameObject root)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, flags);
				if (f != null && !f.IsLiteral)
				{
					f.SetValue(target, Convert(v, f.FieldType, root));
					return true;
				}
				PropertyInfo p = t.GetProperty(member, flags);
				if (p != null && p.CanWrite)
				{
					p.SetValue(target, Convert(v, p.PropertyType, root));
					return true;
				}
			}
			return false;
		}

		static object Convert(JsonElement v, Type t, GameObject root)
		{
			if (v.ValueKind == JsonValueKind.Null)
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			Type under = Nullable.GetUnderlyingType(t);
			if (under != null)
				t = under;
			if (t == typeof(string))
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool))
			{
				if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False)
					return v.GetBoolean();
				if (v.ValueKind == JsonValueKind.Number)
					return v.GetDouble() != 0.0;
				return bool.Parse(v.GetString());
			}
			if (t.IsEnum)
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive || t == typeof(decimal))
			{
				if (v.ValueKind == JsonValueKind.String)
					return System.Convert.ChangeType(v.GetString(), t, CultureInfo.InvariantCulture);
				if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False)
					return System.Convert.ChangeType(v.GetBoolean() ? 1 : 0, t, CultureInfo.InvariantCulture);
				decimal dec;
				if (v.TryGetDecimal(out dec))
					return System.Convert.ChangeType(dec, t, CultureInfo.InvariantCulture);
				return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
			}
			if ((t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) && v.ValueKind == JsonValueKind.String)
				return ResolvePath(root, v.GetString(), t);
			if (typeof(Object).IsAssignableFrom(t) && v.ValueKind == JsonValueKind.String)
				return Resources.Load(v.GetString(), t);
			if (t.IsArray && v.ValueKind == JsonValueKind.Array)
			{
				Type elem = t.GetElementType();
				Array arr = Array.CreateInstance(elem, v.GetArrayLength());
				int i = 0;
				foreach (JsonElement e in v.EnumerateArray())
					arr.SetValue(Convert(e, elem, root), i++);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && v.ValueKind == JsonValueKind.Array)
			{
				Type elem = t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement e in v.EnumerateArray())
					list.Add(Convert(e, elem, root));
				return list;
			}
			if (t.IsValueType && v.ValueKind == JsonValueKind.Array)
			{
				int n = v.GetArrayLength();
				foreach (ConstructorInfo ctor in t.GetConstructors())
				{
					ParameterInfo[] ps = ctor.GetParameters();
					if (ps.Length != n || !Array.TrueForAll(ps, p => p.ParameterType.IsPrimitive))
						continue;
					object[] args = new object[n];
					int i = 0;
					foreach (JsonElement e in v.EnumerateArray())
					{
						args[i] = Convert(e, ps[i].ParameterType, root);
						i++;
					}
					return ctor.Invoke(args);
				}
			}
			if (v.ValueKind == JsonValueKind.Object && t.IsClass && HasObjectField(t))
			{
				// a plain class holding object references (e.g. an inspector-wired callback): member by member, paths resolved
				object o = Activator.CreateInstance(t, true);
				foreach (JsonProperty p in v.EnumerateObject())
					if (!SetMember(o, p.Name, p.Value, root))
						Debug.LogError("Prefab '" + root.name + "': no member " + t.Name + "." + p.Name);
				return o;
			}
			return JsonSerializer.Deserialize(v.GetRawText(), t, s_JsonOptions);
		}

		static bool HasObjectField(Type t)
		{
			for (; t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (typeof(Object).IsAssignableFrom(f.FieldType))
						return true;
			return false;
		}

		static object ResolvePath(GameObject root, string path, Type t)
		{
			GameObject go = null;
			if (string.IsNullOrEmpty(path) || path == ".")
				go = root;
			else
			{
				Transform found = root.m_Transform.Find(path);
				if (found == null && path.StartsWith(root.name + "/", StringComparison.Ordinal))
					found = root.m_Transform.Find(path.Substring(root.name.Length + 1));
				if (found != null)
					go = found.m_GameObject;
			}
			if (go == null)
			{
				Debug.LogError("Prefab '" + root.name + "': no object at path '" + path + "'");
				return null;
			}
			if (t == typeof(GameObject))
				return go;
			Component c = go.GetComponent(t);
			if (c == null)
				Debug.LogError("Prefab '" + root.name + "': no " + t.Name + " at path '" + path + "'");
			return c;
		}

		// ---- fill of unwired serialized fields ----

		static bool HasAttribute(MemberInfo m, string name)
		{
			foreach (object a in m.GetCustomAttributes(true))
			{
				string n = a.GetType().Name;
				if (n == name || n == name + "Attribute")
					return true;
			}
			return false;
		}

		static bool IsSerializedField(FieldInfo f)
		{
			return !f.IsStatic && !f.IsLiteral && !f.IsInitOnly && !f.IsNotSerialized
				&& (f.IsPublic || HasAttribute(f, "SerializeField")) && IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
				return true;
			if (typeof(Object).IsAssignableFrom(t))
				return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer)
				return false;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = t.GetGenericArguments()[0];
				return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(e);
			}
			if (t.IsGenericType || t.IsAbstract)
				return false;
			if (t.IsValueType && t.Assembly == s_Engine)
				return true;
			return t.IsSerializable;
		}

		static void Fill(Component comp, int depth, Dictionary<object, HashSet<string>> set)
		{
			HashSet<string> wired;
			set.TryGetValue(comp, out wired);
			for (Type t = comp.GetType(); t != null && t.Assembly != s_Engine; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerializedField(f) || HasAttribute(f, "HideInInspector") || (wired != null && wired.Contains(f.Name)))
						continue;
					try
					{
						FillField(comp, f, depth, set);
					}
					catch (Exception e)
					{
						Debug.LogError("Prefab fill of " + t.Name + "." + f.Name + " failed: " + (e.InnerException ?? e).Message);
					}
				}
			}
		}

		static void FillField(Component comp, FieldInfo f, int depth, Dictionary<object, HashSet<string>> set)
		{
			Type ft = f.FieldType;
			object cur = f.GetValue(comp);
			if (typeof(Object).IsAssignableFrom(ft))
			{
				if (!ReferenceEquals(cur, null))
					return;
				// An unassigned object-reference field gets a newly made object here, whereas in
				// Unity it stays null. For GameObject, Transform or component types this is a
				// child GameObject named after the field; for other types it is a new instance.
				// Filling goes two levels deep (FillDepth 2): the prefab's components and the
				// components made for them get fills, but components made at the second level keep
				// null references.
				Object made = MakeFill(comp.m_GameObject, f.Name, ft, depth, set);
				if (!ReferenceEquals(made, null))
					f.SetValue(comp, made);
				return;
			}
			if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
			{
				if (cur is Array a && a.Length > 0)
					return;
				// A null or empty array of object references likewise gets one made element,
				// staying empty only past FillDepth, where Unity would leave it empty.
				Object made = MakeFill(comp.m_GameObject, f.Name, ft.GetElementType(), depth, set);
				Array arr = Array.CreateInstance(ft.GetElementType(), ReferenceEquals(made, null) ? 0 : 1);
				if (!ReferenceEquals(made, null))
					arr.SetValue(made, 0);
				f.SetValue(comp, arr);
				return;
			}
			if (cur != null)
				return;
			// what the engine's deserialization gives an unset serialized field
			if (ft == typeof(string))
				f.SetValue(comp, string.Empty);
			else if (ft.IsArray)
				f.SetValue(comp, Array.CreateInstance(ft.GetElementType(), 0));
			else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
				f.SetValue(comp, Activator.CreateInstance(ft));
			else if (ft.IsClass && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				f.SetValue(comp, Activator.CreateInstance(ft, true));
		}

		static Object MakeFill(GameObject owner, string fieldName, Type ft, int depth, Dictionary<object, HashSet<string>> set)
		{
			if (depth >= FillDepth)
				return null;
			if (ft == typeof(GameObject))
				return NewChild(owner, fieldName);
			if (ft == typeof(Transform))
				return NewChild(owner, fieldName).m_Transform;
			if (typeof(Component).IsAssignableFrom(ft))
			{
				if (ft.IsAbstract || ft.ContainsGenericParameters || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour))
					return null;
				GameObject child = NewChild(owner, fieldName);
				Component c = child.AddComponent(ft);
				if (c == null)
					return null;
				foreach (Component cc in child.m_Components.ToArray())
					if (!(cc is Transform))
						Fill(cc, depth + 1, set);
				return c;
			}
			if (ft.IsAbstract || ft == typeof(Object))
				return null;
			try
			{
				Object o = (Object)Activator.CreateInstance(ft, true);
				o.name = fieldName;
				return o;
			}
			catch (Exception)
			{
				return null;
			}
		}

		static GameObject NewChild(GameObject owner, string name)
		{
			GameObject child = new GameObject(name, owner.m_IsAsset, false);
			Link(child, owner);
			return child;
		}

		// ---- copy of a live object ----

		static GameObject CloneLive(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject root = CloneShell(src, null, map);
			Transform t = root.m_Transform;
			t.localPosition = src.m_Transform.position;
			t.localRotation = src.m_Transform.rotation;
			t.localScale = src.m_Transform.lossyScale;
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
				if (pair.Key is Component c && !(c is Transform))
					CopyFields(c, (Component)pair.Value, map);
			return root;
		}

		static GameObject CloneShell(GameObject src, GameObject parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false, parent == null);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			go.m_Transform.localPosition = src.m_Transform.localPosition;
			go.m_Transform.localRotation = src.m_Transform.localRotation;
			go.m_Transform.localScale = src.m_Transform.localScale;
			if (parent != null)
				Link(go, parent);
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			foreach (Component c in src.m_Components.ToArray())
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				Component n;
				try
				{
					n = (Component)Activator.CreateInstance(c.GetType(), true);
				}
				catch (Exception e)
				{
					Debug.LogException(e.InnerException ?? e);
					continue;
				}
				n.m_GameObject = go;
				go.m_Components.Add(n);
				if (n is Behaviour nb)
				{
					nb.SetEnabledSilently(((Behaviour)c).enabled);
					EngineLoop.s_Behaviours.Add(nb);
				}
				map[c] = n;
			}
			foreach (Transform child in src.m_Transform.m_Children.ToArray())
				CloneShell(child.m_GameObject, go, map);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				bool engine = t.Assembly == s_Engine;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral || (!engine && !IsSerializedField(f)))
						continue;
					try
					{
						f.SetValue(dst, Remap(f.GetValue(src), map));
					}
					catch (Exception e)
					{
						Debug.LogError("Instantiate: cannot copy " + t.Name + "." + f.Name + ": " + e.Message);
					}
				}
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v == null)
				return null;
			if (v is Object o)
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			if (v is Array a)
			{
				Array copy = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < copy.Length; i++)
						copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
					list.Add(Remap(item, map));
				return list;
			}
			// Any other reference, such as an instance of a serializable class, is handed over as
			// is, so original and clone share it; the same goes for such elements of a copied
			// array or list. Unity's Instantiate gives the clone its own copy.
			return v;
		}

		// ---- types by name ----

		internal static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			lock (s_Types)
			{
				Type cached;
				if (s_Types.TryGetValue(name, out cached))
					return cached;
			}
			List<Assembly> assemblies = new List<Assembly>();
			try
			{
				assemblies.Add(Assembly.Load("Game"));
			}
			catch (Exception)
			{
				// no Game assembly beside the engine
			}
			assemblies.Add(s_Engine);
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				if (!assemblies.Contains(a))
					assemblies.Add(a);
			Type found = null;
			foreach (Assembly a in assemblies)
			{
				found = a.GetType(name, false);
				if (found != null)
					break;
			}
			if (found == null)
			{
				foreach (Assembly a in assemblies)
				{
					foreach (Type t in SafeTypes(a))
						if (t.Name == name && (found == null || (!typeof(Component).IsAssignableFrom(found) && typeof(Component).IsAssignableFrom(t))))
							found = t;
					if (found != null && typeof(Component).IsAssignableFrom(found))
						break;
				}
			}
			lock (s_Types)
				s_Types[name] = found;
			return found;
		}

		static Type[] SafeTypes(Assembly a)
		{
			try
			{
				return a.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return Array.FindAll(e.Types, t => t != null);
			}
			catch (Exception)
			{
				return Type.EmptyTypes;
			}
		}
	}
}
