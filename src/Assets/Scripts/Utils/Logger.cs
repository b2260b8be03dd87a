/*
 * Writes each line to every target added through AddTarget; with none added, Log and LogError
 * write nothing. NativeLog goes to Unity's console, with errors logged as errors, while CUDLRLog
 * gets both kinds through CUDLR.Console.Log.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DG.Utils
{
	/// <summary>
	/// Writes the game's log lines to every target added.
	/// </summary>
	public static class Logger
	{
		public enum LogTargets
		{
			CUDLRLog,
			NativeLog
		}

		private static List<LogTargets> targets = new List<LogTargets>();

		public static void AddTarget(LogTargets target)
		{
			// Duplicates are ignored, so a line is never written twice to one target.
			if (!targets.Contains(target))
				targets.Add(target);
		}

		public static void Log(string message)
		{
			foreach (LogTargets target in targets)
			{
				if (target == LogTargets.NativeLog)
					Debug.Log(message);
				else
					CUDLR.Console.Log(message);
			}
		}

		public static void LogError(string message)
		{
			foreach (LogTargets target in targets)
			{
				if (target == LogTargets.NativeLog)
					Debug.LogError(message);
				else
					CUDLR.Console.Log(message);
			}
		}
	}
}
