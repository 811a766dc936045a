using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using bririlin.unity.io;
using Xunit;

public class HttpObjectTests
{
	[Fact]
	public void ConnectReturnsBodyAfterOkMarkAndThrowsWithoutIt()
	{
		GameDriver.Play("quit");	// the application whose UI thread HttpObject runs on
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint) probe.LocalEndpoint).Port;
		probe.Stop();
		string url = "http://127.0.0.1:" + port + "/";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		Task server = Task.Run(() => {
			foreach (string body in new string[] { "OK\nhello", "NG\n5\nbad request", "OK\n" }) {
				HttpListenerContext c = listener.GetContext();
				byte[] b = Encoding.UTF8.GetBytes(body + (body == "OK\n" ? c.Request.RawUrl : ""));
				c.Response.OutputStream.Write(b, 0, b.Length);
				c.Response.Close();
			}
		});
		try {
			HttpObject http = new HttpObject();
			Assert.Equal("hello", Encoding.UTF8.GetString(http.Connect(url + "a", Encoding.UTF8.GetBytes("x=1"), true)));
			Assert.ThrowsAny<Exception>(() => http.Connect(url + "b", null, true));
			// the NULLGWDOCOMO marker is taken out of the URL before it is sent
			Task<byte[]> marked = Task.Run(() => http.Connect(url + "cNULLGWDOCOMO", null, true));
			Assert.True(marked.Wait(10000), "Connect did not return");
			Assert.StartsWith("/c?", Encoding.UTF8.GetString(marked.Result));
			server.Wait(5000);
		} finally {
			listener.Stop();
		}
	}
}
