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
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly object s_Lock = new object();
		static List<Touch> s_Touches = new List<Touch>();
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

		public static int touchCount { get { lock (s_Lock) return s_Touches.Count; } }

		public static Touch GetTouch(int index)
		{
			lock (s_Lock) return s_Touches[index];
		}

		public static Touch[] touches { get { lock (s_Lock) return s_Touches.ToArray(); } }

		public static bool GetKeyDown(KeyCode key) { lock (s_Lock) return s_KeysDown.Contains(key); }


		// ---- stand-in-only hooks (host console device and tests) ----

		// The touches the next frame sees. After each frame Began/Moved become Stationary and
		// Ended/Canceled are removed, as on a device.
		public static void SetTouches(params Touch[] touches)
		{
			lock (s_Lock) s_Touches = new List<Touch>(touches);
		}

		// The key reads as pressed (GetKeyDown) during the next frame only.
		public static void SetKeyDown(KeyCode key)
		{
			lock (s_Lock) s_KeysDown.Add(key);
		}

		// Called by EngineLoop.Frame at the end of every frame.
		internal static void EndFrame()
		{
			lock (s_Lock)
			{
				s_KeysDown.Clear();
				var list = new List<Touch>();
				foreach (Touch t in s_Touches)
				{
					if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
					Touch n = t;
					n.phase = TouchPhase.Stationary;
					list.Add(n);
				}
				s_Touches = list;
			}
		}

		// Forgets every touch and key (EngineLoop.Reset).
		internal static void Reset()
		{
			lock (s_Lock)
			{
				s_Touches = new List<Touch>();
				s_KeysDown.Clear();
			}
		}
	}
}
