// Stand-in for the company's cloud servers: sessions over gRPC, e-mail sender tokens, e-mail, error reports and update releases over JSON, S3 objects on a second port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using CloudServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

// Settings (command line `--CLOUD_PORT 5180` or environment): the main port serves gRPC and JSON over HTTP/2
// without TLS; S3 is served over HTTP/1.1 on its own port; state lives in the data folder.
var builder = WebApplication.CreateBuilder(args);
int port = builder.Configuration.GetValue("CLOUD_PORT", 5180);
int s3Port = builder.Configuration.GetValue("CLOUD_S3_PORT", 5181);
var data = new DataFolder(builder.Configuration["CLOUD_DATA"] ?? "cloud-data");
builder.Services.AddSingleton(data);
builder.Services.AddGrpc();
builder.WebHost.ConfigureKestrel(k => {
	k.Listen(IPAddress.Loopback, port, o => o.Protocols = HttpProtocols.Http2);
	k.Listen(IPAddress.Loopback, s3Port, o => o.Protocols = HttpProtocols.Http1);
});
var app = builder.Build();
app.MapWhen(c => c.Connection.LocalPort == s3Port, s3 => s3.Run(c => S3.HandleAsync(c, data)));
app.Use(async (context, next) => {
	try {
		await next(context);
	}
	catch(Exception e) {
		context.Response.StatusCode = 500;
		await context.Response.WriteAsJsonAsync(new { message = e.Message });
	}
});
app.MapGrpcService<Sessions>();

const string Tokens = "email-tokens.json";
IResult TokenNotFound(int id) => Results.NotFound(new { message = $"Токен {id} не найден." });
app.MapGet("/api/products/{productId:int}/email-tokens", (int productId) =>
	data.Read<List<StoredToken>>(Tokens).Where(t => t.ProductId == productId).Select(t => t.Answer));
app.MapPost("/api/products/{productId:int}/email-tokens", (int productId, SenderBody body) => data.Change<List<StoredToken>, object>(Tokens, tokens => {
	var token = new StoredToken(tokens.Select(t => t.Id).DefaultIfEmpty().Max() + 1, productId,
		Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(), body.SenderName);
	tokens.Add(token);
	return token.Answer;
}));
app.MapPut("/api/email-tokens/{id:int}", (int id, SenderBody body) => data.Change<List<StoredToken>, IResult>(Tokens, tokens => {
	int i = tokens.FindIndex(t => t.Id == id);
	if(i < 0)
		return TokenNotFound(id);
	tokens[i] = tokens[i] with { SenderName = body.SenderName };
	return Results.Ok(tokens[i].Answer);
}));
app.MapDelete("/api/email-tokens/{id:int}", (int id) => data.Change<List<StoredToken>, IResult>(Tokens, tokens =>
	tokens.RemoveAll(t => t.Id == id) > 0 ? Results.NoContent() : TokenNotFound(id)));

app.MapPost("/api/email/send", (JsonElement message) => {
	data.Append("emails.jsonl", message);
	return Results.Ok(new { accepted = true });
});
app.MapPost("/api/error-reports", (JsonElement report) => {
	data.Append("error-reports.jsonl", report);
	return Results.Ok(new { accepted = true });
});
app.MapGet("/api/releases", (string product, string channel, string version) => {
	string Text(JsonElement r, string name) => r.TryGetProperty(name, out var v) ? v.GetString() : null;
	var asked = Version.Parse(version);
	return data.Read<List<JsonElement>>("releases.json")
		.Where(r => String.Equals(Text(r, "product"), product, StringComparison.OrdinalIgnoreCase)
			&& String.Equals(Text(r, "channel"), channel, StringComparison.OrdinalIgnoreCase)
			&& Version.Parse(Text(r, "version")) > asked)
		.OrderByDescending(r => Version.Parse(Text(r, "version")));
});
app.Run();

record SenderBody(string SenderName);

record StoredToken(int Id, int ProductId, string Token, string SenderName)
{
	public object Answer => new { Id, Token, SenderName };
}

namespace CloudServer
{
	/// <summary>The data folder: JSON files read and written whole under one lock, and JSON-lines files appended to.</summary>
	public class DataFolder
	{
		private static readonly JsonSerializerOptions Web = new JsonSerializerOptions(JsonSerializerDefaults.Web) { WriteIndented = true };

		public DataFolder(string path)
		{
			Path = System.IO.Path.GetFullPath(path);
			Directory.CreateDirectory(Path);
		}

		public string Path { get; }

		public string File(string name) => System.IO.Path.Combine(Path, name);

		public T Read<T>(string name) where T : new()
		{
			lock(this)
				return System.IO.File.Exists(File(name)) ? JsonSerializer.Deserialize<T>(System.IO.File.ReadAllText(File(name)), Web) : new T();
		}

		public R Change<T, R>(string name, Func<T, R> change) where T : new()
		{
			lock(this) {
				var value = Read<T>(name);
				var result = change(value);
				System.IO.File.WriteAllText(File(name), JsonSerializer.Serialize(value, Web));
				return result;
			}
		}

		public void Append(string name, JsonElement item)
		{
			lock(this)
				System.IO.File.AppendAllText(File(name), JsonSerializer.Serialize(item) + "\n");
		}
	}
}
