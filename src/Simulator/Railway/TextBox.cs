/*
 * Draws free-standing centred text with no track role. All instances and subclasses share four
 * fonts created once in the static constructor; a creation failure is only logged, and drawing
 * with a null font then throws into the silent catch. Draw prefers highlight (bold, upper case),
 * then italic (yellow), then plain bold, while the overview shows only ShortText. OnMe always
 * returns false, so clicks never select a text box.
 */
using System;
using System.Drawing;
using Simulator.Configuration;
using Simulator.Drawing;
using Simulator.Fonts;
using Simulator.Geometry;

namespace Simulator.Railway
{
	/// <summary>
	/// Without structural meaning. Is only drawn. Centered.
	/// </summary>
	[Serializable]
	public class TextBox : Node, IDrawable
	{
		protected static Font myFont, myFontHighlight, myFontSmall, myFontItalic;
		static TextBox()
		{
			try
			{
				myFont = FontManager.CreateFont(Config.StationSignFontSize, FontStyle.Bold);
				myFontItalic = FontManager.CreateFont(Config.StationSignFontSize, FontStyle.Italic);
				myFontSmall = FontManager.CreateFont(Config.StationSignFontSizeSmall);
				myFontHighlight = FontManager.CreateFont(Config.StationSignFontSize, FontStyle.Bold);
			}
			catch(Exception ex)
			{
				Log.AddMessage(ex);
			}
		}

		private string text = "";
		private string shortText = "";
		private bool highlight;
		protected bool italic = true;

		public TextBox(NodeData data) : base(data)
		{
			Text = data.Text;
			ShortText = "";
		}

		public bool HighLight
		{
			get { return highlight; }
			set { highlight = value; }
		}

		public string Text
		{
			get { return text;}
			set { text = value;}
		}

		public string ShortText
		{
			get { return shortText;}
			set { shortText = value;}
		}

		public override void DrawOverview(Graphics g, Point offs)
		{
			try
			{
				// The constructor sets ShortText to "", so a plain text box is absent from the
				// overview unless something sets it.
				if (shortText == "")
					return;
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Center;
				
				Font fnt = myFontSmall;

				Point p = GetScreenPointOverview(offs);
				// Only horizontal alignment is set, so the point is lifted by half the font height
				// to centre the text vertically.
				p.Y -= (int)(fnt.GetHeight()/2);
				g.DrawString(shortText, fnt, Config.StationSignPen.Brush, p, format);
			}
			catch
			{}
		}

		public override void Draw(Graphics g, Point offs)
		{
			try
			{
				Font fnt = myFont;
				string t = Text;
				Brush b = Config.StationSignPen.Brush;
				// Highlight takes precedence over italic.
				if (highlight)
				{
					fnt = myFontHighlight;
					t = t.ToUpper();
				}
				else if (italic)
				{
					fnt = myFontItalic;
					b = Brushes.Yellow;
				}
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				
				
				Point p = GetScreenPoint(offs);
				p.Y -= 2; // Base correction!!!
				g.DrawString(t, fnt, b, p, format);
				format.Dispose();
			}
			catch
			{}
		}

		public override bool OnMe(Point scrPoint)
		{
			return false;
		}

		public override string ToString()
		{
			return "";
		}
	}
}
