/*
 * Stand-in for the stats server that ZStat posts each level's statistics to. It listens on this
 * machine only (localhost, port 8765 unless --port N is given), takes any POST, prints the posted
 * form's fields one a line (url-encoded or multipart form data, plus any query fields), and answers
 * "OK". Stop it with Ctrl+C or --count N (stop after N posts).
 *   dotnet run --project stubs/Plugins/StatsServer -- [--port 8765] [--count N]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

public static class Program
{
	public static int Main(string[] args)
	{
		int port = 8765;
		int count = 0;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--port")
			{
				port = int.Parse(args[i + 1]);
			}
			else if (args[i] == "--count")
			{
				count = int.Parse(args[i + 1]);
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
		while (count <= 0 || received < count)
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
			string contentType = request.ContentType ?? string.Empty;
			if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
			{
				AddMultipart(fields, body, contentType);
			}
			else
			{
				AddUrlEncoded(fields, body);
			}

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
		listener.Stop();
		return 0;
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

	private static void AddMultipart(List<KeyValuePair<string, string>> fields, string body, string contentType)
	{
		Match boundaryMatch = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
		if (!boundaryMatch.Success)
		{
			return;
		}
		string boundary = "--" + boundaryMatch.Groups[1].Value;
		foreach (string part in body.Split(new[] { boundary }, StringSplitOptions.None))
		{
			int headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
			if (headerEnd < 0)
			{
				continue;
			}
			string headers = part.Substring(0, headerEnd);
			Match name = Regex.Match(headers, "name=\"([^\"]*)\"", RegexOptions.IgnoreCase);
			if (!name.Success)
			{
				continue;
			}
			string value = part.Substring(headerEnd + 4);
			if (value.EndsWith("\r\n", StringComparison.Ordinal))
			{
				value = value.Substring(0, value.Length - 2);
			}
			fields.Add(new KeyValuePair<string, string>(name.Groups[1].Value, value));
		}
	}
}
