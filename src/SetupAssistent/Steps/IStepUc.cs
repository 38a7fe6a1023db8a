/*
 * Setup assistant step contract supplying a title, a description and its WinForms UserControl.
 */
using System.Windows.Forms;

namespace RenraNex.QrZahlteilScanner.WinUi.SetupAssistent.Steps
{

	interface IStepUc
	{

		string Title { get; }
		string Description { get; }

		UserControl Uc { get; }

	}
}
