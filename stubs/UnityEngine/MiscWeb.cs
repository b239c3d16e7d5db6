// Stand-in for UnityEngine.WWWForm and WWW: form fields, sent as a real url-encoded HTTP POST.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		// The body: name=value pairs, url-encoded, joined with '&'.
		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var f in fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	// A POST of a form; a coroutine that yields it waits until the answer (or the failure) is in.
	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		public string url { get; }
		public string text { get; private set; } = "";
		public string error { get; private set; }
		public bool isDone => task.IsCompleted;
		public override bool keepWaiting => !isDone;

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			var content = new ByteArrayContent(form.data);
			content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
			task = Run(client.PostAsync(url, content));
		}

		async Task Run(Task<HttpResponseMessage> send)
		{
			try
			{
				using (var r = await send.ConfigureAwait(false))
				{
					text = await r.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			}
			catch (Exception e) { error = e.GetBaseException().Message; }
		}
	}
}
