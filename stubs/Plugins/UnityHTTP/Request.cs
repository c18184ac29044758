// Stand-in for the UnityHTTP library (HTTP.Request / HTTP.Response): real HTTP with System.Net.Http.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class Response
	{
		public byte[] bytes;

		public string Text
		{
			get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); }
		}
	}

	public class Request
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly string method;
		readonly string uri;
		readonly byte[] bytes;
		public Response response;

		public Request(string method, string uri)
		{
			this.method = method.ToUpperInvariant();
			this.uri = uri;
		}

		public Request(string method, string uri, WWWForm form) : this(method, uri)
		{
			bytes = form != null ? form.data : null;
		}

		public void Send(Action<Request> callback)
		{
			Task.Run(async () =>
			{
				try
				{
					HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), Application.RewriteUrl(uri));
					if (bytes != null)
					{
						msg.Content = new ByteArrayContent(bytes);
						msg.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
					}
					using (HttpResponseMessage reply = await s_Client.SendAsync(msg).ConfigureAwait(false))
					{
						Response r = new Response();
						r.bytes = await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						response = r;
					}
				}
				catch (Exception)
				{
					// No connection: the response stays null, as the callers expect.
					response = null;
				}
				EngineLoop.Post(() =>
				{
					if (callback != null)
						callback(this);
				});
			});
		}
	}
}
