// Stand-in for the game engine (UnityEngine.SceneManagement): scenes are built by builders the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal int m_BuildIndex;

		public string name { get { return "Scene" + m_BuildIndex; } }
	}

	public static class SceneManager
	{
		static readonly Dictionary<int, Action> s_Builders = new Dictionary<int, Action>();
		static int s_Pending = -1;
		static int s_Active;

		/// <summary>Stand-in only: the code that builds scene buildIndex (its objects and their wiring).</summary>
		public static void SetSceneBuilder(int buildIndex, Action build)
		{
			s_Builders[buildIndex] = build;
		}

		/// <summary>At the end of the frame every object is destroyed (OnDisable/OnDestroy) and the scene's builder runs.</summary>
		public static void LoadScene(int sceneBuildIndex)
		{
			s_Pending = sceneBuildIndex;
		}

		public static Scene GetActiveScene()
		{
			return new Scene { m_BuildIndex = s_Active };
		}

		internal static void ApplyPending()
		{
			if (s_Pending < 0)
				return;
			int index = s_Pending;
			s_Pending = -1;
			Action build;
			if (!s_Builders.TryGetValue(index, out build))
			{
				Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			EngineLoop.DestroyAll();
			s_Active = index;
			try
			{
				build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		internal static void ResetState()
		{
			s_Pending = -1;
			s_Active = 0;
		}
	}
}
