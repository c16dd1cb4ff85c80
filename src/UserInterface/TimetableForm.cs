/*
 * Resizable, modeless timetable window: LoadData fetches the simulation's current timetable as
 * text into a read-only monospace text box, which can then be saved to a text file or printed.
 * Printing works through the shared myReader: the print button starts a fresh reader over the
 * text, and each PrintPage call consumes the next page's worth of lines from it. Closing only
 * hides the window, so the same instance and its contents are reused by ShowForm.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Printing;

namespace UserInterface
{
    public class TimetableForm : DialogTemplate
    {
        

        /// <summary>
        /// Orders ListView items by the trimmed text of one subitem column. Column 0 is parsed as
        /// integers, so "9" sorts before "10", while other columns use String.Compare, under which
        /// "10" comes before "9". Column 0 text must parse as an Int32 or Compare throws.
        /// </summary>
        private class ListViewItemComparer : IComparer
        {
            private int col;
            public ListViewItemComparer()
            {
                col = 0;
            }
            public ListViewItemComparer(int column)
            {
                col = column;
            }
            public int Compare(object x, object y)
            {
                string strx = ((ListViewItem)x).SubItems[col].Text.Trim();
                string stry = ((ListViewItem)y).SubItems[col].Text.Trim();
                if (col == 0)
                {
                    int x1 = Int32.Parse(strx);
                    int y1 = Int32.Parse(stry);
                    if (x1 > y1)
                        return 1;
                    else if (x1 < y1)
                        return -1;
                    else
                        return 0;
                }
                return String.Compare(strx, stry);
            }
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.PrintDialog printDialog1;
        private System.Drawing.Printing.PrintDocument printDocument1;
        /// <summary>
        /// Reader shared between the print click and successive PrintPage calls; its position
        /// carries over from one page to the next.
        /// </summary>
        private StringReader myReader = new StringReader("");

        private Simulator.Simulation sim;
        private System.Windows.Forms.Button buttonPrint;
        private System.Windows.Forms.Button buttonSave;
        
        public TimetableForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Overrides the designer font with a monospace one so the timetable's text columns
            // line up.
            textBox1.Font = Simulator.Fonts.FontManager.CreateMonospaceFont(9f);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.buttonPrint = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(488, 288);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(105, 40);
            // 
            // textBox1
            // 
            this.textBox1.AcceptsReturn = true;
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.BackColor = System.Drawing.Color.White;
            this.textBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.textBox1.ForeColor = System.Drawing.Color.Black;
            this.textBox1.Location = new System.Drawing.Point(8, 8);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(584, 272);
            this.textBox1.TabIndex = 2;
            this.textBox1.Text = "textBox1";
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // printDialog1
            // 
            this.printDialog1.Document = this.printDocument1;
            // 
            // printDocument1
            // 
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
            // 
            // buttonPrint
            // 
            this.buttonPrint.BackColor = System.Drawing.SystemColors.Control;
            this.buttonPrint.Location = new System.Drawing.Point(256, 288);
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.Size = new System.Drawing.Size(96, 40);
            this.buttonPrint.TabIndex = 3;
            this.buttonPrint.Text = "Skriv ut";
            this.buttonPrint.Visible = false;
            this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.BackColor = System.Drawing.SystemColors.Control;
            this.buttonSave.Location = new System.Drawing.Point(376, 288);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(96, 40);
            this.buttonSave.TabIndex = 4;
            this.buttonSave.Text = "Spara till fil";
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // TimetableForm
            // 
            this.AcceptButton = null;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(608, 332);
            this.ControlBox = true;
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonPrint);
            this.Controls.Add(this.textBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.KeyPreview = true;
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.MinimumSize = new System.Drawing.Size(100, 100);
            this.Name = "TimetableForm";
            this.ShowInTaskbar = true;
            this.Text = "Tidtabell";
            this.TopMost = true;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.CurrentDeparturesForm_Closing);
            this.Load += new System.EventHandler(this.TimetableForm_Load);
            this.Controls.SetChildIndex(this.textBox1, 0);
            this.Controls.SetChildIndex(this.buttonPrint, 0);
            this.Controls.SetChildIndex(this.buttonClose, 0);
            this.Controls.SetChildIndex(this.buttonSave, 0);
            this.ResumeLayout(false);

        }
        #endregion

        #region Events
        private void buttonClose_Click(object sender, System.EventArgs e)
        {
            Hide();
        }

        private void CurrentDeparturesForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Hide();
            e.Cancel = true;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Non-modal: brings an already visible window to the front instead of showing it again.
        /// </summary>
        public override void ShowForm()
        {

            //if not visible show, else just focus.
            if (Visible)
                Activate();
            else
                this.Show();
        }

        public void LoadData(Simulator.Simulation sim)
        {
            RefreshData(sim);
        }

        /// <summary>
        /// Replaces the text box content wholesale, so reloading discards any earlier text.
        /// </summary>
        private void RefreshData(Simulator.Simulation sim)
        {
            this.sim = sim;
            textBox1.Text = sim.GetCurrentTimetable();
        }


        #endregion

        private void checkTopMost_CheckedChanged(object sender, System.EventArgs e)
        {
        }

        private void listView1_DoubleClick(object sender, System.EventArgs e)
        {
        }

        private void TimetableForm_Load(object sender, System.EventArgs e)
        {
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Passing false means the clipboard copy is not kept after the application exits.
                Clipboard.SetDataObject(this.textBox1.Text, false);
            }
            catch
            {
            }
        }

        private void textBox1_TextChanged(object sender, System.EventArgs e)
        {
        }

        private void button1_Click_1(object sender, System.EventArgs e)
        {
            try
            {
                this.textBox1.SelectAll();
                this.textBox1.Copy();
                // Clears the selection that SelectAll made so the text does not stay highlighted.
                this.textBox1.Select(0,0);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void buttonPrint_Click(object sender, System.EventArgs e)
        {
            // A new reader over the current text makes each print job start from the first line.
            myReader = new StringReader(textBox1.Text);
            DialogResult result = printDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                printDocument1.Print();
            }
        }

        /// <summary>
        /// Fills one page per call. Example: a margin height of 900 and a font height of 6 give 150
        /// lines per page, so a 400-line text prints as 150, 150 and 100 lines.
        /// </summary>
        private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs ev)
        {

            try
            {
                int printed = 0;

                float xpos = ev.MarginBounds.Left;
                float topMargin = ev.MarginBounds.Top;

                string line = null;



                Font printFont = Simulator.Fonts.FontManager.CreateMonospaceFont(4f);
                SolidBrush printBrush = new SolidBrush(Color.Black);

                // Calculate the number of lines per page.
                float linesPerPage = ev.MarginBounds.Height / printFont.GetHeight(ev.Graphics);

                // Stops at a full page or at the end of the text; in the full-page case, line
                // still holds the last printed line, which the HasMorePages check below relies on.
                while (printed < linesPerPage && (line = myReader.ReadLine()) != null)
                {
                    float ypos = topMargin + printed * printFont.GetHeight(ev.Graphics);
                    ev.Graphics.DrawString(line, printFont, printBrush, xpos, ypos, new StringFormat());
                    printed++;
                }


                // If more lines exist, print another page.
                if (line != null)
                    ev.HasMorePages = true;
                else
                    ev.HasMorePages = false;
                // The font and brush are created per page and disposed here.
                printBrush.Dispose();
                printFont.Dispose();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                // Cancels the remaining pages after an error.
                ev.Cancel = true;
            }
        }

        private void buttonSave_Click(object sender, System.EventArgs e)
        {
            StreamWriter writer = null;
            try
            {
                SaveFileDialog diag = new SaveFileDialog();
                diag.FileName = "tidtabell";
                diag.Filter = "Text|*.txt";
                diag.Title = "Spara tidtabell";
                if (diag.ShowDialog() != DialogResult.OK) return;
                string data = this.textBox1.Text;
                // Passing false overwrites an existing file rather than appending to it.
                writer = new StreamWriter(diag.FileName, false);
                writer.Write(data);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                // Also runs after the early return on a cancelled dialog, when writer is still
                // null.
                if (writer != null) writer.Close();
            }
        }

    }


}
