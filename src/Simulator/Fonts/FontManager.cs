/*
 * Chooses font families once, in the static constructor, and makes fonts from them. It takes the
 * first installed family among Arial, Helvetica and Microsoft Sans Serif, and falls back to the
 * generic sans-serif family when none of these is installed or the lookup throws. Monospace fonts
 * always use the generic monospace family.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Simulator.Fonts
{
	[Serializable()]
	public class FontManager
	{
		private static string[] families;
		private static FontFamily defaultFamily;
		private static FontFamily defaultMonospaceFamily;

		private FontManager()
		{
		}

		static FontManager()
		{
			families = new string[3] { "Arial", "Helvetica","Microsoft Sans Serif" };
			defaultFamily = FontFamily.GenericSansSerif;
			defaultMonospaceFamily = FontFamily.GenericMonospace;

			try
			{
				ArrayList names = new ArrayList();

				foreach (FontFamily f in FontFamily.Families)
					names.Add(f.Name);

				FontFamily family = null;

				for (int i = 0; i < families.Length; i++)
				{
					if (names.Contains(families[i]))
					{
						family = new FontFamily(families[i]);
						break;
					}
				}

				if (family!=null)
					defaultFamily = family;

				Log.AddMessage("Defaultfamily: "+defaultFamily.Name);

			}
			catch (Exception ex)
			{
				Log.AddMessage(ex);
			}
		}

		public static Font CreateFont()
		{
			return new Font(defaultFamily, 12);
		}

		public static Font CreateFont(float size)
		{
			return new Font(defaultFamily, size);
		}

		public static Font CreateMonospaceFont(float size)
		{
			return new Font(defaultMonospaceFamily, size);
		}


		public static Font CreateFont(float size, FontStyle style)
		{
			try
			{
				// An unavailable style falls back to the regular font at the same size. Any
				// exception returns a 10-point generic sans-serif font instead.
				if (defaultFamily.IsStyleAvailable(style))
				{
					return new Font(defaultFamily, size, style);
				}
				else
				{
					return new Font(defaultFamily, size);
				}
			}
			catch (Exception ex)
			{
				Log.AddMessage(ex);
				return new Font(FontFamily.GenericSansSerif,10);
			}
		}
	}
}
