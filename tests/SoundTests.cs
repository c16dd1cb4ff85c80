/*
 * Points file descriptor 2 at a temporary file while Config.SoundBeep plays, then reads back what
 * the sound call printed, to check that a sound plays only while Config.EnableSound is on.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;
using Simulator.Configuration;

namespace Dispatcher.Tests
{
	public class SoundTests : DialogTest
	{
		[DllImport("libc")] private static extern int dup(int fd);
		[DllImport("libc")] private static extern int dup2(int fd, int fd2);
		[DllImport("libc")] private static extern int close(int fd);

		/// <summary>
		/// What the stand-in for winmm.DLL writes to the process's standard error while the beep
		/// plays.
		/// </summary>
		private static string PlayBeep()
		{
			string file = Path.GetTempFileName();
			using (FileStream stream = new FileStream(file, FileMode.Create))
			{
				// A copy of the original descriptor is kept so that standard error can be put back
				// afterwards.
				int saved = dup(2);
				dup2(stream.SafeFileHandle.DangerousGetHandle().ToInt32(), 2);
				try
				{
					Config.SoundBeep.Play();
					// The pause gives the sound call time to write before the descriptor is
					// restored.
					Thread.Sleep(500);
				}
				finally
				{
					dup2(saved, 2);
					close(saved);
				}
			}
			return File.ReadAllText(file);
		}

		[Fact]
		public void SoundPlaysThroughTheStandInOnlyWhileSoundIsOn()
		{
			Assert.Contains("PlaySound: " + Config.AppDirectory + "/sound/beep.wav", PlayBeep());

			Config.EnableSound = false;
			try
			{
				Assert.Equal("", PlayBeep());
			}
			finally
			{
				// Config is static and shared by every test, so sound is switched back on even if
				// the check fails.
				Config.EnableSound = true;
			}
		}
	}
}
