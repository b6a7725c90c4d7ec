// Stand-in for the licence server: listens on 127.0.0.1 and refuses every request (401), so no licence is ever given.
using System;
using System.Configuration;
using System.Net;

namespace LicenseServerStandIn
{
	static class Program
	{
		// The port is the first argument, or the setting "Port" in LicenseServer.exe.config.
		static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Port"];
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("Licence server stand-in on port " + port + ": every request is refused.");
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " -> 401");
				context.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
				context.Response.Close();
			}
		}
	}
}
