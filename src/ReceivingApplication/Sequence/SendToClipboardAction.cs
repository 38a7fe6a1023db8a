using System.Windows.Forms;
using RenraNex.QrZahlteilScanner.WinUi.InputSim;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Sequence
{
	/// <summary>
	/// Puts the resolved content on the clipboard instead of typing it; a following key action
	/// such as "LeftCtrl+v" pastes it.
	/// </summary>
	internal class SendToClipboardAction : ContentAction
	{
		public SendToClipboardAction(IContent content) : base(content)
		{
		}

		/// <summary>
		/// Needs an STA thread, as the UI thread is. Empty text clears the clipboard, because
		/// Clipboard.SetText refuses it.
		/// </summary>
		protected override void Send(IInputSimulator sim, string text)
		{
			if(string.IsNullOrEmpty(text))
			{
				Clipboard.Clear();
				return;
			}
			Clipboard.SetText(text);
		}
	}
}
