// Stand-in for the game's servers: the launch server at POST /lh, the ticket renewal server at
// POST /identifier/toast/refresh, and the server that holds the asset bundles (GET, the files of a
// folder).
using Microsoft.Extensions.FileProviders;
using System.Buffers.Binary;
using System.Text;
using System.Text.Json;
using System.Web;

public static class Server
{
	/// <summary>
	/// Server &lt;port&gt; [folder of the asset bundles]; logs each request.
	/// </summary>
	public static void Main(string[] args)
	{
		WebApplication app = Start(int.Parse(args[0]), args.Length > 1 ? args[1] : null, true);
		Console.WriteLine("Listening on " + app.Urls.First());
		app.WaitForShutdown();
	}

	/// <summary>
	/// Starts on 127.0.0.1 at port, or at a free port for 0; app.Urls gives the address.
	/// </summary>
	public static WebApplication Start(int port, string files = null, bool log = false)
	{
		WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
		if (!log)
			builder.Logging.ClearProviders();
		builder.WebHost.UseUrls("http://127.0.0.1:" + port);
		WebApplication app = builder.Build();
		if (files != null)
			app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.GetFullPath(files)), ServeUnknownFileTypes = true });
		Dictionary<string, JsonElement> games = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "launching.json")));

		app.MapPost("/lh", async (HttpRequest request) =>
		{
			MemoryStream body = new MemoryStream();
			await request.Body.CopyToAsync(body);
			return Results.Bytes(Launching(body.ToArray(), games), "application/octet-stream");
		});
		int renewals = 0;
		app.MapPost("/identifier/toast/refresh", async (HttpRequest request) =>
		{
			IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
			string[] values = new[] { "memberno", "gameid", "accesstoken", "webidentifier" }.Select(name => form[name].ToString()).ToArray();
			if (values.Any(string.IsNullOrEmpty))
				return Results.Text("memberno, gameid, accesstoken and webidentifier are required", statusCode: 400);
			int renewal = Interlocked.Increment(ref renewals);
			return Results.Json(new { accessToken = values[2].Split('~')[0] + "~" + renewal, webTicket = values[3].Split('~')[0] + "~" + renewal });
		});
		app.Start();
		return app;
	}

	/// <summary>
	/// Reads the request as the SDK's LaunchingMessage writes it (transaction id, query) and
	/// answers in its layout: transaction id, code, JSON. A body it cannot read gets code 1.
	/// </summary>
	static byte[] Launching(byte[] body, Dictionary<string, JsonElement> games)
	{
		long transactionId = 0;
		int code = 0;
		string json = "";
		try
		{
			transactionId = BinaryPrimitives.ReadInt64BigEndian(body);
			string query = Encoding.UTF8.GetString(body, 12, BinaryPrimitives.ReadInt32BigEndian(body.AsSpan(8)));
			string gameNo = HttpUtility.ParseQueryString(query.Substring(query.IndexOf('?') + 1))["gameNo"] ?? "";
			json = games.TryGetValue(gameNo, out JsonElement infos) ? infos.GetRawText()
				: JsonSerializer.Serialize(new { errorCode = 4004, errorMessage = "No launching info for game " + gameNo });
		}
		catch (ArgumentException)
		{
			code = 1;
		}

		byte[] jsonBytes = Encoding.UTF8.GetBytes(json);
		byte[] answer = new byte[16 + jsonBytes.Length];
		BinaryPrimitives.WriteInt64BigEndian(answer, transactionId);
		BinaryPrimitives.WriteInt32BigEndian(answer.AsSpan(8), code);
		BinaryPrimitives.WriteInt32BigEndian(answer.AsSpan(12), jsonBytes.Length);
		jsonBytes.CopyTo(answer, 16);
		return answer;
	}
}
