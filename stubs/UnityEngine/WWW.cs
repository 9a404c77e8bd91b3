// Stand-in for the Unity engine's WWW: a real HTTP request (or a file:// read), started when the
// object is made. Until it is done the frame loop waits for it, so game time does not run out a
// request's timeout. "STATUS" in responseHeaders holds the status line; error is set only when
// no response came.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Each request runs on a thread-pool task from construction and stays in a shared in-flight
	/// list until its task ends, which the frame loop checks through InFlight and WaitForRequests;
	/// no result is visible before the task completes.
	/// </summary>
	public class WWW : IDisposable
	{
		private static readonly HttpClient _client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };
		private static readonly List<WWW> _inFlight = new List<WWW>();

		private readonly Task _task;
		private byte[] _bytes = new byte[0];
		private string _error;
		private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
		private readonly bool _post;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			_post = postData != null;
			lock (_inFlight) _inFlight.Add(this);
			_task = Task.Run(() => Fetch(url, postData, headers));
		}

		public string url { get; private set; }

		public bool isDone { get { return _task.IsCompleted; } }

		/// <summary>
		/// Progress only jumps from 0 to 1 in this stub, unlike Unity, which reports fractional
		/// download progress.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }

		public float uploadProgress { get { return isDone || !_post ? 1f : 0f; } }

		public string error { get { return isDone ? _error : null; } }

		public byte[] bytes { get { return isDone ? _bytes : new byte[0]; } }

		public string text { get { return isDone ? Encoding.UTF8.GetString(_bytes) : string.Empty; } }

		public Dictionary<string, string> responseHeaders
		{
			get { return isDone ? _headers : new Dictionary<string, string>(); }
		}

		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				return t;
			}
		}

		public void Dispose() { }

		private async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file://"))
				{
					_bytes = File.ReadAllBytes(new Uri(url).LocalPath);
					_headers["STATUS"] = "HTTP/1.1 200 OK";
					return;
				}
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
				}
				foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
				{
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
					{
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				using (HttpResponseMessage response = await _client.SendAsync(request))
				{
					_bytes = await response.Content.ReadAsByteArrayAsync();
					_headers["STATUS"] = string.Format("HTTP/{0} {1} {2}", response.Version, (int)response.StatusCode, response.ReasonPhrase);
					foreach (var h in response.Headers.Concat(response.Content.Headers))
					{
						_headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
				}
			}
			catch (Exception e)
			{
				_error = e.GetBaseException().Message;
			}
			finally
			{
				lock (_inFlight) _inFlight.Remove(this);
			}
		}

		internal static bool InFlight { get { lock (_inFlight) return _inFlight.Count > 0; } }

		/// <summary>Blocks (real time) until the started requests are answered.</summary>
		internal static void WaitForRequests()
		{
			Task[] tasks;
			lock (_inFlight) tasks = _inFlight.Select(w => w._task).ToArray();
			if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(35));
		}

		internal static void CancelAll() { lock (_inFlight) _inFlight.Clear(); }
	}
}
