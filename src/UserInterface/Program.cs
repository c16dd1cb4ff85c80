using System;
using System.Windows.Forms;
using Simulator;
using Simulator.Configuration;

namespace UserInterface
{
	/// <summary>
	/// Starts the program: logging to a file in the program's folder, then the main window.
	/// </summary>
	public class Program
	{
		[STAThread]
		static void Main()
		{
			Log.Start(Config.AppDirectory + "/log.txt");
			Application.Run(new MainForm());
			Log.Finish();
		}
	}
}
