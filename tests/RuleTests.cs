using System;
using System.Collections;
using System.Reflection;
using Xunit;
using Simulator;
using Simulator.Configuration;
using Simulator.Railway;
using Simulator.Trains;
using UserInterface;

namespace Dispatcher.Tests
{
	/// <summary>
	/// Rules that the routes and the timetable rest on.
	/// </summary>
	public class RuleTests : DialogTest
	{
		[Fact]
		public void RouteToASignalInAnotherTrainsRouteIsRefusedForAPoint()
		{
			using (MainForm window = new MainForm())
			{
				Play.SelectFirstTrainAtK(window);
				window.ClickAt(Play.At(window, "GO_FV"));
				window.ClickAt(new System.Drawing.Point(0, 0));
				Assert.Null(window.SelectedTrain);

				window.ClickAt(Play.At(window, "ÖR"));
				Train other = window.SelectedTrain;
				Assert.Equal(4702, other.Number);
				window.ClickAt(Play.At(window, "GO_FV"));

				Assert.True(other.EmptyRoute);
				Assert.Equal(-1, window.Game.Score);
				Assert.Equal(new[] { "Felaktig tågväg" }, dialogs.Captions);
			}
		}

		[Fact]
		public void RouteCannotEndAtASignalFacingTheOtherWay()
		{
			using (MainForm window = new MainForm())
			{
				Train train = Play.SelectFirstTrainAtK(window);

				// Node 28 signals trains running east; 5011 comes from the east.
				window.ClickAt(Play.At(window, 28));
				Assert.True(train.EmptyRoute);
				window.ClickAt(Play.At(window, 27));
				Assert.False(train.EmptyRoute);
				Assert.Equal(new[] { "Felaktig tågväg" }, dialogs.Captions);
			}
		}

		[Fact]
		public void AutomatTakesAPassengerTrainThroughHrbgToItsPlatform()
		{
			using (MainForm window = new MainForm())
			{
				// Random events from 05:00 on, an open bridge or the closed switch AÄ_VXL, would stop
				// 511's routes; none is left to happen.
				object events = typeof(Simulation).GetField("eventController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window.Game.Simulation);
				((ArrayList)events.GetType().GetField("events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(events)).Clear();
				Play.SelectFirstTrainAtK(window);
				window.ClickAt(Play.At(window, "GO_FV"));
				window.ClickAt(new System.Drawing.Point(0, 0));
				Play.Until(window, new TimeSpan(5, 0, 1));
				window.ClickAt(Play.At(window, "K"));
				Train train = window.SelectedTrain;
				Assert.Equal(511, train.Number);
				// Into GO's platform P2, then to the border signal at HRBG, where the automat takes over.
				window.ClickAt(Play.At(window, 29));
				window.ClickAt(Play.At(window, 22));

				// 511, 150 long, still stands on the 100 long track 20-21 as it runs onto 15-20.
				TrackLayout layout = window.Game.Simulation.Layout;
				Track rear = layout.GetTrack(layout.GetNode(20), layout.GetNode(21));
				Track next = layout.GetTrack(layout.GetNode(15), layout.GetNode(20));
				Play.Until(window, () => train.GetCurrentTrack() == next, new TimeSpan(5, 45, 0));
				Assert.False(rear.IsFree());

				Play.Until(window, () => train.Timetable.HasStopped("HRBG"), new TimeSpan(5, 45, 0));

				Assert.True(train.Timetable.HasStopped("HRBG"));
				Assert.True(((StationTrack)train.GetCurrentTrack()).Platform);
				// 5011's arrival at FV, and a platform stop at GO and at HRBG.
				Assert.Equal(4 + 1 + 1, window.Game.Score);
			}
		}

		[Fact]
		public void TimetableTimesAreReadOnTheShiftsDay()
		{
			DateTime day = Simulator.Time.Clock.StartOfDay;
			Assert.Equal(day.AddHours(8).AddMinutes(15), TrainTimetableData.GetDateTime("08:15"));
			Assert.Equal(day.AddHours(8).AddMinutes(15), TrainTimetableData.GetDateTime(" 0815 "));
			Assert.Equal(day.AddHours(25).AddMinutes(30), TrainTimetableData.GetDateTime("+01:30"));
			Assert.Equal(new DateTime(0), TrainTimetableData.GetDateTime("8:15"));
		}
	}
}
