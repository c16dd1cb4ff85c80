using System;
using Xunit;
using Simulator.Configuration;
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
