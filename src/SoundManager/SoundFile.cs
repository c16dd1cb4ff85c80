using System;
using System.Runtime.InteropServices;
using SoundManager;


namespace SoundManager
{
	[Serializable()]
	public class SoundFile : ISound
	{
		/// <summary>
		/// Win32 PlaySound from winmm; flag values below must match the Windows API.
		/// </summary>
		[DllImport("winmm.DLL", PreserveSig = true, SetLastError = true)]
		private static extern bool PlaySound(string szSound, IntPtr hMod, SoundFlags flags);

		/// <summary>
		/// Not serialized, so a deserialized instance has a null file name.
		/// </summary>
		[System.NonSerialized]
		private string fileName = "";
		

		public SoundFile(string fileName)
		{
			this.fileName = fileName;
		}

		[Flags()]
		private enum SoundFlags
		{
			SND_SYNC		= 0x0000,  // play synchronously (default) 
			SND_ASYNC		= 0x0001,  // play asynchronously 
			SND_NODEFAULT	= 0x0002,  // silence (!default) if sound not found 
			SND_MEMORY		= 0x0004,  // pszSound points to a memory file
			SND_LOOP		= 0x0008,  // loop the sound until next sndPlaySound 
			SND_NOSTOP		= 0x0010,  // don't stop any currently playing sound 
			SND_NOWAIT		= 0x00002000, // don't wait if the driver is busy 
			SND_ALIAS		= 0x00010000, // name is a registry alias 
			SND_ALIAS_ID	= 0x00110000, // alias is a predefined ID
			SND_FILENAME	= 0x00020000, // name is file name 
			SND_RESOURCE	= 0x00040004  // name is resource name or atom 
		}

		/// <summary>
		/// SND_NODEFAULT keeps silence instead of the system default sound if the file is missing;
		/// SND_ASYNC returns at once.
		/// </summary>
		private void	startOfThread() 
		{
			try 
			{
				PlaySound(this.fileName, IntPtr.Zero,
					SoundFlags.SND_ASYNC | SoundFlags.SND_NODEFAULT | SoundFlags.SND_FILENAME);
			}
			catch (Exception e) 
			{
				Simulator.Log.AddMessage(e);
			}
		}

		/// <summary>
		/// Does nothing when sound is disabled in config; otherwise plays on a new thread so the
		/// caller never waits.
		/// </summary>
		public void Play()
		{
			try
			{
				if (!Simulator.Configuration.Config.EnableSound)
					return;

				System.Threading.Thread soundThread = new System.Threading.Thread(new System.Threading.ThreadStart(startOfThread));
				soundThread.Start();				
			}
			catch (Exception e)
			{
				Simulator.Log.AddMessage(e);
			}
		}
	}
}
