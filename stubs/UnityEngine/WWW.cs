// Stand-in for Unity's WWW and WWWForm: a real HTTP request (a form-urlencoded POST with a form) that completes
// before the constructor returns, so runs repeat. The setting WWW_REDIRECT=http://host:port replaces the scheme and
// host of every URL, so no run reaches a host that the code names.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(20) };

		public readonly string url;
		public readonly bool isDone = true;
		public string error { get; private set; }
		public string text { get; private set; }
		public byte[] bytes { get; private set; }

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			text = string.Empty;
			bytes = new byte[0];
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
				if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
				using (HttpResponseMessage response = client.Send(request))
				{
					bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					text = System.Text.Encoding.UTF8.GetString(bytes);
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		static string Redirect(string url)
		{
			string to = Environment.GetEnvironmentVariable("WWW_REDIRECT");
			if (string.IsNullOrEmpty(to)) return url;
			return to.TrimEnd('/') + new Uri(url).PathAndQuery;
		}

		// the size comes from the PNG header; what is not a PNG gives Unity's 8x8 "?" texture
		public Texture2D texture
		{
			get
			{
				bool png = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
				Texture2D t = new Texture2D(png ? BigEndian(16) : 8, png ? BigEndian(20) : 8);
				t.name = new Uri(url).AbsolutePath;
				return t;
			}
		}

		int BigEndian(int at) { return (bytes[at] << 24) | (bytes[at + 1] << 16) | (bytes[at + 2] << 8) | bytes[at + 3]; }

		public void Dispose() { }
	}
}
