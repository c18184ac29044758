// Stand-in for the game engine (UnityEngine): Input, Touch and TouchPhase, fed by the host or a test through the stand-in-only Set* hooks.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		static readonly object s_Lock = new object();
		static List<Touch> s_Touches = new List<Touch>();
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		static Vector3 s_MousePosition;
		static bool s_MouseHeld, s_MouseDown, s_MouseUp;

		public static int touchCount { get { lock (s_Lock) return s_Touches.Count; } }

		public static Touch GetTouch(int index)
		{
			lock (s_Lock) return s_Touches[index];
		}

		public static Touch[] touches { get { lock (s_Lock) return s_Touches.ToArray(); } }

		public static bool GetKeyDown(KeyCode key) { lock (s_Lock) return s_KeysDown.Contains(key); }
		public static bool GetKey(KeyCode key) { lock (s_Lock) return s_KeysDown.Contains(key); }

		public static Vector3 mousePosition { get { lock (s_Lock) return s_MousePosition; } }
		public static bool GetMouseButton(int button) { lock (s_Lock) return button == 0 && s_MouseHeld; }
		public static bool GetMouseButtonDown(int button) { lock (s_Lock) return button == 0 && s_MouseDown; }
		public static bool GetMouseButtonUp(int button) { lock (s_Lock) return button == 0 && s_MouseUp; }

		// ---- stand-in-only hooks (host console device and tests) ----

		// The touches the next frame sees. A touch without a delta gets the move from the same finger's
		// last position. After each frame Began/Moved become Stationary and Ended/Canceled are removed,
		// as on a device.
		public static void SetTouches(params Touch[] touches)
		{
			lock (s_Lock)
			{
				var list = new List<Touch>();
				foreach (Touch t in touches ?? new Touch[0])
				{
					Touch n = t;
					if (n.deltaPosition == Vector2.zero)
					{
						foreach (Touch old in s_Touches)
							if (old.fingerId == n.fingerId) n.deltaPosition = n.position - old.position;
					}
					if (n.tapCount == 0) n.tapCount = 1;
					list.Add(n);
				}
				s_Touches = list;
			}
		}

		public static void ClearTouches()
		{
			lock (s_Lock) s_Touches = new List<Touch>();
		}

		// The key reads as pressed (GetKeyDown/GetKey) during the next frame only.
		public static void SetKeyDown(KeyCode key)
		{
			lock (s_Lock) s_KeysDown.Add(key);
		}

		// Moves the mouse and holds or releases the left button; the change of the button reads as
		// GetMouseButtonDown/Up(0) during the next frame.
		public static void SetMouse(Vector3 pos, bool down)
		{
			lock (s_Lock)
			{
				s_MousePosition = pos;
				if (down && !s_MouseHeld) s_MouseDown = true;
				if (!down && s_MouseHeld) s_MouseUp = true;
				s_MouseHeld = down;
			}
		}

		// Called by EngineLoop.Frame at the end of every frame.
		internal static void EndFrame()
		{
			lock (s_Lock)
			{
				s_KeysDown.Clear();
				s_MouseDown = false;
				s_MouseUp = false;
				var list = new List<Touch>();
				foreach (Touch t in s_Touches)
				{
					if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
					Touch n = t;
					n.phase = TouchPhase.Stationary;
					n.deltaPosition = Vector2.zero;
					list.Add(n);
				}
				s_Touches = list;
			}
		}

		// Forgets every touch, key and button (EngineLoop.Reset).
		internal static void Reset()
		{
			lock (s_Lock)
			{
				s_Touches = new List<Touch>();
				s_KeysDown.Clear();
				s_MousePosition = Vector3.zero;
				s_MouseHeld = s_MouseDown = s_MouseUp = false;
			}
		}
	}
}
