/*
 * A sequence step that resolves its content against the scanned text and types the result through
 * the input simulator. Send is virtual, so a subclass can change how the resolved text is
 * delivered while keeping the resolution and its error handling.
 */
using System;
using RenraNex.QrZahlteilScanner.WinUi.InputSim;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Sequence
{
	internal class ContentAction : ISequenceAction
	{
		public IContent Content { get; }

		private readonly SingleAssemblyComponentResourceManager _mainRes = new SingleAssemblyComponentResourceManager(typeof(MainRes));

		public ContentAction(IContent content)
		{
			Content = content ?? throw new ArgumentNullException(nameof(content));
		}


		/// <exception cref="RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Sequence.SendTextException">When resolving of a variable or formula fails</exception>
		public void Perform(IInputSimulator sim, string text)
		{
			string preparedText;
			// When resolution fails, nothing is sent and SendTextException is thrown. Its
			// localized message includes the content's ToString.
			if(!Content.Resolve(text, out preparedText))
			{
				throw new SendTextException(string.Format(_mainRes.GetString("unableToResolveFormulaOrVariable"), Content));
			}
			Send(sim, preparedText);
		}

		protected virtual void Send(IInputSimulator sim, string text)
		{
			sim.Text(text);
		}

		public override string ToString()
		{ 
			return Content.ToString();
		}
	}
}
