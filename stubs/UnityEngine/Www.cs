// Stand-in for the game engine (UnityEngine): WWW does a real HTTP GET (GAME_SERVER_URL rewrite), WWWForm builds a urlencoded body.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable, IYieldWait
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		bool m_IsDone;
		string m_Error;
		byte[] m_Bytes;
		Texture2D m_Texture;
		AssetBundle m_AssetBundle;

		public string url { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			string target = Application.RewriteUrl(url);
			Task.Run(() => Fetch(target));
		}

		async Task Fetch(string target)
		{
			byte[] body = null;
			string error = null;
			try
			{
				using (HttpResponseMessage reply = await s_Client.GetAsync(target, m_Cancel.Token))
				{
					body = await reply.Content.ReadAsByteArrayAsync();
					if (!reply.IsSuccessStatusCode)
					{
						error = string.Format("{0} {1}", (int)reply.StatusCode, reply.ReasonPhrase);
					}
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			if (m_Cancel.IsCancellationRequested)
			{
				return;
			}
			// The result shows on the main thread, as the engine's request does.
			EngineLoop.Post(() =>
			{
				m_Bytes = body ?? new byte[0];
				m_Error = error;
				m_IsDone = true;
			});
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			// Version ignored and no caching in this stub, unlike Unity, which reuses a cached
			// bundle.
			return new WWW(url);
		}

		public bool isDone { get { return m_IsDone; } }

		/// <summary>
		/// Only 0 or 1 here, unlike Unity's partial progress.
		/// </summary>
		public float progress { get { return m_IsDone ? 1f : 0f; } }

		public string error { get { return m_Error; } }

		public Texture2D texture
		{
			get
			{
				if (!m_IsDone || m_Error != null)
				{
					return null;
				}
				if (m_Texture == null)
				{
					// A blank 2×2 texture here, unlike Unity, which decodes the downloaded image.
					m_Texture = new Texture2D(2, 2);
				}
				return m_Texture;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!m_IsDone || m_Error != null)
				{
					return null;
				}
				if (m_AssetBundle == null)
				{
					m_AssetBundle = new AssetBundle(url, m_Bytes);
				}
				return m_AssetBundle;
			}
		}

		bool IYieldWait.KeepWaiting { get { return !m_IsDone; } }

		public void Dispose()
		{
			if (!m_IsDone)
			{
				m_Cancel.Cancel();
			}
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < m_Fields.Count; i++)
				{
					if (i > 0)
					{
						sb.Append('&');
					}
					sb.Append(WebUtility.UrlEncode(m_Fields[i].Key)).Append('=').Append(WebUtility.UrlEncode(m_Fields[i].Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
