using System;
using System.Globalization;
using System.Windows.Forms;

using GsdLogic.Common.Logging;
using HandyVault.Forms;
using HandyVault.Properties;

namespace HandyVault
{
	static class Program
	{
		private static LogService log;

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// set up logging
			log = new LogService();
			// Both handlers take every severity, so each entry goes to the event log and to the
			// log file.
			log.AddHandler(new EventLogHandler(), LogSeverity.Any);
			log.AddHandler(new FileLogHandler(), LogSeverity.Any);
			// Subscribed before any form exists so a crash while building the main form is still
			// logged and reported.
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledException);

			// start the application
			Application.EnableVisualStyles();
			// Must run before the first window is created; Windows Forms throws if it is called
			// after that.
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}

		/// <summary>
		/// Handles all unhandled exceptions
		/// </summary>
		/// <param name="sender">The object that raised the event</param>
		/// <param name="e">Event arguments passed in by the framework</param>
		private static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// log the exception details
			var ex = e.ExceptionObject as Exception;
			// ExceptionObject need not derive from Exception, so a non-Exception object is logged
			// by its type and ToString, and null gets a fixed message.
			if (ex != null)
			{
				log.Write(ex);
			}
			else if (e.ExceptionObject != null)
			{
				// log the exception type and data
				log.Write(string.Format(
					CultureInfo.CurrentCulture,
					Resources.Log_UnhandledException_Type_String,
					e.ExceptionObject.GetType(),
					e.ExceptionObject.ToString()),
					LogSeverity.Error);
			}
			else
			{
				// exception object was null
				log.Write(string.Format(CultureInfo.CurrentCulture, Resources.Log_UnhandledException, e.ExceptionObject), LogSeverity.Error);
			}

			// inform the user that the application has crashed
			MessageBox.Show(
				Resources.Program_UnhandledException_Notification,
				Application.ProductName,
				MessageBoxButtons.OK,
				MessageBoxIcon.Error);
			// Exit code 1 tells the caller the run failed; exiting here stops the process after
			// the user has seen the message.
			Environment.Exit(1);
		}
	}
}
