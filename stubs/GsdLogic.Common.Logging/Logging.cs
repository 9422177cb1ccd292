// Stand-in for GsdLogic.Common.Logging, an outside library that no registry serves: a log
// service that hands each entry to the handlers registered for its severity.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace GsdLogic.Common.Logging
{
	public enum LogSeverity
	{
		/// <summary>A handler added with Any takes entries of every severity.</summary>
		Any,
		Error
	}

	public interface ILogHandler
	{
		void Write(string message, LogSeverity severity);
	}

	public class LogService
	{
		private readonly List<KeyValuePair<ILogHandler, LogSeverity>> handlers = new List<KeyValuePair<ILogHandler, LogSeverity>>();

		public void AddHandler(ILogHandler handler, LogSeverity severity)
		{
			handlers.Add(new KeyValuePair<ILogHandler, LogSeverity>(handler, severity));
		}

		public void Write(Exception exception)
		{
			Write(exception.ToString(), LogSeverity.Error);
		}

		public void Write(string message, LogSeverity severity)
		{
			foreach (KeyValuePair<ILogHandler, LogSeverity> handler in handlers)
			{
				if (handler.Value == LogSeverity.Any || handler.Value == severity)
				{
					handler.Key.Write(message, severity);
				}
			}
		}
	}

	/// <summary>Writes each entry to the system's event log, under the program's name.</summary>
	public class EventLogHandler : ILogHandler
	{
		public void Write(string message, LogSeverity severity)
		{
			EventLogEntryType type = (severity == LogSeverity.Error ? EventLogEntryType.Error : EventLogEntryType.Information);
			EventLog.WriteEntry(AppDomain.CurrentDomain.FriendlyName, message, type);
		}
	}

	/// <summary>Appends each entry to a log file in the user's application data folder.</summary>
	public class FileLogHandler : ILogHandler
	{
		private readonly string filename;

		public FileLogHandler()
		{
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			filename = Path.Combine(folder, Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName) + ".log");
		}

		public void Write(string message, LogSeverity severity)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(filename));
			File.AppendAllText(filename, string.Format("{0:u} {1}: {2}{3}", DateTime.Now, severity, message, Environment.NewLine));
		}
	}
}
