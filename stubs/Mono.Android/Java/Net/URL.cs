// Stand-in for Java's java.net.URL, URLConnection and HttpURLConnection: real HTTP through .NET's HttpClient.
// As on Android, DoOutput turns a GET into a POST.
using System.IO;
using System.Net.Http;

namespace Java.Net
{
	public class URL : Java.Lang.Object
	{
		readonly System.Uri _uri;

		public URL (string spec) { _uri = new System.Uri (spec); }

		public URLConnection OpenConnection () { return new HttpURLConnection (_uri); }
	}

	public abstract class URLConnection : Java.Lang.Object
	{
		public bool DoInput { get; set; } = true;
		public bool DoOutput { get; set; }
		public abstract void Connect ();
		public abstract Stream InputStream { get; }
	}

	public class HttpURLConnection : URLConnection
	{
		static readonly HttpClient Client = new HttpClient ();
		readonly System.Uri _uri;
		HttpResponseMessage _response;

		internal HttpURLConnection (System.Uri uri) { _uri = uri; }

		public string RequestMethod { get; set; } = "GET";

		public override void Connect ()
		{
			if (_response == null)
				_response = Client.Send (new HttpRequestMessage (new HttpMethod (DoOutput && RequestMethod == "GET" ? "POST" : RequestMethod), _uri), HttpCompletionOption.ResponseHeadersRead);
		}

		public override Stream InputStream {
			get {
				Connect ();
				// An error status throws HttpRequestException here, whereas Android throws
				// Java.IO.FileNotFoundException for a status of 400 or more.
				return _response.EnsureSuccessStatusCode ().Content.ReadAsStream ();
			}
		}

		public override void Dispose () { _response?.Dispose (); }
	}
}
