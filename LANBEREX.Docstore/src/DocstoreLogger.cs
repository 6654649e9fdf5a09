/*
 * Static logging facade that sends messages to a Microsoft.Extensions.Logging logger once
 * Initialize has supplied an ILoggerFactory. Without a factory, Error and Warn write to the
 * console instead. Compiler attributes capture the caller's member, file and line, and these are
 * added to the exception's Data dictionary along with any caller-supplied extras before logging.
 * Every Error overload funnels into the (string, Exception, IDictionary) form; the enum overload
 * first turns the enum's Description text into the message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static LANBEREX.Docstore.Logging.Errors;
using LANBEREX.Docstore.Utilities;
using Microsoft.Extensions.Logging;

namespace LANBEREX.Docstore
{
	public class DocstoreLogger
	{
		/// <summary>
		/// Shared by all callers; while it is null, Error and Warn take the console path.
		/// </summary>
		private static ILoggerFactory _logFactory;

		private DocstoreLogger _instance = new DocstoreLogger(null);

		private DocstoreLogger(ILoggerFactory factory)
		{
			_logFactory = factory;
			_instance = this;
		}

		/// <summary>
		/// Initializes the ambient static factory that will be used
		/// by DocstoreLog to create default Logger instances.
		/// 
		/// ILoggerFactory is the source for writing structured log messages.
		/// </summary>
		/// <param name="factory">Factory.</param>
		public static void Initialize(ILoggerFactory factory)
		{
			// Replaces any previous factory; passing null switches logging back to the console
			// path.
			_logFactory = factory;
		}

		public static Exception SetExceptionData(Exception e, IDictionary data)
		{
			// With a null exception or a null dictionary, e is returned unchanged.
			if (e != null && data?.Keys != null)
			{
				// walk the dictionary and add data
				// if it doesn't already exist

				foreach (var key in data.Keys)
				{
					// Existing keys win, so when the same key arrives again later, the first value
					// stays.
					if (!e.Data.Contains(key))
					{
						e.Data.Add(key, data[key]);
					}
				}
			}

			return e;
		}

		public static void Debug(string message, Exception e,
			[CallerMemberName] string memberName = "",
			[CallerFilePath] string sourceFilePath = "",
			[CallerLineNumber] int sourceLineNumber = 0)
		{
			if (_logFactory != null) // use log factory
			{
				// A new Logger<object> is built on every call, and its category name comes from
				// the object type.
				var logger = new Microsoft.Extensions.Logging.Logger<object>(_logFactory);
				e = SetExceptionData(e, AddCallerData(memberName, sourceFilePath, sourceLineNumber));
				logger.LogDebug(e, message);
			}
			else
			{
				var exceptionMessage = message;
				if (e != null)
				{
					exceptionMessage += "\n" + e.ToString();
				}
			}
		}

		public static void Debug(string message,
			[CallerMemberName] string memberName = "",
			[CallerFilePath] string sourceFilePath = "",
			[CallerLineNumber] int sourceLineNumber = 0)
		{
			Debug(message, null, memberName, sourceFilePath, sourceLineNumber);
		}

		public static void Error(string message,
			[CallerMemberName] string memberName = "",
			[CallerFilePath] string sourceFilePath = "",
			[CallerLineNumber] int sourceLineNumber = 0)
		{
			// A new Exception is created from the message so that the caller data has a Data
			// dictionary to go into.
			Error(message, new Exception(message), null, memberName, sourceFilePath, sourceLineNumber);
		}

		public static void Error(string message, IDictionary extras,
			[CallerMemberName] string memberName = "",
			[CallerFilePath] string sourceFilePath = "",
			[CallerLineNumber] int sourceLineNumber = 0)
		{
			Error(message, new Exception(message), extras, memberName, sourceFilePath, sourceLineNumber);
		}

		public static void Error(Exception e, IDictionary extras,
			[CallerMemberName] string memberName = "",
			[CallerFilePath] string sourceFilePath = "",
			[CallerLineNumber] int sourceLineNumber = 0)
		{
			// e must not be null, because its Message is read before anything else.
			Error(e.Message, e, extras, memberName, sourceFilePath, sourceLineNumber);
		}

		public static void Error(string message, Exception e, IDictionary extras = null,
			[CallerMemberName] string memberName = "",
			[CallerFilePath] string sourceFilePath = "",
			[CallerLineNumber] int sourceLineNumber = 0)
		{
			Exception ex;
			if (extras != null)
			{
				ex = SetExceptionData(e, extras);
			}
			else
			{
				ex = e;
			}

			// Extras are merged before caller data, so if a key clashes, the value from the extras
			// is kept.
			SetExceptionData(ex, AddCallerData(memberName, sourceFilePath, sourceLineNumber));

			if (_logFactory != null) // use log factory
			{
				var logger = new Microsoft.Extensions.Logging.Logger<object>(_logFactory);
				logger.LogError(ex, message);
			}
			else
			{
				var exceptionMessage = message;
				if (e != null)
				{
					exceptionMessage += "\n" + e.ToString();
				}

				Console.WriteLine(exceptionMessage);
			}
		}

		public static void Error(Enum messageEnumeration, IDictionary replacements = null, Exception e = null, IDictionary extras = null,
			[CallerMemberName] string memberName = "",
			[CallerFilePath] string sourceFilePath = "",
			[CallerLineNumber] int sourceLineNumber = 0)
		{
			// A member without a Description attribute yields null; with replacements present, the
			// Replace call below then throws, and the catch logs that as a replacement failure.
			var message = messageEnumeration.GetEnumDescriptionValue();
			if (replacements != null)
			{
				try
				{
					// Keys are copied into a string array, so a key that is not a string makes
					// CopyTo throw, which the catch below handles.
					string[] keys = new string[replacements.Keys.Count];
					replacements.Keys.CopyTo(keys, 0);

					foreach (var key in keys)
					{
						// Each key is replaced literally wherever it appears: key "{id}" with
						// value 42 turns "Missing {id}" into "Missing 42", and a null value simply
						// removes the key text.
						message = message.Replace(key, (replacements[key] ?? "").ToString());
					}
				}
				catch (Exception processingEx)
				{
					// The replacement failure is logged on its own, and the partly replaced
					// message is still logged afterwards.
					Error(Logger.LogReplacementFailure.GetEnumDescriptionValue(),
						processingEx, extras, memberName, sourceFilePath, sourceLineNumber);
				}
			}

			// The enum member name goes in front, giving for example "NotFound | Missing 42".
			Error($"{messageEnumeration} | {message}", e, extras, memberName, sourceFilePath, sourceLineNumber);
		}

		public static void Warn(string message, Exception e, IDictionary extras = null,
			[CallerMemberName] string memberName = "",
			[CallerFilePath] string sourceFilePath = "",
			[CallerLineNumber] int sourceLineNumber = 0)
		{
			Exception ex;
			if (extras != null)
			{
				ex = SetExceptionData(e, extras);
			}
			else
			{
				ex = e;
			}

			// Same merge order as Error: extras are added first, then caller data.
			SetExceptionData(ex, AddCallerData(memberName, sourceFilePath, sourceLineNumber));

			if (_logFactory != null) // use log factory
			{
				var logger = new Microsoft.Extensions.Logging.Logger<Object>(_logFactory);
				logger.LogWarning(ex, message);
			}
			else
			{
				var exceptionMessage = message;
				if (e != null)
				{
					exceptionMessage += "\n" + e.ToString();
				}

				Console.WriteLine(exceptionMessage);
			}
		}

		public static IDictionary AddCallerData(
			string memberName,
			string sourceFilePath,
			int sourceLineNumber = 0)
		{

			// The line number is stored as text so that all three values are strings.
			return new Dictionary<string, string>() {
				{ "memberName",memberName },
				{ "sourceFilePath", sourceFilePath },
				{ "sourceLineNumber", sourceLineNumber.ToString() }
			};
		}

		// Preserving for backward compatiablity - should use other signatures

		public static void Writeline(string message)
		{
			Console.WriteLine(message);
		}

		public static void Writeline(string message, IDictionary extras)
		{
			// extras must not be null, because ToKeyValueString reads its Keys directly.
			Console.WriteLine(message + "\n" + ToKeyValueString(extras));
		}

		private static string ToKeyValueString(IDictionary dictionary)
		{
			var result = "";
			if (dictionary.Keys != null)
			{
				foreach (var key in dictionary.Keys)
				{
					// A separator goes before every entry except the first; the whitespace check
					// identifies the first entry because each entry adds non-space text.
					if (!string.IsNullOrWhiteSpace(result))
					{
						result += ",\n";
					}

					var keyText = key?.ToString();
					var valueText = dictionary[key]?.ToString();
					// Each pair becomes {"key","value"}, so two entries give
					// {{"a","1"},\n{"b","2"}}, and null keys or values appear as empty text.
					result = result + "{\"" + keyText + "\",\"" + valueText + "\"}";
				}
			}

			return "{" + result + "}";
		}
	}
}
