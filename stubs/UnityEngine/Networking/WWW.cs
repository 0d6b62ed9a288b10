// Stand-in for UnityEngine.WWW and WWWForm (and the UnityEngine.Networking namespace, which src imports but uses
// nothing from): only the members the game calls. Requests are real: file:// URLs are read from disk, http(s) goes
// through HttpClient off the main thread (5 s timeout); the result shows (isDone, text, bytes, error) on the next
// frame after it is in. With no network, a request to an outside host ends in an error, as on a phone offline.
// The setting WEB_SERVERS_FOLDER names a folder that answers for outside web servers: while the phone has a network, a
// request to http(s)://HOST/PATH is answered with the file HOST/PATH under it, if there is one (stubs/web holds one).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
}

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			Fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		private static readonly List<WWW> pending = new List<WWW>();

		private readonly string method;
		private readonly Task<KeyValuePair<byte[], string>> request;
		private readonly CancellationTokenSource cancel = new CancellationTokenSource();
		private byte[] data = new byte[0];

		static WWW()
		{
			StubEngine.UpdateStep += Publish;
			StubEngine.Resetting += () => pending.Clear();
		}

		/// <summary>A GET request.</summary>
		public WWW(string url) : this(url, null)
		{
		}

		/// <summary>A POST of the form's fields (application/x-www-form-urlencoded); a GET without a form.</summary>
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			method = form == null ? "GET" : "POST";
			string served = ServedFile(url);
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				request = Task.FromResult(ReadFile(Uri.UnescapeDataString(url.Substring("file://".Length))));
			else if (served != null)
				request = Task.FromResult(ReadFile(served));
			else
			{
				CancellationToken token = cancel.Token;
				request = Task.Run(() => Fetch(url, form, token));
			}
			pending.Add(this);
		}

		public string url { get; private set; }

		public bool isDone { get; private set; }

		/// <summary>null on success, else what went wrong (for an HTTP error status: "404 Not Found").</summary>
		public string error { get; private set; }

		public byte[] bytes
		{
			get { return data; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(data); }
		}

		/// <summary>A new texture made from the downloaded bytes.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D result = new Texture2D(2, 2);
				result.LoadImage(data);
				return result;
			}
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public void Dispose()
		{
			cancel.Cancel();
			pending.Remove(this);
		}

		/// <summary>Form-encodes text for a URL (a space becomes '+').</summary>
		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		private static KeyValuePair<byte[], string> ReadFile(string path)
		{
			try
			{
				return new KeyValuePair<byte[], string>(File.ReadAllBytes(path), null);
			}
			catch (Exception e)
			{
				return new KeyValuePair<byte[], string>(new byte[0], "Cannot read " + path + ": " + e.Message);
			}
		}

		// The file under WEB_SERVERS_FOLDER that answers for the URL, or null.
		private static string ServedFile(string url)
		{
			string folder = Environment.GetEnvironmentVariable("WEB_SERVERS_FOLDER");
			Uri uri;
			if (string.IsNullOrEmpty(folder) || Application.internetReachability == NetworkReachability.NotReachable
			    || !Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
				return null;
			string path = Path.Combine(folder, uri.Host + Uri.UnescapeDataString(uri.AbsolutePath));
			return File.Exists(path) ? path : null;
		}

		private static async Task<KeyValuePair<byte[], string>> Fetch(string url, WWWForm form, CancellationToken token)
		{
			try
			{
				HttpResponseMessage response = form == null
					? await client.GetAsync(url, token).ConfigureAwait(false)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.Fields), token).ConfigureAwait(false);
				byte[] body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
				string failure = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
				return new KeyValuePair<byte[], string>(body, failure);
			}
			catch (Exception e)
			{
				return new KeyValuePair<byte[], string>(new byte[0], e.Message);
			}
		}

		/// <summary>Each frame (main thread): requests whose answer is in become done.</summary>
		private static void Publish()
		{
			for (int i = 0; i < pending.Count;)
			{
				WWW www = pending[i];
				if (!www.request.IsCompleted)
				{
					i++;
					continue;
				}
				pending.RemoveAt(i);
				www.data = www.request.Result.Key;
				www.error = www.request.Result.Value;
				www.isDone = true;
				Debug.Log("[www] " + www.method + " " + www.url + (www.error == null ? " ok, " + www.data.Length + " bytes" : " error: " + www.error));
			}
		}
	}
}
