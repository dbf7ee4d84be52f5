// Stand-in for Unity's player loop: messages, coroutines, Instantiate/Destroy, scene loading, the frame step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static List<GameObject> s_Objects = new List<GameObject>();
		internal static bool s_MakingPrefab;
		internal static bool s_QuitRequested;
		internal static string s_PendingLevel;
		internal static List<string> s_Levels = new List<string>();
		internal static List<Exception> s_Errors = new List<Exception>();
		internal static Action<string> s_Log = Console.WriteLine;
		static List<Object> s_DestroyQueue = new List<Object>();
		static Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

		internal static GameObject Prefab(string name)
		{
			s_MakingPrefab = true;
			try { return new GameObject(name); }
			finally { s_MakingPrefab = false; }
		}

		internal static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (go.transform.m_Parent == null) Destroy(go, true);
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_DestroyQueue.Clear();
			s_Errors.Clear();
			s_QuitRequested = false;
			s_PendingLevel = null;
			Application.s_LoadedLevelName = "";
			Time.Reset();
			Input.Clear();
			Input.acceleration = Vector3.zero;
			Random.InitState(0);
			RRInappBillingPluginKit.s_Purchased.Clear();
		}

		static MethodInfo Find(Type type, string method)
		{
			string key = type.FullName + "." + method;
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == method) { found = m; break; }
				if (found != null) break;
			}
			s_Methods[key] = found;
			return found;
		}

		internal static void Send(Component c, string method, params object[] args)
		{
			if (!(c is MonoBehaviour) || c.m_Destroyed) return;
			MethodInfo m = Find(c.GetType(), method);
			if (m == null) return;
			ParameterInfo[] ps = m.GetParameters();
			object[] call = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				call[i] = i < args.Length ? args[i] : ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
			try
			{
				object result = m.Invoke(c, call);
				if (result is IEnumerator) ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
		}

		internal static void Report(Exception e)
		{
			s_Errors.Add(e);
			s_Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static void SendMessage(GameObject go, string method, object arg)
		{
			foreach (Component c in go.m_Components.ToArray()) Send(c, method, arg);
		}

		internal static void Awaken(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || b.m_Awake) return;
			b.m_Awake = true;
			Send(b, "Awake");
			if (b.m_Enabled && !b.m_Destroyed) Send(b, "OnEnable");
		}

		internal static void Resume(Coroutine co)
		{
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); co.m_Done = true; return; }
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { co.m_Stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) co.m_Wait = Time.time + ((WaitForSeconds)y).m_Seconds;
				else co.m_Wait = y;
				return;
			}
		}

		static bool Waiting(Coroutine co)
		{
			if (co.m_Wait is float) return Time.time < (float)co.m_Wait;
			if (co.m_Wait is Coroutine) return !((Coroutine)co.m_Wait).m_Done;
			if (co.m_Wait is WWW) return !((WWW)co.m_Wait).isDone;
			// Any other yielded value, including null, resumes on the next Step. Unity instead
			// resumes WaitForEndOfFrame at the end of the same frame and WaitForFixedUpdate after
			// the next physics step.
			return false;
		}

		internal static void Step()
		{
			Time.Advance();
			List<Behaviour> live = Behaviours();
			bool starting = true;
			while (starting)
			{
				starting = false;
				foreach (Behaviour b in live)
				{
					if (b.m_Started || !Runs(b)) continue;
					b.m_Started = true;
					starting = true;
					Send(b, "Start");
				}
				if (starting) live = Behaviours();
			}
			for (int n = Time.FixedSteps(); n > 0; n--) Each(live, "FixedUpdate");
			Each(live, "Update");
			foreach (Behaviour b in live)
			{
				MonoBehaviour mb = b as MonoBehaviour;
				if (mb == null || mb.m_Destroyed || !mb.m_GameObject.m_Active) continue;
				foreach (Coroutine co in mb.m_Coroutines.ToArray())
				{
					if (co.m_Done || Waiting(co)) continue;
					co.m_Wait = null;
					Resume(co);
				}
				mb.m_Coroutines.RemoveAll(delegate(Coroutine co) { return co.m_Done; });
			}
			foreach (Behaviour b in live)
			{
				if (!Runs(b)) continue;
				if (b is Animation) ((Animation)b).Tick(Time.deltaTime);
				if (b is AudioSource) ((AudioSource)b).Tick(Time.deltaTime);
			}
			Each(live, "LateUpdate");
			Each(live, "OnRenderObject");
			// OnGUI runs once per Step here, while Unity calls it several times per frame, once
			// for each GUI event such as layout and repaint.
			Each(live, "OnGUI");
			EndOfFrame();
			Input.Clear();
		}

		static bool Runs(Behaviour b)
		{
			return !b.m_Destroyed && b.m_Enabled && b.m_Awake && b.m_GameObject.m_Active && !b.m_GameObject.m_Destroyed;
		}

		static void Each(List<Behaviour> live, string message)
		{
			foreach (Behaviour b in live) if (b.m_Started && Runs(b)) Send(b, message);
		}

		static List<Behaviour> Behaviours()
		{
			List<Behaviour> found = new List<Behaviour>();
			foreach (GameObject go in s_Objects.ToArray())
				foreach (Component c in go.m_Components) if (c is Behaviour) found.Add((Behaviour)c);
			return found;
		}

		internal static void Broadcast(string message, params object[] args)
		{
			foreach (Behaviour b in Behaviours()) if (!b.m_Destroyed && b.m_Awake && b.m_GameObject.m_Active) Send(b, message, args);
		}

		internal static void EndOfFrame()
		{
			while (s_DestroyQueue.Count > 0)
			{
				Object[] queue = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in queue) Destroy(o, true);
			}
			if (s_PendingLevel != null)
			{
				string level = s_PendingLevel;
				s_PendingLevel = null;
				foreach (GameObject go in s_Objects.ToArray())
					if (go.transform.m_Parent == null && !go.m_DontDestroy) Destroy(go, true);
				Application.s_LoadedLevelName = level;
				if (!s_Levels.Contains(level)) s_Levels.Add(level);
				// The index passed is the level's position in s_Levels, which grows in load order
				// unless filled beforehand, whereas Unity passes the scene's build index.
				Broadcast("OnLevelWasLoaded", s_Levels.IndexOf(level));
			}
		}

		internal static void Quit()
		{
			Broadcast("OnApplicationQuit");
		}

		internal static void Destroy(Object obj, bool now)
		{
			if (!obj) return;
			if (!now) { if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj); return; }
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.m_Children.ToArray()) Destroy(child.gameObject, true);
				foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
				go.m_Destroyed = true;
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				s_Objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				// Destroying a Transform is silently ignored, whereas Unity also refuses but logs
				// an error.
				if (comp is Transform) return;
				DestroyComponent(comp);
				comp.m_GameObject.m_Components.Remove(comp);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b.m_Awake && c.m_GameObject.IsLive())
			{
				if (b.m_Enabled && c.m_GameObject.m_Active) Send(b, "OnDisable");
				Send(b, "OnDestroy");
			}
			if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
			c.m_Destroyed = true;
		}

		internal static Object Clone(Object original, Transform parent)
		{
			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component) srcGo = ((Component)original).m_GameObject;
			if (srcGo == null)
			{
				Object copy = original.ShallowCopy();
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			// The parent argument is never used, so the copy always starts at the root, whereas
			// Unity's Instantiate with a parent places the clone under it.
			GameObject root = CloneTree(srcGo, null, map, made);
			root.m_Name = srcGo.m_Name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			foreach (GameObject go in made)
				if (go.m_Active) foreach (Component c in go.m_Components.ToArray()) Awaken(c);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> made)
		{
			GameObject go = new GameObject(src.m_Name);
			go.tag = src.tag;
			go.m_Active = src.m_Active;
			map[src] = go;
			map[src.transform] = go.transform;
			made.Add(go);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			if (parent != null) go.transform.SetParentLocal(parent);
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType());
				nc.m_GameObject = go;
				go.m_Components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.m_Children) CloneTree(child.gameObject, go.transform, map, made);
			return go;
		}

		internal static void FillSerialized(object o)
		{
			FillSerialized(o, 0);
		}

		static bool IsPlainSerializable(Type t)
		{
			return t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null;
		}

		static void FillSerialized(object o, int depth)
		{
			if (depth > 7) return;
			for (Type t = o.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					Type ft = f.FieldType;
					object v = f.GetValue(o);
					if (v == null)
					{
						if (ft == typeof(string)) v = "";
						else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
						else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
						else if (IsPlainSerializable(ft)) v = Activator.CreateInstance(ft);
						f.SetValue(o, v);
					}
					if (v is Array && IsPlainSerializable(ft.GetElementType()))
					{
						Array a = (Array)v;
						for (int i = 0; i < a.Length; i++)
						{
							if (a.GetValue(i) == null) a.SetValue(Activator.CreateInstance(ft.GetElementType()), i);
							FillSerialized(a.GetValue(i), depth + 1);
						}
					}
					else if (v != null && IsPlainSerializable(ft)) FillSerialized(v, depth + 1);
				}
			}
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					// Fields of types outside this assembly are copied only when public, so
					// private fields that Unity would serialize keep their defaults in the clone,
					// unlike Unity's Instantiate.
					if (!engine && !f.IsPublic) continue;
					if (engine && (f.Name == "m_Awake" || f.Name == "m_Started" || f.Name == "m_Coroutines")) continue;
					f.SetValue(dst, Map(f.GetValue(src), map));
				}
			}
		}

		static object Map(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			object mapped;
			if (map.TryGetValue(value, out mapped)) return mapped;
			Type t = value.GetType();
			if (value is Array)
			{
				Array a = (Array)((Array)value).Clone();
				if (a.Rank == 1) for (int i = 0; i < a.Length; i++) a.SetValue(Map(a.GetValue(i), map), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object o in (IList)value) list.Add(Map(o, map));
				return list;
			}
			if (t.IsClass && !(value is Object) && !(value is string) && t.IsSerializable && !(value is Delegate) && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly) f.SetValue(copy, Map(f.GetValue(value), map));
				return copy;
			}
			return value;
		}
	}
}
