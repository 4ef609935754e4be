// Stands in for the Unity engine: a web request, done for real with System.Net.Http.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();
		readonly Task m_Task;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		AssetBundle m_Bundle;
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			m_Task = Fetch(url, postData, headers);
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Task.IsCompleted; } }
		/// <summary>
		/// Progress stays 0 until the request completes and then jumps to 1, unlike Unity, which
		/// reports the download as it goes.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone ? m_Bytes : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get { return m_Headers; } }

		// The bundle's contents cannot be read here: a downloaded bundle is named after its file and holds no assets but a sound's (AssetBundle).
		public AssetBundle assetBundle
		{
			get
			{
				if (m_Bundle == null && isDone && m_Error == null) m_Bundle = new AssetBundle { name = Path.GetFileName(new Uri(url).AbsolutePath).Split('.')[0] };
				return m_Bundle;
			}
		}

		// The requests on their way.
		internal static int s_Pending;

		async Task Fetch(string url, byte[] postData, Hashtable headers)
		{
			System.Threading.Interlocked.Increment(ref s_Pending);
			try
			{
				if (url.StartsWith("file://"))
				{
					m_Bytes = await File.ReadAllBytesAsync(new Uri(url).LocalPath);
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (DictionaryEntry h in headers)
						if (!request.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value?.ToString()) && request.Content != null)
						{
							request.Content.Headers.Remove(h.Key.ToString());
							request.Content.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value?.ToString());
						}
				HttpResponseMessage response = await s_Client.SendAsync(request);
				foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
					m_Headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
					m_Headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				m_Headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
				m_Bytes = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
			finally
			{
				System.Threading.Interlocked.Decrement(ref s_Pending);
			}
		}

		/// <summary>
		/// Does nothing here, so the fetch keeps running, unlike Unity, which aborts the request.
		/// </summary>
		public void Dispose() { }
	}
}
