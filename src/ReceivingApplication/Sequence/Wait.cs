using System;
using System.Threading;
using RenraNex.QrZahlteilScanner.WinUi.InputSim;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Sequence
{
	/// <summary>
	/// Pauses the sequence, e.g. while the receiving program opens a dialog.
	/// </summary>
	internal class Wait : ISequenceAction
	{
		public TimeSpan Time { get; set; }

		/// <summary>
		/// Blocks the calling thread for <see cref="Time"/>; nothing is typed.
		/// </summary>
		public void Perform(IInputSimulator sim, string text)
		{
			Thread.Sleep(Time);
		}
	}
}
