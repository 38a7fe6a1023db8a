using System;
using System.Diagnostics;
using System.Linq;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.AppDetection
{
	/// <summary>
	/// Finds the receiving program among the running processes by the identifications of the
	/// repository's apps.
	/// </summary>
	internal class AppDetector : IAppDetector
	{
		private readonly Repo _repo;

		/// <summary>
		/// The apps are read on every search, so a reloaded repository is used as it is then.
		/// </summary>
		public AppDetector(Repo repo)
		{
			_repo = repo ?? throw new ArgumentNullException(nameof(repo));
		}

		/// <summary>
		/// Returns the first app, in repository order, that one of its identifications finds
		/// running.
		/// </summary>
		public bool TryFind(out App value)
		{
			var processes = Process.GetProcesses();
			try
			{
				value = _repo.Apps.FirstOrDefault(app => app.Identification
					.Any(identification => identification.Strategy.Find(app, processes).Length > 0));
				return value != null;
			}
			finally
			{
				foreach(var process in processes)
				{
					process.Dispose();
				}
			}
		}
	}
}
