using System;
using System.Diagnostics;
using System.Linq;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.AppDetection
{
	/// <summary>
	/// Finds the processes whose main window title contains the given text, ignoring case.
	/// </summary>
	internal class WindowTitleStrategy : IAppDetectionStrategy
	{
		private readonly string _text;

		public WindowTitleStrategy(string text)
		{
			_text = text;
		}

		/// <summary>
		/// Returns the app once per matching process. A process without a main window, or one
		/// that has exited meanwhile, does not match.
		/// </summary>
		public App[] Find(App app, Process[] processes)
		{
			if(string.IsNullOrEmpty(_text))
			{
				return new App[0];
			}
			return processes.Where(Matches).Select(o => app).ToArray();
		}

		private bool Matches(Process process)
		{
			try
			{
				var title = process.MainWindowTitle;
				return title != null && title.IndexOf(_text, StringComparison.OrdinalIgnoreCase) >= 0;
			}
			catch(Exception)
			{
				// MainWindowTitle throws for an exited process and, depending on the platform, for
				// processes it cannot query.
				return false;
			}
		}
	}
}
