using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using QS.BaseParameters;

namespace Insider.Tools.Logo
{
	/// <summary>
	/// Хранилище файлов логотипов через S3-совместимый API.
	/// </summary>
	/// <remarks>
	/// Бакет, ключ доступа и параметры подключения берутся из параметров
	/// базы Инсайдера: <c>S3ServiceUrl</c>, <c>S3LogoBucket</c>,
	/// <c>S3AccessKey</c>, <c>S3SecretKey</c>.
	/// <para>
	/// Каждый запрос открывает и корректно закрывает собственное соединение
	/// (HTTP-клиент создаётся и закрывается внутри метода).
	/// </para>
	/// </remarks>
	public class LogoStorage
	{
		private readonly ParametersService parametersService;

		/// <param name="parametersService">
		/// Сервис параметров базы Инсайдера.
		/// </param>
		public LogoStorage(ParametersService parametersService)
		{
			this.parametersService = parametersService ?? throw new ArgumentNullException(nameof(parametersService));
		}

		/// <summary>
		/// Загружает логотип в хранилище и возвращает его строковый идентификатор (ключ объекта).
		/// </summary>
		public async Task<string> UploadAsync(Stream content, string contentType, CancellationToken cancellationToken = default)
		{
			// Format "N" gives 32 hex digits with no hyphens. Each upload gets a fresh key, so an
			// existing logo is never overwritten and the caller must keep the returned id.
			string logoId = Guid.NewGuid().ToString("N");
			string bucket;
			using(var client = CreateClient(out bucket)) {
				await client.PutObjectAsync(new PutObjectRequest {
					BucketName = bucket,
					Key = logoId,
					InputStream = content,
					ContentType = contentType
				}, cancellationToken);
			}
			return logoId;
		}

		/// <summary>
		/// Загружает логотип из хранилища.
		/// </summary>
		/// <returns>Содержимое файла или <c>null</c>, если идентификатор пуст или объект не найден.</returns>
		public async Task<byte[]> DownloadAsync(string logoId, CancellationToken cancellationToken = default)
		{
			// A null or empty id returns before any parameters are read or storage is contacted.
			if(string.IsNullOrEmpty(logoId))
				return null;
			string bucket;
			using(var client = CreateClient(out bucket)) {
				try {
					using(var response = await client.GetObjectAsync(bucket, logoId, cancellationToken))
					using(var memory = new MemoryStream()) {
						// The body must be fully copied before the response is disposed, which
						// closes its stream.
						await response.ResponseStream.CopyToAsync(memory);
						return memory.ToArray();
					}
				} catch (AmazonS3Exception e) when (e.StatusCode == HttpStatusCode.NotFound) {
					return null;
				}
			}
		}

		/// <summary>
		/// Удаляет логотип из хранилища. Отсутствие объекта не считается ошибкой.
		/// </summary>
		public async Task DeleteAsync(string logoId, CancellationToken cancellationToken = default)
		{
			if(string.IsNullOrEmpty(logoId))
				return;
			string bucket;
			using(var client = CreateClient(out bucket)) {
				await client.DeleteObjectAsync(bucket, logoId, cancellationToken);
			}
		}

		/// <summary>
		/// Создаёт клиента S3 по текущим параметрам базы Инсайдера.
		/// Вызывающий код обязан закрыть клиента (<c>using</c>), чтобы закрыть соединение.
		/// </summary>
		private AmazonS3Client CreateClient(out string bucket)
		{
			// Parameters are reloaded on every call, so changed storage settings apply without a
			// restart, at the cost of a database read per request.
			parametersService.ReloadParameters();
			Dictionary<string, string> all = parametersService.All;
			string Get(string name)
			{
				// A missing key leaves value null, so a missing parameter and a blank one both end
				// in the same exception, before any client is created.
				all.TryGetValue(name, out string value);
				if(string.IsNullOrWhiteSpace(value))
					throw new InvalidOperationException($"В параметрах базы Инсайдера не задан параметр \"{name}\".");
				return value.Trim();
			}
			string serviceUrl = Get("S3ServiceUrl");
			bucket = Get("S3LogoBucket");
			string accessKey = Get("S3AccessKey");
			string secretKey = Get("S3SecretKey");

			// Path style puts the bucket in the URL path instead of the host name.
			var config = new AmazonS3Config {
				ServiceURL = serviceUrl,
				ForcePathStyle = true
			};
			return new AmazonS3Client(accessKey, secretKey, config);
		}
	}
}
