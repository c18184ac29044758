// Stand-in for the game engine (UnityEngine): Camera (orthographic mapping between screen, viewport and world; no rendering) and Screen.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed size; Unity's Screen reports the real display and has no setter for width or
		/// height.
		/// </summary>
		static int s_Width = 720;
		static int s_Height = 1280;

		// Settable here so the host or a test can stand for another phone.
		public static int width { get { return s_Width; } set { s_Width = value; } }
		public static int height { get { return s_Height; } set { s_Height = value; } }
		public static int sleepTimeout { get; set; }
	}

	public class Camera : Behaviour
	{
		public Camera()
		{
			// New cameras start orthographic here and all mappings below stay orthographic; in
			// Unity a new camera is perspective.
			orthographic = true;
			orthographicSize = 5f;
			rect = new Rect(0f, 0f, 1f, 1f);
			clearFlags = CameraClearFlags.Skybox;
			cullingMask = -1;
			nearClipPlane = 0.3f;
		}

		static List<Camera> Live()
		{
			var list = new List<Camera>();
			foreach (Camera c in Object.FindObjectsOfType<Camera>())
				if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
			return list;
		}

		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main
		{
			get
			{
				List<Camera> all = Live();
				foreach (Camera c in all)
					if (c.gameObject.tag == "MainCamera") return c;
				// This fallback is the stub's own; Unity's Camera.main gives null when no enabled
				// camera is tagged MainCamera.
				return all.Count > 0 ? all[0] : null;
			}
		}

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; }
		public Rect rect { get; set; }
		public CameraClearFlags clearFlags { get; set; }
		public int cullingMask { get; set; }
		public float nearClipPlane { get; set; }

		public Rect pixelRect
		{
			get
			{
				Rect r = rect;
				return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
			}
		}

		public float aspect
		{
			get
			{
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f,
				p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
		}

		// z of the viewport point is the distance in front of the camera.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfH = orthographicSize;
			float halfW = halfH * aspect;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			float halfH = orthographicSize;
			float halfW = halfH * aspect;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(halfW != 0f ? local.x / (2f * halfW) + 0.5f : 0.5f,
				halfH != 0f ? local.y / (2f * halfH) + 0.5f : 0.5f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, transform.rotation * Vector3.forward);
		}
	}
}
