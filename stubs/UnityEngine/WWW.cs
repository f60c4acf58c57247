// Stands in for the Unity engine: WWW (real HTTP on a background task: GET, or POST of bytes, with
// headers) and AssetBundle (whose assets are the ones Resources gives). A request's answer is
// taken in at the start of the next frame (Engine.Step waits for it), so whatever waits on it goes on then,
// deterministically.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };

		readonly Task<Answer> m_Task;
		bool m_Done;
		Answer m_Answer;

		sealed class Answer
		{
			public byte[] Bytes = new byte[0];
			public string Error;
			public Dictionary<string, string> Headers = new Dictionary<string, string>();
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				m_Task = Send(Request(url, postData, headers));
			}
			catch (Exception e)
			{
				m_Task = Task.FromResult(new Answer { Error = e.Message });
			}
			Engine.AddRequest(this);
		}

		static HttpRequestMessage Request(string url, byte[] postData, Dictionary<string, string> headers)
		{
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
			{
				foreach (var kv in headers)
				{
					if (request.Content != null && kv.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						request.Content.Headers.Remove(kv.Key);
						request.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
					}
					else request.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
				}
			}
			return request;
		}

		static async Task<Answer> Send(HttpRequestMessage request)
		{
			Answer answer = new Answer();
			try
			{
				using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
				{
					answer.Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					foreach (var h in response.Headers) answer.Headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in response.Content.Headers) answer.Headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					answer.Headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
					if (!response.IsSuccessStatusCode) answer.Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				answer.Error = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
			}
			return answer;
		}

		// waits for the answer (Engine.Step, at the start of the frame after the request)
		internal void Complete()
		{
			if (m_Done) return;
			m_Answer = m_Task.GetAwaiter().GetResult();
			m_Done = true;
		}

		/// <summary>
		/// Unity sets isDone when the download ends; this stub sets it only when Complete runs.
		/// </summary>
		public bool isDone { get { return m_Done; } }
		public string error { get { return m_Done ? m_Answer.Error : null; } }

		public string text
		{
			get
			{
				if (!m_Done) return "";
				byte[] b = m_Answer.Bytes;
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return m_Done ? m_Answer.Headers : new Dictionary<string, string>(); }
		}

		public void Dispose() { }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

	public sealed class AssetBundle : Object
	{
		/// <summary>
		/// This stub ignores the bundle and loads by name through Resources; Unity's
		/// AssetBundle.Load reads from the bundle itself.
		/// </summary>
		public Object Load(string name) { return Resources.Load(name); }

		/// <summary>
		/// Does nothing in this stub, while Unity unloads the bundle and, with true, its loaded
		/// objects too.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
