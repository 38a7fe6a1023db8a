using System;
using System.Diagnostics;
using System.Linq;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.AppDetection
{
	/// <summary>
	/// Finds the processes whose name equals the given one, ignoring case.
	/// </summary>
	internal class ProcessNameStrategy : IAppDetectionStrategy
	{
		private readonly string _processName;

		public ProcessNameStrategy(string processName)
		{
			_processName = processName;
		}

		/// <summary>
		/// Returns the app once per matching process. A process that has exited meanwhile does
		/// not match.
		/// </summary>
		public App[] Find(App app, Process[] processes)
		{
			if(string.IsNullOrEmpty(_processName))
			{
				return new App[0];
			}
			return processes.Where(Matches).Select(o => app).ToArray();
		}

		private bool Matches(Process process)
		{
			try
			{
				return string.Equals(process.ProcessName, _processName, StringComparison.OrdinalIgnoreCase);
			}
			catch(InvalidOperationException)
			{
				return false;
			}
		}
	}
}
