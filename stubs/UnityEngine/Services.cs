// Stand-in for the game engine (UnityEngine): device services (handheld, system info, keyboard, social), attributes and UnityAction.
using System;

namespace UnityEngine
{
	public enum AndroidActivityIndicatorStyle
	{
		Small = 2,
	}

	public static class Handheld
	{
		/// <summary>
		/// These bodies are empty: no activity indicator shows and Vibrate does nothing, whereas
		/// Unity drives the device's indicator and vibration on handheld platforms.
		/// </summary>
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
		{
		}

		public static void StartActivityIndicator()
		{
		}

		public static void Vibrate()
		{
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return Environment.MachineName; } }

		public static string graphicsDeviceName { get { return "Null Device"; } }

		public static int graphicsMemorySize { get { return 0; } }

		/// <summary>
		/// Gives the core count and process architecture rather than the processor's name, which is
		/// what Unity returns.
		/// </summary>
		public static string processorType { get { return Environment.ProcessorCount + " x " + System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture; } }

		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0,
	}

	/// <summary>Holds the text; no keyboard shows, so visible stays false until something sets it.</summary>
	public class TouchScreenKeyboard
	{
		public static bool visible { get; set; }

		public string text { get; set; }

		public bool done { get; set; }

		public bool active { get; set; }

		TouchScreenKeyboard(string text)
		{
			this.text = text;
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			s_Open = new TouchScreenKeyboard(text) { active = true };
			visible = true;
			return s_Open;
		}

		static TouchScreenKeyboard s_Open;

		/// <summary>Stand-in only (the host's console device and tests): types into the open keyboard and presses Done.</summary>
		public static bool Type(string text)
		{
			TouchScreenKeyboard k = s_Open;
			if (k == null)
				return false;
			s_Open = null;
			k.text = text;
			k.active = false;
			k.done = true;
			visible = false;
			return true;
		}
	}

	/// <summary>No platform is signed in: scores and achievements fail, lists come back empty.</summary>
	public static class Social
	{
		class LocalUser : SocialPlatforms.ILocalUser
		{
			public string id { get { return "0"; } }

			public bool authenticated { get { return false; } }
		}

		static readonly SocialPlatforms.ILocalUser s_LocalUser = new LocalUser();

		public static SocialPlatforms.ILocalUser localUser { get { return s_LocalUser; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}

		public static void LoadAchievements(Action<SocialPlatforms.IAchievement[]> callback)
		{
			if (callback != null)
			{
				callback(new SocialPlatforms.IAchievement[0]);
			}
		}

		public static void ShowAchievementsUI()
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public readonly string menuItem;

		public ContextMenu(string itemName)
		{
			menuItem = itemName;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
	}

	public interface IAchievement
	{
		string id { get; set; }

		double percentCompleted { get; set; }

		bool completed { get; }

		DateTime lastReportedDate { get; }
	}
}
