/*
 * Drives a MainForm through its own Advance, ClickAt, CancelRouteAt and UnblockAt calls and the
 * Play helpers, then checks the game's clock, level, score, routes and messages. Each test builds
 * its own window inside a using block, so only static Config values and the dialog captions
 * recorded by DialogTest are shared between tests. Tests that need a train first run the clock to
 * 04:10:05 through Play.SelectFirstTrainAtK.
 */
using System;
using System.Windows.Forms;
using Xunit;
using Simulator;
using Simulator.Configuration;
using Simulator.Railway;
using Simulator.Signals;
using Simulator.Trains;
using UserInterface;

namespace Dispatcher.Tests
{
	/// <summary>
	/// The shift on screen: the clock, the speed, and the player's routes. Each test ends before
	/// 05:00, the earliest time of the shift's random events.
	/// </summary>
	public class MainWindowTests : DialogTest
	{
		[Fact]
		public void ClockRunsAtTheRegulatorsSpeedAndStopsInPause()
		{
			using (MainForm window = new MainForm())
			{
				// A window that is just built starts at level 1.
				Assert.Equal(1, window.Game.Level);
				DateTime start = window.Game.GetSimulationTime();
				// At the starting speed, one real second of Advance moves the simulated clock by
				// one second.
				window.Advance(TimeSpan.FromSeconds(1));
				Assert.Equal(start.AddSeconds(1), window.Game.GetSimulationTime());

				TrackBar regulator = Play.Control<TrackBar>(window, "regulator");
				Assert.Equal(Config.MaximumGameSpeed, regulator.Maximum);
				// With the regulator at 4, one real second moves the clock four seconds, so it
				// reads start plus 1 plus 4, that is start plus 5.
				regulator.Value = 4;
				window.Advance(TimeSpan.FromSeconds(1));
				Assert.Equal(start.AddSeconds(5), window.Game.GetSimulationTime());

				// Play.Menu strips the ampersands from menu texts, so the caption is given without
				// them.
				Play.Menu(window, "Paus").PerformClick();
				window.Advance(TimeSpan.FromSeconds(1));
				Assert.Equal(start.AddSeconds(5), window.Game.GetSimulationTime());
				// After five simulated seconds the label reads 04:00:05, so the shift's clock
				// starts at 04:00:00.
				Assert.Equal("04:00:05", Play.Control<Label>(window, "lblClock").Text);
			}
		}

		[Fact]
		public void LogHoldsWhatTheProgramLogsOnceConfigSwitchesLoggingOn()
		{
			string file = System.IO.Path.GetTempFileName();
			// Logging starts before the window is built, so anything written while the window
			// loads goes to the temporary file.
			Log.Start(file);
			using (MainForm window = new MainForm())
				window.Advance(TimeSpan.FromSeconds(1));
			Log.Finish();

			// The file only fills if logging is switched on in Config, so the test also checks
			// that setting.
			Assert.True(Config.EnableLogging);
			Assert.Contains("Layout loaded.", System.IO.File.ReadAllText(file));
		}

		[Fact]
		public void NewShiftStartsAtTheChosenLevel()
		{
			using (MainForm window = new MainForm())
			{
				Play.Menu(window, "Nytt skift, nivå 3").PerformClick();
				Assert.Equal(3, window.Game.Level);
				// A new shift puts the clock back to the start of the shift and opens no dialog.
				Assert.Equal(Simulator.Time.Clock.StartOfShift, window.Game.GetSimulationTime());
				Assert.Empty(dialogs.Captions);
			}
		}

		[Fact]
		public void TrainGivenARouteByClicksRunsItAndLeaves()
		{
			using (MainForm window = new MainForm())
			{
				Train train = Play.SelectFirstTrainAtK(window);
				Assert.Equal(5011, train.Number);

				// With 5011 selected, a click on the signal GO_FV sets a route from K to it.
				window.ClickAt(Play.At(window, "GO_FV"));
				Assert.False(train.EmptyRoute);

				// The wait stops at 04:59 at the latest, which keeps it before the random events.
				Play.Until(window, () => train.HasFinished(), new TimeSpan(4, 59, 0));
				Assert.True(train.HasFinished());
				// Reaching FV earns 4 points.
				Assert.Equal(4, window.Game.Score);
				ListBox messages = Play.Control<ListBox>(window, "lstMessages");
				Assert.Contains("Tåg 5011 har ankommit FV", (string)messages.Items[0]);
				Assert.Empty(dialogs.Captions);
			}
		}

		[Fact]
		public void RightClickCancelsTheRouteBeyondASignal()
		{
			using (MainForm window = new MainForm())
			{
				Train train = Play.SelectFirstTrainAtK(window);
				window.ClickAt(Play.At(window, "GO_FV"));
				TrackLayout layout = window.Game.Simulation.Layout;
				// Node 26 is part of the route before it is cancelled.
				Assert.True(layout.GetNode(26).InRoute);

				// The cancel at node 27 shortens the route so that it ends at that node's signal,
				// and nodes 26 and 34 beyond it are released.
				window.CancelRouteAt(Play.At(window, 27));

				Assert.Same(layout.GetNode(27).MySignal, train.Route.Dest);
				Assert.False(layout.GetNode(26).InRoute);
				Assert.False(layout.GetNode(34).InRoute);
				// Cancelling a route costs no points.
				Assert.Equal(0, window.Game.Score);
				Assert.Empty(dialogs.Captions);
			}
		}

		[Fact]
		public void ClickOnAutomatSwitchesTheStationsAutomaticRoutes()
		{
			using (MainForm window = new MainForm())
			{
				// Node 12 carries a border signal whose automatic routes are on at the start.
				BorderSignal border = (BorderSignal)window.Game.Simulation.Layout.GetNode(12).MySignal;
				Assert.True(border.AutoRoute);
				// Each click on node 38 switches the flag, so two clicks return it to on.
				window.ClickAt(Play.At(window, 38));
				Assert.False(border.AutoRoute);
				window.ClickAt(Play.At(window, 38));
				Assert.True(border.AutoRoute);
			}
		}

		[Fact]
		public void DoubleClickLetsAStoppedTrainLeaveEarly()
		{
			using (MainForm window = new MainForm())
			{
				Track yard = window.Game.Simulation.Layout.GetTrack("HPBG_123");
				Train train = yard.GetTrain();
				Assert.False(train.MayDepart);

				// Letting the train on track HPBG_123 leave early costs one point, which takes the
				// score to -1.
				window.UnblockAt(yard.GetCenter());

				Assert.True(train.MayDepart);
				Assert.Equal(-1, window.Game.Score);
			}
		}
	}
}
