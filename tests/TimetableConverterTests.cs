/*
 * Writes a tab-separated timetable in code page 1252, converts it with TimetableConverter into an
 * XML file, and loads that file with TrainDataManager. The tests then check which trains, classes
 * and stops survive the conversion, and which error dialogs it raises.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using Simulator.Configuration;

namespace Dispatcher.Tests
{
	public class TimetableConverterTests : DialogTest
	{
		[Fact]
		public void ConvertedTimetableLoadsWithEveryTrainItsClassAndStops()
		{
			string text = Path.GetTempFileName();
			string xml = Path.GetTempFileName();
			// Each row holds class, type, number, from, departure, to, arrival and info. A row
			// with the first three fields empty adds another leg to the train above it, a blank
			// line separates trains, and a row starting with # is a header.
			File.WriteAllText(text,
				"# klass\ttyp\tnr\tfrån\tavg\ttill\tank\tinfo\n" +
				"GODS\tGT\t4710\tÖR\t10:00\tHRBG\t10:30\tVia Hagaberg\n" +
				"\t\t\tHRBG\t10:31\tK\t11:20\n" +
				"\n" +
				"PERS\tRST\t531\tK\t12:00\tVR\t12:40\n",
				Encoding.GetEncoding(1252));

			new TimetableConverter().Convert(text, xml);
			TrainDataManager trains = new TrainDataManager(xml, Config.TrainClassFile);

			Assert.Equal(new[] { 531, 4710 }, trains.TrainNumbers.Keys.Cast<int>().OrderBy(n => n));
			TrainNumberData freight = (TrainNumberData)trains.TrainNumbers[4710];
			Assert.NotNull(trains.GetTrainClass(freight.TrainClassId));
			// Two legs give four timetable entries, because each leg adds a station at its start
			// and at its end, so HRBG appears twice.
			Assert.Equal(new[] { "ÖR", "HRBG", "HRBG", "K" }, freight.timetable.Cast<TrainTimetableData>().Select(r => r.Station));
			TrainNumberData passenger = (TrainNumberData)trains.TrainNumbers[531];
			Assert.Equal("RST", passenger.Type);
			// A single leg gives two entries.
			Assert.Equal(2, passenger.timetable.Count);
			Assert.Empty(dialogs.Captions);
		}

		[Fact]
		public void TrainWhoseNumberIsTakenOrMissingIsLeftOutAndTheRestConverted()
		{
			string text = Path.GetTempFileName();
			string xml = Path.GetTempFileName();
			// The third block repeats number 4710, and the last block has no class, type or
			// number.
			File.WriteAllText(text,
				"GODS\tGT\t4710\tÖR\t10:00\tK\t11:00\n\n" +
				"PERS\tRST\t531\tK\t12:00\tVR\t12:40\n\n" +
				"GODS\tGT\t4710\tK\t13:00\tÖR\t14:00\n\n" +
				"\t\t\tVR\t15:00\tK\t15:40\n",
				Encoding.GetEncoding(1252));

			new TimetableConverter().Convert(text, xml);
			TrainDataManager trains = new TrainDataManager(xml, Config.TrainClassFile);

			Assert.Equal(new[] { 531, 4710 }, trains.TrainNumbers.Keys.Cast<int>().OrderBy(n => n));
			TrainNumberData freight = (TrainNumberData)trains.TrainNumbers[4710];
			// The first 4710 is kept, so its timetable holds only the stops ÖR and K.
			Assert.Equal(new[] { "ÖR", "K" }, freight.timetable.Cast<TrainTimetableData>().Select(r => r.Station));
			// One dialog is raised for each train that is left out.
			Assert.Equal(new[] { "Fel", "Fel" }, dialogs.Captions);
		}
	}
}
