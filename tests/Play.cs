using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Simulator;
using Simulator.Railway;
using UserInterface;

namespace Dispatcher.Tests
{
	/// <summary>
	/// What a player does with the main window: waits, and points at the layout.
	/// </summary>
	public static class Play
	{
		public static readonly DateTime Day = Simulator.Time.Clock.StartOfDay;

		/// <summary>
		/// Lets the window's turns pass, a real second each, until the clock reaches the time.
		/// </summary>
		public static void Until(MainForm window, TimeSpan time)
		{
			while (window.Game.GetSimulationTime() < Day + time && !window.Game.Simulation.ShiftIsOver)
				window.Advance(TimeSpan.FromSeconds(1));
		}

		public static void Until(MainForm window, Func<bool> done, TimeSpan latest)
		{
			while (!done() && window.Game.GetSimulationTime() < Day + latest)
				window.Advance(TimeSpan.FromSeconds(1));
		}

		/// <summary>
		/// Waits for the shift's first train, 5011, at the enter signal K, and selects it there.
		/// </summary>
		public static Simulator.Trains.Train SelectFirstTrainAtK(MainForm window)
		{
			Until(window, new TimeSpan(4, 10, 5));
			window.ClickAt(At(window, "K"));
			return window.SelectedTrain;
		}

		/// <summary>
		/// Where a node is drawn, in layout coordinates.
		/// </summary>
		public static Point At(MainForm window, int nodeId)
		{
			return window.Game.Simulation.Layout.GetNode(nodeId).GetCenter();
		}

		public static Point At(MainForm window, string signal)
		{
			return window.Game.Simulation.Layout.GetSignal(signal).Node.GetCenter();
		}

		public static T Control<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true).Single();
		}

		public static MenuItem Menu(Form form, string text)
		{
			return form.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>())
				.Single(m => m.Text.Replace("&", "") == text);
		}
	}
}
