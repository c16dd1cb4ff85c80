/*
 * Shows the main window and exercises the phone button, the menu commands, the storing of settings
 * and the report at the end of the shift, reading dialog captions from DialogTest's recorder.
 * Tests that change a static Config value put it back in finally, because every test shares
 * Config.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Simulator.Configuration;
using Simulator.GameControl;
using UserInterface;

namespace Dispatcher.Tests
{
	/// <summary>
	/// The phone, the dialogs and the end of the shift in the main window.
	/// </summary>
	public class WindowCommandTests : DialogTest
	{
		[Fact]
		public void TrainWaitingAtAnEnterSignalCallsAndAnsweringSelectsIt()
		{
			using (MainForm window = new MainForm())
			{
				// A control's Visible only reads true once its form is shown, so the phone could
				// never show as visible without this call.
				window.Show();
				// Without automatic routes, 5011 is left waiting at K from 04:10.
				Config.AutomatBorder = false;
				try
				{
					Button phone = Play.Control<Button>(window, "buttonPhone");
					// The wait gives up at 04:50 if the phone never shows.
					Play.Until(window, () => phone.Visible, new TimeSpan(4, 50, 0));
					Assert.True(phone.Visible);

					// Answering selects the waiting train, writes its message to the list and
					// hides the phone again.
					phone.PerformClick();

					Assert.Equal(5011, window.SelectedTrain.Number);
					Assert.Contains("GT 5011 väntar på att få starta", (string)Play.Control<ListBox>(window, "lstMessages").Items[0]);
					Assert.False(phone.Visible);
				}
				finally
				{
					Config.AutomatBorder = true;
				}
			}
		}

		[Fact]
		public void MenuOpensSettingsTimetableAndHighScoresAndSwitchesBackColor()
		{
			using (MainForm window = new MainForm())
			{
				window.Show();
				Play.Menu(window, "Inställningar...").PerformClick();
				Assert.True(window.Enabled);
				Play.Menu(window, "Topplista").PerformClick();
				// The captions are recorded in the order the dialogs opened.
				Assert.Equal(new[] { "Inställningar", "Topplista" }, dialogs.Captions);

				Play.Menu(window, "Tidtabell").PerformClick();
				// The timetable opens as a separate form, so it is looked up through
				// Application.OpenForms.
				TimetableForm timetable = Application.OpenForms.OfType<TimetableForm>().Single();
				Assert.Contains("GT 5011", Play.Control<TextBox>(timetable, "textBox1").Text);
				timetable.Close();
				Assert.False(timetable.Visible);

				Play.Menu(window, "Byt bakgrundsfärg").PerformClick();
				// Each click switches the pen between the two background colours.
				Assert.Same(Config.BackColorPen2, Config.BackColorPen);
				Play.Menu(window, "Byt bakgrundsfärg").PerformClick();
				Assert.Same(Config.BackColorPen1, Config.BackColorPen);
			}
		}

		[Fact]
		public void ChangedSettingIsReadBackAtTheNextStart()
		{
			using (MainForm window = new MainForm())
			{
				// The settings form is built but never shown, and changing its check box is
				// expected to store the setting at once.
				SettingsForm settings = new SettingsForm(window.Game.Simulation);
				CheckBox sound = Play.Control<CheckBox>(settings, "chkSound");
				try
				{
					sound.Checked = false;
					// Sound is set on in memory, so it can only read off after LoadFromReg if the
					// stored value is off.
					Config.EnableSound = true;
					Config.LoadFromReg();
					Assert.False(Config.EnableSound);
				}
				finally
				{
					// The box is checked again so that the stored setting goes back to on.
					sound.Checked = true;
				}
			}
		}

		[Fact]
		public void ShiftEndsWithTheReportAndAHighScoreIsKept()
		{
			using (MainForm window = new MainForm())
			{
				window.Show();
				// At the highest speed, each real second of Advance covers the most simulated
				// time, so the shift ends in fewer turns.
				window.Game.SimulationSpeed = Config.MaximumGameSpeed;
				// Until stops as soon as the shift is over, even if that comes before 23:00.
				Play.Until(window, new TimeSpan(23, 0, 0));
				Assert.True(window.Game.Simulation.ShiftIsOver);
				DateTime end = window.Game.GetSimulationTime();
				// After the end of the shift the clock no longer moves.
				window.Advance(TimeSpan.FromSeconds(1));
				Assert.Equal(end, window.Game.GetSimulationTime());
				Assert.DoesNotContain("Fel", dialogs.Captions);

				Assert.True(Play.Control<Panel>(window, "panelReport").Visible);
				Assert.StartsWith("Poäng:", Play.Control<TextBox>(window, "txtReport").Text);
				Assert.True(Play.Control<Panel>(window, "panelName").Visible);
				Play.Control<TextBox>(window, "txtName").Text = "Provspelare";
				// Saving the score is checked twice, in the list kept in memory and in the
				// highscores.xml file.
				Play.Control<Button>(window, "buttonSaveScore").PerformClick();

				Assert.Contains(HighScoreManager.GetList().Cast<HighScoreEntry>(), e => e.Player == "Provspelare");
				DataSet stored = new DataSet();
				stored.ReadXml(Config.AppDirectory + "/data/highscores.xml");
				Assert.Contains(stored.Tables["Entry"].Rows.Cast<DataRow>(), r => (string)r["Name"] == "Provspelare");
			}
		}
	}
}
