/*
 * Strategy contract that picks matching apps for a given app from an array of processes.
 */
using System.Diagnostics;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.AppDetection
{
	interface IAppDetectionStrategy
	{

		App[] Find(App app, Process[] processes);

	}
}
