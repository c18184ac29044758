// Stand-in for the publisher's phone SDK and ads plug-in (Java, reached through AndroidJavaObject/AndroidJavaClass).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// Answers the Java methods the game calls as the phone would: the answers come back on the next frame by
// SendMessage to the named GameObject (AlvaraManager). Ids are made once per data folder and kept in a file there.
public static class PublisherSdk
{
	// Stand-in only (tests): when set, the next payByGoogle succeeds with this order id (then it is cleared);
	// otherwise every payment answers PayFailed (unpaid).
	public static string PayResult;

	// Stand-in only (tests): the local pushes asked for and not cancelled, as {title, message, seconds}.
	public static readonly List<string[]> LocalPushes = new List<string[]>();

	const string Callback = "AlvaraManager";
	const string StateFile = "publisher-sdk.txt";

	// The SDK account logged in now (guest or Facebook), null after logout.
	static string s_CurrentUser;

	[ModuleInitializer]
	internal static void Install()
	{
		AndroidJavaObject.Dispatcher = Dispatch;
	}

	static object Dispatch(string javaClass, string method, object[] args)
	{
		args = args ?? new object[0];
		switch (method)
		{
			// com.unity3d.player.UnityPlayer and its activity (ClubPanel reads the visible screen frame)
			case "currentActivity":
				return new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
			case "mUnityPlayer":
				return new AndroidJavaObject("com.unity3d.player.UnityPlayer");
			case "getView":
				return new AndroidJavaObject("android.view.View");
			case "getWindowVisibleDisplayFrame":
				// No on-screen keyboard here: the visible frame is the whole screen.
				return null;
			case "height":
				return Screen.height;

			// account
			// A login (or a bind) first tells the game which kind of account it is, then answers.
			case "visitorLogin":
				s_CurrentUser = Kept("guest", NewUserId);
				Answer(Callback, "SetLoginType", "visitor");
				Answer(Callback, "LoginSuccess", UserJson(s_CurrentUser));
				return null;
			case "loginByFacebook":
				s_CurrentUser = Kept("facebook_user", NewUserId);
				Answer(Callback, "SetLoginType", "facebook");
				Answer(Callback, "LoginSuccess", UserJson(s_CurrentUser));
				return null;
			case "bindFacebookAccount":
			{
				string current = s_CurrentUser ?? Kept("guest", NewUserId);
				string owner = Kept("facebook_user", () => current);
				// A Facebook account already bound to another account answers that account's id.
				Answer(Callback, "SetLoginType", "facebook");
				Answer(Callback, "BindingSuccess", UserJson(owner));
				return null;
			}
			case "requestFacebookAPI":
			{
				string api = Arg(args, 0);
				string cb = Arg(args, 1);
				string reply;
				if (api.StartsWith("me?fields=id", StringComparison.Ordinal))
					reply = "{\"id\":\"" + Kept("facebook_id", () => Digits(15)) + "\"}";
				else
					reply = "{\"data\":[]}";
				Answer(Callback, cb, reply);
				return null;
			}
			case "logout":
				s_CurrentUser = null;
				Answer(Callback, Arg(args, 0), "");
				return null;
			case "showAnnouncement":
				Answer(Callback, "AnnouncentClosed", "");
				return null;

			// billing
			case "getGooglePrice":
				return "[]";
			case "payByGoogle":
				if (PayResult != null)
				{
					string order = PayResult;
					PayResult = null;
					Answer(Callback, "iOSSuccessIAP", order);
				}
				else
				{
					Answer(Callback, "PayFailed", "unpaid");
				}
				return null;

			// device
			case "GetAndroidid":
				return Kept("android_id", () => Hex(8));
			case "GetImei":
				return Kept("imei", () => Digits(15));
			case "localPush":
				LocalPushes.Add(new string[] { Arg(args, 0), Arg(args, 1), Arg(args, 2) });
				return null;
			case "cancelLocalPush":
				LocalPushes.Clear();
				return null;

			// ads plug-in: InitMedia(activity, token, channel, version, callbackObject), requestMedia(activity),
			// IsMediaPrepared(activity, callbackObject), showMedia(activity)
			case "InitMedia":
			case "requestMedia":
				return null;
			case "IsMediaPrepared":
				Answer(Arg(args, 1), "onIsMediaPrepared", "true");
				return null;
			case "showMedia":
				// The rewarded ad counts as watched to the end.
				Answer(Callback, "onMediaIncentived", "incentived");
				return null;
		}
		return null;
	}

	static string Arg(object[] args, int i)
	{
		return i < args.Length && args[i] != null ? args[i].ToString() : "";
	}

	// Calls the method by name on the named GameObject on the next frame, as UnitySendMessage does.
	static void Answer(string objectName, string method, string arg)
	{
		if (string.IsNullOrEmpty(objectName) || string.IsNullOrEmpty(method))
			return;
		EngineLoop.Post(() =>
		{
			GameObject go = GameObject.Find(objectName);
			if (go != null)
				go.SendMessage(method, arg);
		});
	}

	static string UserJson(string userId)
	{
		string key = Kept("sgkey_" + userId, () => Hex(16));
		return "{\"userid\":\"" + userId + "\",\"user_sgkey\":\"" + key + "\"}";
	}

	static string NewUserId()
	{
		return Digits(10);
	}

	static string Digits(int n)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append((char)('1' + RandomNumberGenerator.GetInt32(9)));
		while (sb.Length < n)
			sb.Append((char)('0' + RandomNumberGenerator.GetInt32(10)));
		return sb.ToString();
	}

	static string Hex(int bytes)
	{
		return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
	}

	// The value kept under that name in the data folder, made (and kept) the first time.
	static string Kept(string name, Func<string> make)
	{
		string path = Path.Combine(Application.persistentDataPath, StateFile);
		Dictionary<string, string> values = new Dictionary<string, string>();
		if (File.Exists(path))
		{
			foreach (string line in File.ReadAllLines(path))
			{
				int eq = line.IndexOf('=');
				if (eq > 0)
					values[line.Substring(0, eq)] = line.Substring(eq + 1);
			}
		}
		string value;
		if (values.TryGetValue(name, out value))
			return value;
		value = make();
		values[name] = value;
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, string> pair in values)
			lines.Add(pair.Key + "=" + pair.Value);
		File.WriteAllLines(path, lines);
		return value;
	}
}
