// Stand-in for the game engine (UnityEngine): audio components and clips hold their values; nothing is heard.
namespace UnityEngine
{
	public enum AudioDataLoadState
	{
		Unloaded = 0,
		Loaded = 2,
		Failed = 3,
	}

	public class AudioClip : Object
	{
		readonly float m_Length;
		AudioDataLoadState m_LoadState = AudioDataLoadState.Loaded;

		internal AudioClip(string name, float length = 1f)
		{
			this.name = name;
			m_Length = length;
		}

		public float length { get { return m_Length; } }

		public AudioDataLoadState loadState { get { return m_LoadState; } }

		public bool LoadAudioData()
		{
			m_LoadState = AudioDataLoadState.Loaded;
			return true;
		}
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_PlayStart;

		public AudioClip clip { get; set; }

		public bool loop { get; set; }

		public float volume { get; set; } = 1f;

		/// <summary>True from Play until the clip's length has passed (or for ever when looping), or until Stop.</summary>
		public bool isPlaying
		{
			get
			{
				if (!m_Playing || clip == null)
				{
					return false;
				}
				return loop || Time.unscaledTime - m_PlayStart < clip.length;
			}
		}

		public void Play()
		{
			m_Playing = clip != null;
			m_PlayStart = Time.unscaledTime;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
