// Stands in for the Unity engine: the host side, running the player loop frame by frame and feeding input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal sealed class Invocation
		{
			public MonoBehaviour m_Owner;
			public string m_Method;
			public float m_Time, m_Rate;
		}

		internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly Queue<Action> s_InputSteps = new Queue<Action>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		static string s_PendingLevel;
		static bool s_PendingAdditive;
		static AsyncOperation s_PendingOp;
		static bool s_InEndOfFrame;

		// The project's script execution order (a project setting): in a frame, scripts of a later order start after the others.
		public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

		static int Order(MonoBehaviour mb)
		{
			int order;
			return ExecutionOrder.TryGetValue(mb.GetType(), out order) ? order : 0;
		}

		// Seconds that one frame lasts.
		public static float FrameTime { get; set; } = 1f / 30f;
		// Called with the scene name when Application.LoadLevel(Async) loads a scene: the host builds its objects.
		public static Action<string> SceneLoader { get; set; }
		// The application has quit (Application.Quit, then the end of the frame; or Engine.Quit): frames no longer run.
		public static bool HasQuit { get; private set; }
		internal static bool s_QuitAsked;

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n && !HasQuit; i++) RunFrame();
		}

		static void RunFrame()
		{
			Time.Advance(FrameTime);
			Input.NewFrame();
			if (s_InputSteps.Count > 0) s_InputSteps.Dequeue()();
			LoadPendingLevel();
			foreach (MonoBehaviour mb in Live().OrderBy(Order))
			{
				if (mb.m_Started || !mb.isActiveAndEnabled || !mb.m_Awoken) continue;
				mb.m_Started = true;
				IEnumerator routine = Send(mb, "Start") as IEnumerator;
				if (routine != null) StartCoroutine(mb, routine, "Start");
			}
			Each("FixedUpdate");
			Triggers.Step();
			Each("Update");
			Animation.Step();
			foreach (Invocation inv in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(inv) || Time.time < inv.m_Time) continue;
				if (inv.m_Rate > 0f) inv.m_Time += inv.m_Rate;
				else s_Invokes.Remove(inv);
				MethodInfo m = FindMethod(inv.m_Owner.GetType(), inv.m_Method);
				if (m != null) Call(inv.m_Owner, m, null);
			}
			ResumeCoroutines();
			// The animations move on by the frame's time and send their events, as the engine evaluates them before LateUpdate.
			foreach (Animation animation in Object.FindObjectsOfType<Animation>()) animation.Sync();
			Each("LateUpdate");
			Each("OnGUI");
			GUILayout.EndPass();
			DestroyDue();
			s_InEndOfFrame = true;
			ResumeCoroutines();
			s_InEndOfFrame = false;
			DestroyDue();
			if (s_QuitAsked) Quit();
		}

		// Destroys every object, forgets timers, input, the frame count and the frame time.
		public static void Reset()
		{
			foreach (GameObject go in s_GameObjects.ToArray())
				if (go.transform.m_Parent == null) DestroyNow(go);
			s_GameObjects.Clear();
			s_Version++;
			s_Coroutines.Clear();
			s_Invokes.Clear();
			Animation.s_Playing.Clear();
			s_Destroys.Clear();
			s_InputSteps.Clear();
			s_PendingLevel = null;
			iPhoneKeyboard.s_Open = null;
			GUILayout.EndPass();
			HasQuit = s_QuitAsked = false;
			FrameTime = 1f / 30f;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Forget();
		}

		public static void SetScreenSize(int width, int height)
		{
			Screen.s_Width = width;
			Screen.s_Height = height;
		}

		// Input steps: each one is seen by the game in one frame, in order.
		public static void Tap(Vector2 screenPos)
		{
			Press(screenPos);
			Release(screenPos);
		}

		// Pressing again at another point drags.
		public static void Press(Vector2 screenPos) { s_InputSteps.Enqueue(() => Input.SetMouse(0, true, screenPos)); }
		public static void Release(Vector2 screenPos) { s_InputSteps.Enqueue(() => Input.SetMouse(0, false, screenPos)); }
		// Two fingers at once (a pinch): both pressed at these points, or both lifted.
		public static void Touch2(Vector2 first, Vector2 second, bool down)
		{
			s_InputSteps.Enqueue(() => { Input.SetMouse(0, down, first); Input.SetSecond(down, second); });
		}

		// Types text into the open on-screen keyboard and closes it; false when none is open.
		public static bool Type(string text)
		{
			iPhoneKeyboard keyboard = iPhoneKeyboard.s_Open;
			if (keyboard == null) return false;
			keyboard.text = text;
			keyboard.done = true;
			iPhoneKeyboard.s_Open = null;
			return true;
		}

		// Clicks the on-screen GUI control of this label ("LABEL" or "ROW/LABEL", GUILayout) in the next frame; true once one had the click.
		public static void ClickGUI(string label) { s_InputSteps.Enqueue(() => { GUILayout.s_Click = label; GUILayout.s_Clicked = false; }); }
		public static bool GUIClicked { get { return GUILayout.s_Clicked; } }

		public static void PressKey(KeyCode key) { s_InputSteps.Enqueue(() => Input.SetKey(key, true)); }
		public static void ReleaseKey(KeyCode key) { s_InputSteps.Enqueue(() => Input.SetKey(key, false)); }

		// Waits, up to the time given, until the web requests on their way have their answers.
		public static void WaitForRequests(TimeSpan limit)
		{
			DateTime end = DateTime.UtcNow + limit;
			while (WWW.s_Pending > 0 && DateTime.UtcNow < end) System.Threading.Thread.Sleep(1);
		}

		public static void Pause(bool paused) { Each("OnApplicationPause", paused); }

		public static void Quit()
		{
			Each("OnApplicationQuit");
			PlayerPrefs.Save();
			HasQuit = true;
		}

		// Bumped by every change of the scene's objects, their components, activity or parents: the live behaviours are found again.
		internal static int s_Version;
		static int s_LiveVersion = -1;
		static List<MonoBehaviour> s_Live;

		static List<MonoBehaviour> Live()
		{
			if (s_LiveVersion == s_Version) return s_Live;
			s_LiveVersion = s_Version;
			List<MonoBehaviour> list = s_Live = new List<MonoBehaviour>();
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
					if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			}
			return list;
		}

		static void Each(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in Live())
				if (FindMethod(mb.GetType(), message) != null && (!mb.m_Destroyed && mb.m_Started && mb.isActiveAndEnabled || message.StartsWith("OnApplication")))
					Send(mb, message, args);
		}

		internal static object Send(MonoBehaviour mb, string message, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), message);
			return m == null ? null : Call(mb, m, m.GetParameters().Length == 0 ? null : args);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			MethodInfo found;
			if (s_Methods.TryGetValue((type, name), out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
			s_Methods[(type, name)] = found;
			return found;
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_MethodName = name;
			c.m_Routines.Push(routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (c.m_Owner == owner && match(c)) Finish(c);
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			s_Coroutines.Remove(c);
		}

		// Runs the coroutine up to its next yield and records what it waits for.
		static void Step(Coroutine c)
		{
			while (!c.m_Done)
			{
				if (c.m_Routines.Count == 0) { Finish(c); return; }
				IEnumerator top = c.m_Routines.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (!more) { c.m_Routines.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { c.m_Routines.Push((IEnumerator)y); continue; }
				c.m_Wait = y;
				// Coroutines waiting for the same moment resume in the order they began to wait, as Unity's do.
				s_Coroutines.Remove(c);
				s_Coroutines.Add(c);
				c.m_Frame = Time.frameCount;
				c.m_YieldedAtEnd = s_InEndOfFrame;
				if (y is WaitForSeconds) c.m_WakeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
				return;
			}
		}

		static void ResumeCoroutines()
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (!c.m_Done && Ready(c)) Step(c);
		}

		static bool Ready(Coroutine c)
		{
			object w = c.m_Wait;
			bool later = Time.frameCount > c.m_Frame;
			if (w is WaitForEndOfFrame) return s_InEndOfFrame && (later || !c.m_YieldedAtEnd);
			if (s_InEndOfFrame) return false;
			if (w is WaitForSeconds) return later && Time.time >= c.m_WakeTime;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return later;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			s_Invokes.Add(new Invocation { m_Owner = owner, m_Method = method, m_Time = Time.time + time, m_Rate = rate });
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (obj != null) s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void DestroyDue()
		{
			foreach (KeyValuePair<Object, float> d in s_Destroys.ToArray())
				if (d.Value <= Time.time)
				{
					s_Destroys.Remove(d);
					DestroyNow(d.Key);
				}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			s_Version++;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
				Transform t = go.transform;
				if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
				t.m_Parent = null;
				s_GameObjects.Remove(go);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted.");
				return;
			}
			else if (obj is Component)
			{
				DestroyComponent((Component)obj);
				((Component)obj).m_GameObject.m_Components.Remove((Component)obj);
			}
			obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.m_Destroyed)
			{
				mb.Deactivate();
				s_Invokes.RemoveAll(i => i.m_Owner == mb);
				if (mb.m_Awoken) Send(mb, "OnDestroy");
			}
			c.m_Destroyed = true;
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			s_Version++;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (active && c is Animation && !c.m_Destroyed) ((Animation)c).Activated();
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				if (active) mb.Activate();
				else mb.Deactivate();
			}
			foreach (Transform t in go.transform.m_Children.ToArray())
				if (t.m_GameObject.m_Active) ActivationChanged(t.m_GameObject, active);
		}

		internal static void RequestLevel(string name, bool additive, AsyncOperation op)
		{
			s_PendingLevel = name;
			s_PendingAdditive = additive;
			s_PendingOp = op;
		}

		static void LoadPendingLevel()
		{
			// A scene loaded asynchronously waits, loaded, until its activation is allowed.
			if (s_PendingLevel == null || s_PendingOp != null && !s_PendingOp.allowSceneActivation) return;
			string name = s_PendingLevel;
			AsyncOperation op = s_PendingOp;
			s_PendingLevel = null;
			if (!s_PendingAdditive)
			{
				foreach (GameObject go in s_GameObjects.ToArray())
					if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
				Application.s_LoadedLevelName = name;
			}
			if (SceneLoader != null) SceneLoader(name);
			if (op != null) op.m_Done = true;
		}
	}
}
