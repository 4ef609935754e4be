// Stands in for the Unity engine: mouse, touch and key input, fed by the host through Engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly bool[] s_Held = new bool[3], s_Prev = new bool[3];
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>();
		static Vector3 s_Mouse, s_PrevMouse;
		// A second finger on the screen, for two-finger gestures.
		static bool s_Second, s_PrevSecond;
		static Vector3 s_SecondPos, s_PrevSecondPos;
		static readonly LocationService s_Location = new LocationService();

		public static Vector3 mousePosition { get { return s_Mouse; } }
		public static LocationService location { get { return s_Location; } }

		public static bool GetMouseButton(int button) { return s_Held[button]; }
		public static bool GetMouseButtonDown(int button) { return s_Held[button] && !s_Prev[button]; }
		public static bool GetMouseButtonUp(int button) { return !s_Held[button] && s_Prev[button]; }

		public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key) && !s_PrevKeys.Contains(key); }

		// By name, as "space" or "escape".
		public static bool GetKeyDown(string name)
		{
			// The name is matched against KeyCode's own names, ignoring case, so a Unity name with
			// a space such as "left shift" gives false here, and a numeric string parses as that
			// enum value.
			KeyCode key;
			return System.Enum.TryParse(name, true, out key) && GetKeyDown(key);
		}

		// "Fire1" is the left mouse button, "Fire2" the right one.
		public static bool GetButton(string name) { return GetMouseButton(name == "Fire2" ? 1 : 0); }
		/// <summary>
		/// Any name other than "Fire2" reads the left button here, whereas Unity raises an error
		/// for a button missing from its input settings.
		/// </summary>
		public static bool GetButtonUp(string name) { return GetMouseButtonUp(name == "Fire2" ? 1 : 0); }

		// The left mouse button is also finger 0; the second finger is finger 1.
		public static Touch[] touches
		{
			get
			{
				List<Touch> list = new List<Touch>();
				if (s_Held[0] || s_Prev[0]) list.Add(Finger(s_Held[0], s_Prev[0], s_Mouse, s_PrevMouse));
				if (s_Second || s_PrevSecond) list.Add(Finger(s_Second, s_PrevSecond, s_SecondPos, s_PrevSecondPos));
				return list.ToArray();
			}
		}

		static Touch Finger(bool held, bool prev, Vector3 pos, Vector3 prevPos)
		{
			Touch t = new Touch();
			t.position = pos;
			t.deltaPosition = pos - prevPos;
			t.deltaTime = Time.deltaTime;
			// tapCount is always 1 here, whereas Unity counts quick successive taps.
			t.tapCount = 1;
			t.phase = !prev ? TouchPhase.Began : !held ? TouchPhase.Ended : pos != prevPos ? TouchPhase.Moved : TouchPhase.Stationary;
			return t;
		}

		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		internal static void NewFrame()
		{
			System.Array.Copy(s_Held, s_Prev, 3);
			s_PrevMouse = s_Mouse;
			s_PrevSecond = s_Second;
			s_PrevSecondPos = s_SecondPos;
			s_PrevKeys.Clear();
			s_PrevKeys.UnionWith(s_Keys);
		}

		internal static void SetMouse(int button, bool down, Vector2 pos)
		{
			s_Held[button] = down;
			s_Mouse = pos;
		}

		internal static void SetSecond(bool down, Vector2 pos)
		{
			s_Second = down;
			s_SecondPos = pos;
		}

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down) s_Keys.Add(key);
			else s_Keys.Remove(key);
		}

		internal static void Reset()
		{
			NewFrame();
			s_Held[0] = s_Held[1] = s_Held[2] = s_Second = false;
			s_Keys.Clear();
			NewFrame();
			s_Mouse = s_PrevMouse = Vector3.zero;
		}
	}
}
