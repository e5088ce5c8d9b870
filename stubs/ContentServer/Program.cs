// Stand-in for the content pipeline server CMSLoader and CMSLoaderRuntime talk to (CMSLoader.SERVER_URL).
//
// Start: dotnet run --project stubs/ContentServer -- PORT FOLDER   (listens on http://127.0.0.1:PORT/ only)
// FOLDER holds the same files as Assets/Resources/CMS, named without the ".txt":
//   Content.json        {"en_GB": {key: text}}     GET /content/get?id=...   (POST /content/add writes it)
//   ContentSheets.json  {name: [worksheet, ...]}   GET /content/sheets?id=...
//   NAME.json (any other .json file) is one config sheet; GET /config/get?id=... answers {"NAME": rows, ...},
//   e.g. Config.json, Levels.json and Achievements.json give {"Achievements": ..., "Config": ..., "Levels": ...}.
// A missing file is served as an empty object. The id is required; the folder holds one content and one config set.
// POST /content/add takes a form-urlencoded body: key, text and language (default en_GB); it sets
// content[language][key] = text, saves Content.json and answers with the whole content.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;

public static class Program
{
	private const string CONTENT_FILE = "Content.json";
	private const string SHEETS_FILE = "ContentSheets.json";
	private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	private static string _folder;

	public static int Main(string[] args)
	{
		int port;
		if (args.Length != 2 || !int.TryParse(args[0], out port))
		{
			System.Console.Error.WriteLine("usage: ContentServer PORT FOLDER");
			return 2;
		}
		_folder = Path.GetFullPath(args[1]);
		Directory.CreateDirectory(_folder);
		string prefix = "http://127.0.0.1:" + port + "/";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		System.Console.WriteLine("listening on " + prefix);
		while (true)
		{
			// One request at a time, so reads and the saving of added entries never overlap.
			HttpListenerContext context = listener.GetContext();
			int status = 200;
			string answer;
			try
			{
				answer = Answer(context.Request, ref status);
			}
			catch (Exception e)
			{
				status = 500;
				answer = e.Message;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			context.Response.StatusCode = status;
			context.Response.ContentType = (status == 200 ? "application/json" : "text/plain") + "; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
			System.Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + status);
		}
	}

	private static string Answer(HttpListenerRequest request, ref int status)
	{
		string path = request.Url.AbsolutePath;
		if (path == "/content/add" && request.HttpMethod == "POST")
		{
			return AddEntry(request, ref status);
		}
		if (request.HttpMethod != "GET" || (path != "/content/get" && path != "/content/sheets" && path != "/config/get"))
		{
			status = 404;
			return "no such call: " + request.HttpMethod + " " + path;
		}
		if (string.IsNullOrEmpty(request.QueryString["id"]))
		{
			status = 400;
			return "missing id";
		}
		if (path != "/config/get")
		{
			return ReadFile(path == "/content/get" ? CONTENT_FILE : SHEETS_FILE);
		}
		JsonObject config = new JsonObject();
		foreach (string file in Directory.GetFiles(_folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
		{
			string name = Path.GetFileName(file);
			if (name != CONTENT_FILE && name != SHEETS_FILE)
			{
				config[Path.GetFileNameWithoutExtension(name)] = JsonNode.Parse(File.ReadAllText(file));
			}
		}
		return config.ToJsonString(_jsonOptions);
	}

	private static string AddEntry(HttpListenerRequest request, ref int status)
	{
		string body;
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
		{
			body = reader.ReadToEnd();
		}
		NameValueCollection form = HttpUtility.ParseQueryString(body);
		string key = form["key"];
		string text = form["text"];
		string language = form["language"] ?? "en_GB";
		if (string.IsNullOrEmpty(key) || text == null)
		{
			status = 400;
			return "the form needs the fields key and text (and optionally language)";
		}
		JsonObject content = JsonNode.Parse(ReadFile(CONTENT_FILE)).AsObject();
		if (!(content[language] is JsonObject))
		{
			content[language] = new JsonObject();
		}
		content[language][key] = text;
		string json = content.ToJsonString(_jsonOptions);
		File.WriteAllText(Path.Combine(_folder, CONTENT_FILE), json + "\n", new UTF8Encoding(false));
		return json;
	}

	private static string ReadFile(string name)
	{
		string file = Path.Combine(_folder, name);
		return File.Exists(file) ? File.ReadAllText(file) : "{}";
	}
}
