/*
 * Error handlers that each search an exception and its chain of inner exceptions for one known
 * database or cloud failure. Each returns a message for the user, or null. Inner.Find walks the
 * InnerException chain from the outer exception inward, and Inner.MySql matches MySQL exceptions
 * by error code. The error number logger always returns null, so it only writes to the log and
 * leaves the exception to the handlers after it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Grpc.Core;
using MySqlConnector;
using NHibernate;
using NLog;

namespace BRAVEBEX.ErrorReporting.Handlers
{
	static class Inner
	{
		/// <summary>The exception itself or the first of its inner exceptions that is a T and matches.</summary>
		public static T Find<T>(Exception exception, Func<T, bool> match) where T : Exception
		{
			// The walk stops at the first match, so an outer exception wins over an inner one of
			// the same type; a null exception gives null.
			for(var e = exception; e != null; e = e.InnerException)
				if(e is T found && match(found))
					return found;
			return null;
		}

		/// <summary>
		/// True when any MySqlException in the chain has one of the given codes; with no codes it
		/// is always false.
		/// </summary>
		public static bool MySql(Exception exception, params MySqlErrorCode[] codes) => Find<MySqlException>(exception, e => codes.Contains(e.ErrorCode)) != null;
	}

	/// <summary>Only logs the number of a MySQL error; the next handlers still look at it.</summary>
	public class MySqlExceptionErrorNumberLogger : IErrorHandler
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		public string Handle(Exception exception)
		{
			var e = Inner.Find<MySqlException>(exception, x => true);
			if(e != null)
				logger.Error($"Ошибка MySQL номер {e.Number} ({e.ErrorCode}).");
			return null;
		}
	}

	public class ConnectionIsLost : IErrorHandler
	{
		/// <summary>
		/// A MySQL exception counts as a lost connection when it could not reach the host, or when
		/// a socket or I/O exception sits anywhere in its own inner chain.
		/// </summary>
		public string Handle(Exception exception) =>
			Inner.Find<MySqlException>(exception, e => e.ErrorCode == MySqlErrorCode.UnableToConnectToHost
				|| Inner.Find<Exception>(e.InnerException, x => x is SocketException || x is IOException) != null) != null
			? "Потеряно соединение с сервером базы данных. Проверьте подключение к сети и повторите действие." : null;
	}

	public class GrpcConnectionIsLost : IErrorHandler
	{
		/// <summary>
		/// Only the Unavailable status is taken; other gRPC failures go on to the next handlers.
		/// </summary>
		public string Handle(Exception exception) => Inner.Find<RpcException>(exception, e => e.StatusCode == StatusCode.Unavailable) != null
			? "Нет связи с облачным сервером. Проверьте подключение к сети и повторите действие." : null;
	}

	public class MySqlExceptionAccessDenied : IErrorHandler
	{
		public string Handle(Exception exception) => Inner.MySql(exception, MySqlErrorCode.DatabaseAccessDenied, MySqlErrorCode.AccessDenied, MySqlErrorCode.TableAccessDenied)
			? "Доступ запрещён: у вашей учётной записи нет прав на это действие в базе данных. Обратитесь к администратору." : null;
	}

	public class MySqlExceptionNoSpace : IErrorHandler
	{
		/// <summary>
		/// Matched by the disk-full code or, failing that, by text in the server's message.
		/// </summary>
		public string Handle(Exception exception) => Inner.Find<MySqlException>(exception, e => e.ErrorCode == MySqlErrorCode.DiskFull || e.Message.Contains("No space left")) != null
			? "На сервере базы данных закончилось место на диске. Обратитесь к администратору." : null;
	}

	public class MySqlException1055OnlyFullGroupBy : IErrorHandler
	{
		public string Handle(Exception exception) => Inner.MySql(exception, MySqlErrorCode.WrongFieldWithGroup)
			? "Сервер базы данных работает в режиме ONLY_FULL_GROUP_BY, с которым программа не работает. Обратитесь к администратору: этот режим нужно убрать из sql_mode сервера." : null;
	}

	public class MySqlException1366IncorrectStringValue : IErrorHandler
	{
		public string Handle(Exception exception) => Inner.MySql(exception, MySqlErrorCode.TruncatedWrongValueForField)
			? "В тексте есть символы, которые база данных не может сохранить (например, эмодзи). Уберите их и повторите сохранение." : null;
	}

	public class NHibernateFlushAfterException : IErrorHandler
	{
		/// <summary>
		/// Only an AssertionFailure whose message contains this phrase matches; other assertion
		/// failures fall through to the next handler.
		/// </summary>
		public string Handle(Exception exception) => Inner.Find<AssertionFailure>(exception, e => e.Message.Contains("flush the Session after an exception")) != null
			? "После предыдущей ошибки изменения в этом окне сохранить нельзя. Закройте окно без сохранения и откройте его снова." : null;
	}

	public class NHibernateStaleObjectStateException : IErrorHandler
	{
		public string Handle(Exception exception) => Inner.Find<StaleObjectStateException>(exception, e => true) != null
			? "Эти данные уже изменил другой пользователь. Закройте окно без сохранения и откройте его снова, чтобы увидеть изменения." : null;
	}
}
