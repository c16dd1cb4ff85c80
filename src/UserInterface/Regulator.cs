/*
 * A gray TrackBar whose IsInputChar and IsInputKey overrides return false for every character and
 * key.
 */
using System.Drawing;
using System.Windows.Forms;

namespace UserInterface
{
	public class Regulator : TrackBar
	{
		public Regulator()
		{
            this.BackColor=Color.Gray;
		}

        protected override bool IsInputChar(char charCode)
        {
            return false;
        }


        protected override bool IsInputKey(Keys keyData)
        {
            return false;
        }
	}
}
