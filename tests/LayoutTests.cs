using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;
using Simulator;
using Simulator.Configuration;
using Simulator.GameControl;
using Simulator.Railway;
using Simulator.Signals;
using Simulator.Trains;

namespace Dispatcher.Tests
{
	public class LayoutTests : DialogTest
	{
		[Fact]
		public void ShippedDataLoadsWholeThroughGame()
		{
			Simulation sim = new Game(1).Simulation;
			TrackLayout layout = sim.Layout;

			Assert.Empty(dialogs.Captions);
			// What the events act on.
			Assert.IsType<SwitchNode>(layout.GetNode("AÄ_VXL"));
			foreach (string alias in new[] { "VR_P1", "GO_1", "HPBG_123" })
				Assert.IsType<StationTrack>(layout.GetTrack(alias));
			Assert.Single(layout.GetBridges("T"));
			Assert.Single(layout.GetBridges("Mot"));
			// Signals of every kind, the automat, and the two enter signals joined off the map.
			TrackNode[] nodes = layout.Nodes.Cast<TrackNode>().ToArray();
			Assert.Contains(nodes, n => n is Automat);
			Assert.Contains(nodes, n => n.MySignal is MiddleSignal);
			Assert.Contains(nodes, n => n.MySignal is BorderSignal);
			Assert.Contains(nodes, n => n.MySignal is BlockSignal && !(n.MySignal is BorderSignal));
			Assert.Same(layout.GetSignal("GO_FV"), layout.GetSignalConnection(layout.GetEnterSignal("HRBG_FV", true)));
			// Every train has its class and a place: queued at an enter signal, or on its start track.
			foreach (int number in new[] { 5011, 4702, 511, 4800, 520, 4901, 4704, 513, 522, 4706, 515, 4903 })
			{
				Train train = sim.GetTrain(number);
				Assert.NotNull(train);
				Assert.True(train.GetEnterSignal() != null || train.GetCurrentTrack() != null, train.ToString());
			}
			Assert.Same(sim.GetTrain(4800), layout.GetTrack("HPBG_123").GetTrain());
			// 521 is 520 after its number change, not a train of its own.
			Assert.Null(sim.GetTrain(521));
		}

		[Fact]
		public void TrainWhoseStartTrackIsTakenWaitsAtItsEnterSignal()
		{
			byte[] shipped = File.ReadAllBytes(Config.TrainDataFile);
			XDocument trains = XDocument.Load(Config.TrainDataFile);
			foreach (int number in new[] { 4996, 4998 })
				trains.Root.Add(XElement.Parse("<Train Id='" + number + "' Type='GT' Text='' Class='GODS' StartTrack='VR_P1'>" +
					"<Stop Stn='ÖR' Dep='06:10' /><Stop Stn='K' Arr='07:00' /></Train>"));
			Simulation sim;
			try
			{
				trains.Save(Config.TrainDataFile);
				sim = new Game(1).Simulation;
			}
			finally
			{
				File.WriteAllBytes(Config.TrainDataFile, shipped);
			}

			Train[] both = { sim.GetTrain(4996), sim.GetTrain(4998) };
			Assert.Single(both, t => t.GetCurrentTrack() == sim.Layout.GetTrack("VR_P1"));
			Assert.Single(both, t => t.GetEnterSignal() == sim.Layout.GetEnterSignal("ÖR", false));
			Assert.Empty(dialogs.Captions);
		}

		[Fact]
		public void TrainClassWithADecimalPointReadsWholeUnderTheSwedishCulture()
		{
			string classes = Path.GetTempFileName();
			File.WriteAllText(classes, File.ReadAllText(Config.TrainClassFile).Replace("Acc=\"3\"", "Acc=\"2.5\""));
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("sv-SE");
			try
			{
				TrainClassData freight = new TrainDataManager(Config.TrainDataFile, classes).GetTrainClass("GODS");
				Assert.Equal(2.5f, freight.MaxAcc);
				Assert.Equal(450, freight.Length);
				Assert.Empty(dialogs.Captions);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void StationPositionIsFoundBesideTextBoxes()
		{
			Simulation sim = new Game(1).Simulation;
			Assert.Contains(sim.Layout.TextBoxes.Cast<Node>(), n => !(n is StationSign));

			StationSign sign = sim.Layout.TextBoxes.OfType<StationSign>().Single(s => s.StationId == "HRBG");
			Assert.Equal(sign.GetCenter(), sim.GetStationPosition("HRBG"));
			Assert.Equal(new System.Drawing.Point(-1, -1), sim.GetStationPosition("XX"));
			Assert.Empty(dialogs.Captions);
		}
	}
}
