// Stand-in for Unity's UnityEngine.WWW: a real HTTP request with .NET HttpClient
// (GET, or POST of the given bytes), polled through isDone / error / bytes as HttpObject does.
namespace UnityEngine
{
	using System.Net.Http;
	using System.Threading;
	using System.Threading.Tasks;

	public class WWW : System.IDisposable
	{
		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, byte[] postData)
		{
			this.cancel_ = new CancellationTokenSource();
			this.task_ = this.Fetch(url, postData, this.cancel_.Token);
		}

		public bool isDone
		{
			get { return this.task_.IsCompleted; }
		}

		// null when the request succeeded
		public string error
		{
			get { return this.task_.IsCompleted ? this.error_ : null; }
		}

		public byte[] bytes
		{
			get { return this.task_.IsCompleted ? this.bytes_ : new byte[0]; }
		}

		public void Dispose()
		{
			this.cancel_.Cancel();
		}

		private async Task Fetch(string url, byte[] postData, CancellationToken token)
		{
			try
			{
				HttpResponseMessage res;
				if (postData == null)
				{
					res = await client_.GetAsync(url, token);
				}
				else
				{
					ByteArrayContent content = new ByteArrayContent(postData);
					content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
					res = await client_.PostAsync(url, content, token);
				}
				this.bytes_ = await res.Content.ReadAsByteArrayAsync(token);
				if (!res.IsSuccessStatusCode)
				{
					this.error_ = (int) res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (System.Exception e)
			{
				this.error_ = e.Message;
			}
		}

		private static readonly HttpClient client_ = new HttpClient();
		private readonly CancellationTokenSource cancel_;
		private readonly Task task_;
		private string error_;
		private byte[] bytes_ = new byte[0];
	}
}
