// Part of the stand-in for the Unity engine: WWW and WWWForm over real HTTP (System.Net.Http); a coroutine yielding a WWW waits until it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		internal HttpContent Content() { return new FormUrlEncodedContent(fields); }
	}

	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task task;
		byte[] result = new byte[0];
		string err;
		public string url { get; private set; }

		public WWW(string url) : this(url, (HttpContent)null) { }
		public WWW(string url, WWWForm form) : this(url, form.Content()) { }
		WWW(string url, HttpContent post)
		{
			this.url = url;
			task = Fetch(post);
		}
		async Task Fetch(HttpContent post)
		{
			try
			{
				HttpResponseMessage r = post == null ? await client.GetAsync(url).ConfigureAwait(false) : await client.PostAsync(url, post).ConfigureAwait(false);
				result = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception e) { err = e.InnerException != null ? e.InnerException.Message : e.Message; }
		}
		// Not done when first asked; from then on it waits (at most 30 s) for the reply, so game time never outruns a
		// request: the reply of a quick server arrives in the next frame, as in a player running in real time.
		bool asked;
		public bool isDone { get { if (asked) task.Wait(TimeSpan.FromSeconds(30)); asked = true; return task.IsCompleted; } }
		public string error { get { return task.IsCompleted ? err : null; } }
		public string text { get { return task.IsCompleted ? Encoding.UTF8.GetString(result) : ""; } }
	}
}
