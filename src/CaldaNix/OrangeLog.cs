/*
 * Writes level-filtered log lines to the Unity console, mirrored to the browser console through
 * Application.ExternalCall in the web player. Debug, Info and Warn each compare LogLevel against
 * an explicit list of levels. Error has no check and logs at every level. All four build their
 * line through MakeLogString.
 */
using UnityEngine;
using System;

namespace CaldaNix
{
	/// <summary>
	/// Log Level
	/// DEBUG : all
	/// INFO  : info, warn, error
	/// WARN  : warn, error
	/// ERROR : error
	/// </summary>
	public class OrangeLog
	{
		public static LogLevelType LogLevel { get; set; }
		public static string ComponentName { get; set; }

		private static void JavascriptLog(String msg)
		{
			Application.ExternalCall("console.log", msg);
		}

		/// <summary>
		/// Builds '[Component][Class::Method] message', omitting the parts that are absent. For
		/// example, ComponentName 'X', an OrangeImpl object and method 'Init' give
		/// '[X][OrangeImpl::Init] message'. With no object it gives '[X][::Init] message', and with
		/// nothing set it returns the message alone.
		/// </summary>
		private static String MakeLogString(string message, object classObj, string methodName)
		{
			String log = null;

			if (!String.IsNullOrEmpty(ComponentName))
			{
				log = String.Format("[{0}]", ComponentName);
			}

			if (classObj != null)
			{
				log += String.Format("[{0}", classObj.GetType().Name);
				if (String.IsNullOrEmpty(methodName))
					log += "] ";
				else
					log += String.Format("::{0}] ", methodName);
			}
			else if (!String.IsNullOrEmpty(methodName))
			{
				log += String.Format("[::{0}] ", methodName);
			}

			log += message;
			return log;
		}

		/// <summary>
		/// DEBUG 
		/// </summary>
		public static void Debug(string message, object classObj = null, string methodName = null)
		{
			// Logs only at the DEBUG level.
			if (OrangeLog.LogLevel == LogLevelType.DEBUG)
			{
				String log = MakeLogString(message, classObj, methodName);
				UnityEngine.Debug.Log(log);
				if (Application.isWebPlayer)
				{
					JavascriptLog(log);
				}
			}
		}

		/// <summary>
		/// INFO 
		/// </summary>
		public static void Info(string message, object classObj = null, string methodName = null)
		{
			// Logs at the DEBUG or INFO level.
			if (OrangeLog.LogLevel == LogLevelType.DEBUG || OrangeLog.LogLevel == LogLevelType.INFO)
			{
				String log = MakeLogString(message, classObj, methodName);
				UnityEngine.Debug.Log(log);
				if (Application.isWebPlayer)
				{
					JavascriptLog(log);
				}
			}
		}

		/// <summary>
		/// WARN 
		/// </summary>
		public static void Warn(string message, object classObj = null, string methodName = null)
		{
			// Logs at the DEBUG, INFO or WARN level.
			if (OrangeLog.LogLevel == LogLevelType.DEBUG
				|| OrangeLog.LogLevel == LogLevelType.INFO
				|| OrangeLog.LogLevel == LogLevelType.WARN)
			{
				String log = MakeLogString(message, classObj, methodName);
				UnityEngine.Debug.LogWarning(log);
				if (Application.isWebPlayer)
				{
					JavascriptLog(log);
				}
			}
		}

		/// <summary>
		/// ERROR 
		/// </summary>
		public static void Error(string message, object classObj = null, string methodName = null)
		{
			// No level check here: errors are always written.
			String log = MakeLogString(message, classObj, methodName);
			UnityEngine.Debug.LogError(log);
			if (Application.isWebPlayer)
			{
				JavascriptLog(log);
			}
		}
	}
}
