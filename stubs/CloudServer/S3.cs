// Stand-in for the company's S3 object storage: path-style /{bucket}/{key}; each object is a file under s3/ of the data folder.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace CloudServer
{
	public static class S3
	{
		public static async Task HandleAsync(HttpContext context, DataFolder data)
		{
			var request = context.Request;
			var response = context.Response;
			string path = request.Path.Value.TrimStart('/');
			if(path.IndexOf('/') <= 0) {
				response.StatusCode = 400;
				return;
			}
			string file = data.File(Path.Combine("s3", path));
			switch(request.Method) {
				case "PUT":
					byte[] body = await ReadBodyAsync(request);
					Directory.CreateDirectory(Path.GetDirectoryName(file));
					await File.WriteAllBytesAsync(file, body);
					response.Headers.ETag = "\"" + Convert.ToHexStringLower(MD5.HashData(body)) + "\"";
					return;
				case "GET":
				case "HEAD":
					if(!File.Exists(file)) {
						response.StatusCode = 404;
						response.ContentType = "application/xml";
						if(request.Method == "GET")
							await response.WriteAsync("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Error><Code>NoSuchKey</Code><Message>The specified key does not exist.</Message></Error>");
						return;
					}
					byte[] content = await File.ReadAllBytesAsync(file);
					// The type is always octet-stream and no ETag is sent here; S3 returns the
					// type stored at PUT and the object's ETag.
					response.ContentType = "application/octet-stream";
					response.ContentLength = content.Length;
					if(request.Method == "GET")
						await response.Body.WriteAsync(content);
					return;
				case "DELETE":
					File.Delete(file);
					response.StatusCode = 204;
					return;
			}
			response.StatusCode = 405;
		}

		/// <summary>The object's bytes; an aws-chunked body (signed or unsigned, with or without trailers) is taken out of its chunks.</summary>
		private static async Task<byte[]> ReadBodyAsync(HttpRequest request)
		{
			var memory = new MemoryStream();
			await request.Body.CopyToAsync(memory);
			byte[] raw = memory.ToArray();
			// Chunk signatures and the content hash go unchecked here; S3 refuses a body that
			// fails them.
			string sha = request.Headers["x-amz-content-sha256"];
			if(!(sha ?? "").StartsWith("STREAMING-") && !request.Headers.ContentEncoding.ToString().Contains("aws-chunked"))
				return raw;
			var result = new MemoryStream();
			int position = 0;
			while(true) {
				int end = position + raw.AsSpan(position).IndexOf("\r\n"u8);
				int size = Convert.ToInt32(Encoding.ASCII.GetString(raw, position, end - position).Split(';')[0], 16);
				if(size == 0)
					return result.ToArray();
				result.Write(raw, end + 2, size);
				position = end + 2 + size + 2;
			}
		}
	}
}
