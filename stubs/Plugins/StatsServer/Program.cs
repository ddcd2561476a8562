/*
 * Stand-in for the stats server that ZStat posts each level's statistics to. It listens on this
 * machine only (localhost, port 8765 unless --port N is given), takes any POST, prints the posted
 * form's fields one a line (url-encoded, plus any query fields), and answers "OK". Stop it with
 * Ctrl+C.
 *   dotnet run --project stubs/Plugins/StatsServer -- [--port 8765]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

public static class Program
{
	public static int Main(string[] args)
	{
		int port = 8765;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--port")
			{
				port = int.Parse(args[i + 1]);
			}
		}

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://localhost:" + port + "/");
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		try
		{
			listener.Start();
		}
		catch (HttpListenerException e)
		{
			Console.Error.WriteLine("Stats server: cannot listen on port " + port + ": " + e.Message);
			return 1;
		}
		Console.WriteLine("Stats server listening on http://localhost:" + port + "/");
		Console.Out.Flush();

		int received = 0;
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			HttpListenerRequest request = context.Request;
			List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
			AddUrlEncoded(fields, request.Url.Query.TrimStart('?'));

			string body = string.Empty;
			if (request.HasEntityBody)
			{
				Encoding encoding = request.ContentEncoding ?? Encoding.UTF8;
				using (StreamReader reader = new StreamReader(request.InputStream, encoding))
				{
					body = reader.ReadToEnd();
				}
			}
			AddUrlEncoded(fields, body);

			received++;
			Console.WriteLine("Stats post #" + received + ": " + request.HttpMethod + " " + request.Url.AbsolutePath + " (" + fields.Count + " fields)");
			foreach (KeyValuePair<string, string> field in fields)
			{
				Console.WriteLine("  " + field.Key + " = " + field.Value);
			}
			Console.Out.Flush();

			byte[] reply = Encoding.UTF8.GetBytes("OK");
			context.Response.StatusCode = 200;
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = reply.Length;
			context.Response.OutputStream.Write(reply, 0, reply.Length);
			context.Response.Close();
		}
	}

	private static void AddUrlEncoded(List<KeyValuePair<string, string>> fields, string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		foreach (string pair in text.Split('&'))
		{
			if (pair.Length == 0)
			{
				continue;
			}
			int eq = pair.IndexOf('=');
			string key = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
			fields.Add(new KeyValuePair<string, string>(WebUtility.UrlDecode(key), WebUtility.UrlDecode(value)));
		}
	}
}
