/*
 * Holds the simulator's settings as static state: data, help, sound and game paths built from the
 * folder above the executable's folder, plus drawing pens, colors, sizes, font sizes and game
 * speed limits, and a screen width, sound flag and border flag kept per user in the registry.
 * Field initializers run first, top to bottom; then the static constructor overwrites many of them
 * and calls LoadFromReg last. ReadSetting and StoreSetting read and write string values under one
 * key in HKEY_CURRENT_USER. The private Get helpers parse hex colors and colon-separated sizes,
 * logging and falling back to fixed values on failure.
 */
namespace Simulator.Configuration {
	using System;
	using System.Configuration;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
	
	[Serializable]public class Config {
		public const int OverviewYOffset = 0;
		public const int DebugLevel = 2;
		
		/// <summary>
		/// Backing field for ScreenWidth; the setter only accepts 801 to 1999, so this stays 1024
		/// unless a value in that range is stored.
		/// </summary>
		private static int screenWidth = 1024;
		public static bool EnableLogging;
		
		//Program behaviour
		public static readonly float TrainSpeedFactor = 0.0f;
		/// <summary>
		/// MaximumGameSpeed and DefaultGameSpeed are readonly but are assigned in the static
		/// constructor (12 and 1); if that constructor throws before reaching them, both stay 0.
		/// </summary>
		public static readonly int MaximumGameSpeed;
		public static readonly int DefaultGameSpeed;
		public static bool EnableSound = true;

		//filenames
		public static readonly string TrainClassFile = AppDirectory + "/data/trainclasses.xml";
		/// <summary>
		/// Each path is computed once, when the type initializes, by appending a fixed relative
		/// path to AppDirectory; Windows accepts both the forward slashes here and the backslash in
		/// GameDirectory.
		/// </summary>
		public static readonly string AutoRouteFile = AppDirectory + "/data/autoroutes.xml";
		public static readonly string TrackLayoutFile = AppDirectory + "/data/tracklayout.xml";
		public static readonly string TrainDataFile = AppDirectory + "/data/trains.xml";
		public static readonly string ConnectionsFile = AppDirectory + "/data/connections.xml";
		public static readonly string StationFile = AppDirectory + "/data/stations.xml";
		public static readonly string PlaceFile = AppDirectory + "/data/places.xml";
		public static readonly string ManualFile = AppDirectory + "/help/manual.pdf";
		public static readonly string TimetableFile = AppDirectory + "/help/timetable.txt";
		public static readonly string GameDirectory = AppDirectory + "\\games";
	
		//Delay constants
		public static readonly double[] MeanDelay = {0,0,10};
		/// <summary>
		/// MeanDelay, MaxDelay and SigmaDelay are parallel arrays of three entries each, read
		/// together at the same index.
		/// </summary>
		public static readonly int[] MaxDelay = {0, 30, 200};
		public static readonly double[] SigmaDelay = {0, 10, 20};

		//Grid sizes, colors etc
		public static readonly SizeF SizeGridDetails;
		/// <summary>
		/// SizeGridDetails and SizeGridOverview get their values only in the static constructor: 13
		/// by 17 and 2.6 by 4.
		/// </summary>
		public static readonly SizeF SizeGridOverview;
		public static bool AutomatBorder = true;
		/// <summary>
		/// Starts as Pens.White, then the static constructor replaces it with a pen of color
		/// F0FFFF.
		/// </summary>
		public static readonly Pen StationSignPen = Pens.White;
		
		//BackColors
		public static Pen BackColorPen1;
		/// <summary>
		/// BackColorPen1 (dark, 10/15/20) and BackColorPen2 (lighter, 68/68/74) are created in the
		/// static constructor, and BackColorPen holds whichever is current.
		/// </summary>
		public static Pen BackColorPen2;
		public static Pen BackColorPen;

		public static Size TrainSize;
		public static Size EngineSize;
		public static int TrainFontSize;
		public static Pen TrainSoonReadyPen;
		public static Pen TrainWaitingPen;
		public static Pen TrainDefaultPen;
		public static Pen TrainInRoutePen;
		public static Pen EnginePen;

		
		public static int TrackTextFontSize;
		public static int StationSignFontSize;
		public static int StationSignFontSizeSmall;
		/// <summary>
		/// Declaration order matters in this block: static initializers run top to bottom, so
		/// TrackTextColor, SignalGreen and the track colors below read fields that must be declared
		/// above them, or they would see null or an empty Color.
		/// </summary>
		private static Pen TrackTextPen = new Pen(Brushes.White);
		public static Brush TrackTextColor = TrackTextPen.Brush;
		private static Color signalGreenClr = Color.FromArgb(0, 255, 30);
		public static Color SignalRedClr = Color.FromArgb(255, 40, 120);
		public static Color TrackWhite = Color.FromArgb(200, 200, 220);
		
		public static Pen SignalGreen = new Pen (signalGreenClr);

		//Track coloring
		public static Color TrackColorDefault = TrackWhite;
		/// <summary>
		/// The track colors set here are overwritten by the static constructor; TrackColorInRoute
		/// gets the same green again.
		/// </summary>
		public static Color TrackColorOccupied = SignalRedClr;
		public static Color TrackColorLine = Color.LightYellow;
		public static Color TrackColorInRoute = signalGreenClr;
		public static Color TrackColorSignalled = Color.LightYellow;
		
		//Sound files
		public static readonly SoundManager.ISound SoundBeep = new SoundManager.SoundFile(AppDirectory + "/sound/beep.wav");
		/// <summary>
		/// Sound objects are created during type initialization from files under
		/// AppDirectory/sound.
		/// </summary>
		public static readonly SoundManager.ISound SoundErrorMsg = new SoundManager.SoundFile(AppDirectory + "/sound/errormajor.wav");
		public static readonly SoundManager.ISound SoundBadAction = new SoundManager.SoundFile(AppDirectory + "/sound/errorminor.wav");
		public static readonly SoundManager.ISound SoundSuccess = new SoundManager.SoundFile(AppDirectory + "/sound/success.wav");
		public static readonly SoundManager.ISound SoundPhoneCall = new SoundManager.SoundFile(AppDirectory + "/sound/phone.wav");
		public static readonly SoundManager.ISound SoundWaiting = new SoundManager.SoundFile(AppDirectory + "/sound/waiting.wav");
		

		/// <summary>
		/// All state is static, so the private constructor keeps callers from creating instances.
		/// </summary>
		private Config() {}

		/// <summary>
		/// True selects the dark pen, false the lighter one.
		/// </summary>
		public static void SetBackColor(bool dark) {
			if (dark)
				BackColorPen = BackColorPen1;
			else
				BackColorPen = BackColorPen2;
		}

		/// <summary>
		/// Compares pen references, not colors: when BackColorPen is the first pen it becomes the
		/// second, and in any other case, including null, it becomes the first.
		/// </summary>
		public static void SwitchBackColor() {
			if (BackColorPen == BackColorPen1)
				BackColorPen = BackColorPen2;
			else
				BackColorPen = BackColorPen1;
		}

		/// <summary>
		/// Runs once, after all static field initializers and before the type is first used.
		/// Everything sits in one try, so an exception partway skips the remaining assignments and
		/// LoadFromReg, leaving those fields at their initializer or default values; the error is
		/// only logged.
		/// </summary>
		static Config() {
			Console.WriteLine("CONFIG");
			try {
				AppSettingsReader appReader = new AppSettingsReader();
				
				try {
					// Sets the Swedish culture on the thread that triggers initialization, which
					// changes culture-sensitive parsing such as float.Parse in GetSizeF; if the
					// culture cannot be created, the error is ignored.
					System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("sv-se");
				} catch {
										
				}
								

				
				Log.AddMessage(AppDirectory);

				EnableLogging = true;
				
				Log.AddMessage("Startup: " + BinDirectory);

								
				BackColorPen1 = new Pen (Color.FromArgb(10, 15,20));
				BackColorPen2 = new Pen (Color.FromArgb(68, 68,74));
				BackColorPen = BackColorPen1;

				TrackColorDefault = Color.FromArgb(190,190,190);
				TrackColorSignalled = TrackColorDefault;
				TrackColorLine = Color.FromArgb(140,140,130);
				TrackColorInRoute = signalGreenClr;
				// GetColor turns hex text into an opaque color; bad text gives green and a log
				// entry.
				TrackColorOccupied = GetColor("FF0000");

				TrainFontSize = 10;
				StationSignPen = new Pen(GetColor("F0FFFF"));
				
				SizeGridDetails = new SizeF(13,17);
				SizeGridOverview= new SizeF(2.6f,4);
				TrainSize = new Size(45,22);
				EngineSize = new Size(3,22);
				StationSignFontSize = 11;
				StationSignFontSizeSmall = 7;
				MaximumGameSpeed = 12;
				DefaultGameSpeed = 1;
				TrackTextFontSize = 9;

				TrainDefaultPen = new Pen (GetColor("CCCCAA"));
				TrainWaitingPen = new Pen (GetColor("FF0000"));
				TrainSoonReadyPen = new Pen (GetColor("FFDD00"));
				TrainInRoutePen = new Pen (GetColor("88FF77"));
				EnginePen = new Pen (GetColor("102599"));
					

				// Registry values are applied last, so they override the defaults set above.
				LoadFromReg();

				Log.AddMessage("Configuration loaded");
				


			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
		/// <summary>
		/// Reads the three user settings, using the given defaults for missing values. A value that
		/// fails to parse throws, and the catch resets all three, including those already read:
		/// width "1280" with sound "yes" ends as 1024 and true.
		/// </summary>
		public static void LoadFromReg() {
			try {
				// An out-of-range width such as "640" parses, but the setter ignores it and the
				// current width stays.
				ScreenWidth = int.Parse(ReadSetting("intWidth", "1024"));
				EnableSound = bool.Parse(ReadSetting("bolSound","True"));
				AutomatBorder = bool.Parse(ReadSetting("bolAutomatB","True"));
			} catch (Exception ex) {
				Log.AddMessage(ex);
				ScreenWidth = 1024;
				EnableSound= true;
				AutomatBorder = true;
			}
		}

		/// <summary>
		/// Bounds are strict: 1920 is stored, while 800 and 2000 are silently dropped and the
		/// previous width stays.
		/// </summary>
		public static int ScreenWidth {
			get {return screenWidth;}
			set {
				if (value > 800 && value < 2000)
					screenWidth = value;
			}
		}
		
		/// <summary>
		/// Application.StartupPath, the folder holding the executable.
		/// </summary>
		public static string BinDirectory {
			get {
				return Application.StartupPath;
			}
		}

		/// <summary>
		/// Parent of BinDirectory, so C:\Sim\bin gives C:\Sim; every data, help, sound and game
		/// path is built from this.
		/// </summary>
		public static string AppDirectory {
			get {
				return Directory.GetParent(BinDirectory).ToString();
			}
		}

		/// <summary>
		/// Each Get helper reads a typed value through AppSettingsReader; on a missing key or a
		/// failed conversion it logs and returns a fallback: "" here, 0 for ints, false for bools,
		/// 1 for floats, green for colors and 1 by 1 for sizes.
		/// </summary>
		private static string GetString(AppSettingsReader appReader, string key) {
			string returnValue = "";
			try {
				returnValue = (string)appReader.GetValue(key,typeof(string));
			} catch (Exception ex) {
				Log.AddMessage("Couldn't read string "+key+ex.Message);
			}

			return returnValue;
		}

		private static int GetInt(AppSettingsReader appReader, string key) {
			int returnValue = 0;
			try {
				returnValue = (int)appReader.GetValue(key,typeof(int));
			} catch (Exception ex) {
				Log.AddMessage("Couldn't read int "+key+ex.Message);
			}

			return returnValue;
		}

		private static bool GetBool(AppSettingsReader appReader, string key) {
			bool returnValue = false;
			try {
				returnValue = (bool)appReader.GetValue(key,typeof(bool));
			} catch (Exception ex) {
				Log.AddMessage("Couldn't read bool "+key+ex.Message);
			}

			return returnValue;
		}

		private static float GetFloat(AppSettingsReader appReader, string key) {
			float returnValue = 1;
			try {
				returnValue = (float)appReader.GetValue(key,typeof(float));
			} catch (Exception ex) {
				Log.AddMessage("Couldn't read float "+key+ex.Message);
			}

			return returnValue;
		}

		/// <summary>
		/// Parses hex RGB text: "FF0000" gives 0x00FF0000, ORing in 255 &lt;&lt; 24 makes it
		/// 0xFFFF0000 (opaque red), and FromArgb(255, ...) forces alpha 255 again. With eight-digit
		/// text, the forced alpha replaces the top byte.
		/// </summary>
		private static Color GetColor(string hexVal) {
			Color	returnValue = Color.Green;
			System.Globalization.NumberStyles style = System.Globalization.NumberStyles.HexNumber;
			try {
				returnValue = Color.FromArgb(255,
					Color.FromArgb((Int32) UInt32.Parse(hexVal, style) | (255 << 24)));
			} catch (Exception ex) {
				Log.AddMessage("Couldn't read color "+hexVal+ex.Message);
			}

			return returnValue;
		}

		/// <summary>
		/// Same conversion as GetColor(string), but the hex text comes from the config key; a
		/// missing key or bad text gives green.
		/// </summary>
		private static Color GetColor(AppSettingsReader appReader, string key) {
			Color	returnValue = Color.Green;
			System.Globalization.NumberStyles style = System.Globalization.NumberStyles.HexNumber;
			try {
				returnValue = Color.FromArgb(255,
					Color.FromArgb((Int32) UInt32.Parse((string)appReader.GetValue(key,typeof(string)), style) | (255 << 24)));
			} catch (Exception ex) {
				Log.AddMessage("Couldn't read color "+key+ex.Message);
			}

			return returnValue;
		}

		/// <summary>
		/// Expects "width:height", so "13:17" gives 13 by 17. A missing key makes GetString return
		/// "", whose split has one empty part; float.Parse then throws and 1 by 1 is kept. If only
		/// the height fails, the parsed width stays with height 1. Parsing follows the thread
		/// culture's decimal separator.
		/// </summary>
		private static SizeF GetSizeF(AppSettingsReader appReader, string key) {
			SizeF returnValue = new SizeF(1,1);
			try {
				string[] points = GetString(appReader,key).Split(':');
				returnValue.Width = float.Parse(points[0]);
				returnValue.Height = float.Parse(points[1]);
			} catch (Exception ex) {
				Log.AddMessage("Couldn't read SizeF "+key+ex.Message);
			}
			
			return returnValue;
		}

		/// <summary>
		/// Casting drops each fraction, so 2.6 by 4 becomes 2 by 4.
		/// </summary>
		private static Size GetSize(AppSettingsReader appReader, string key) {
			SizeF valF = GetSizeF(appReader,key);
			return new Size((int)valF.Width,(int)valF.Height);
		}

		/// <summary>
		/// An empty subdir returns AppDirectory itself with no trailing slash; "data" gives
		/// AppDirectory + "/data".
		/// </summary>
		public static string MapDirectory(string subdir) {
			if (subdir == "")
				return AppDirectory;
			else return AppDirectory + "/" + subdir;
		}

		/// <summary>
		/// Always inserts a slash, so an empty subpath yields a path ending in "/".
		/// </summary>
		public static string MapFilePath(string subpath) {
			return AppDirectory + "/" + subpath;
		}

		/// <summary>
		/// Opens the key under HKEY_CURRENT_USER, creating it if absent, and reads one value. A
		/// missing value returns strDefault. A non-string value fails the cast; that, like any
		/// registry error, is logged and strDefault is returned.
		/// </summary>
		public static string ReadSetting(string strSetting, string strDefault) {
			string strRet = strDefault;
			try {
				string val;
				// The using block closes the key before the value is checked.
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\DALVIVIK\Hallsberg"))
					val = (string) key.GetValue(strSetting);
				if (val != null)
					strRet = val;
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
			return strRet;
		}
		
		/// <summary>
		/// Writes strValue as a string value under the same key ReadSetting uses, creating the key
		/// if needed; failures are only logged, so the caller gets no signal.
		/// </summary>
		public static void StoreSetting(string strSetting, string strValue) {
			try {
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\DALVIVIK\Hallsberg"))
					key.SetValue(strSetting,strValue);
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
	}	
}
