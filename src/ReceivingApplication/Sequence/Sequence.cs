using System;
using System.Collections.Generic;
using RenraNex.QrZahlteilScanner.WinUi.InputSim;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Sequence
{
	/// <summary>
	/// The actions of one config, performed in the order they were added.
	/// </summary>
	internal class Sequence
	{
		private readonly List<ISequenceAction> _actions = new List<ISequenceAction>();

		/// <summary>
		/// The engine that types the actions when no simulator is passed in.
		/// </summary>
		public SimulatorEngine SimulatorEngine { get; set; } = SimulatorEngineHelper.Default;

		public Sequence()
		{
		}

		public Sequence(IEnumerable<ISequenceAction> actions)
		{
			_actions.AddRange(actions ?? throw new ArgumentNullException(nameof(actions)));
		}

		public void Add(ISequenceAction action)
		{
			_actions.Add(action ?? throw new ArgumentNullException(nameof(action)));
		}

		/// <summary>
		/// Performs the actions on the scanned text through the engine <see cref="SimulatorEngine"/>
		/// names.
		/// </summary>
		/// <exception cref="SendTextException">When an action cannot resolve its content; the
		/// actions before it have already been performed.</exception>
		public void Perform(string text)
		{
			Perform(CreateSimulator(SimulatorEngine), text);
		}

		/// <summary>
		/// Performs the actions on the scanned text through the given simulator.
		/// </summary>
		/// <exception cref="SendTextException">When an action cannot resolve its content; the
		/// actions before it have already been performed.</exception>
		public void Perform(IInputSimulator sim, string text)
		{
			if(sim == null)
			{
				throw new ArgumentNullException(nameof(sim));
			}
			foreach(var action in _actions)
			{
				action.Perform(sim, text);
			}
		}

		private static IInputSimulator CreateSimulator(SimulatorEngine engine)
		{
			switch(engine)
			{
				case SimulatorEngine.FrameworkSendKeys	: return new FrameworkSendKeys();
				case SimulatorEngine.InputSimulator		: return new InputSimulatorLib();
				default:
					throw new ArgumentOutOfRangeException(nameof(engine), engine, null);
			}
		}
	}
}
