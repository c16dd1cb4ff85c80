/*
 * Modal settings dialog that edits the global Configuration.Config for sound, screen width and the
 * AutomatBorder flag. ShowForm copies the current config values into the controls and then opens
 * the dialog. Each control's change handler writes its value back to Config and stores it with
 * StoreSetting under its own key; a width change also refits the simulation. Closing only hides
 * the form, so one instance is reused across calls.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace UserInterface
{
	public class SettingsForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Simulation passed to the constructor, used only to refit the view when the width
        /// changes.
        /// </summary>
        private Simulator.Simulation sim;
		private System.ComponentModel.Container components = null;
		protected System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.CheckBox chkSound;		
        private System.Windows.Forms.ComboBox cmbResolution;
		private System.Windows.Forms.Label lblResolution;
		private System.Windows.Forms.CheckBox chkAutomatBorder;

		
		// Instantiate
		public SettingsForm(Simulator.Simulation sim)
		{
			//
			// Required for Windows Form Designer support
			//
            InitializeComponent();
            this.sim=sim;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SettingsForm));
            this.buttonClose = new System.Windows.Forms.Button();
            this.chkSound = new System.Windows.Forms.CheckBox();
            this.cmbResolution = new System.Windows.Forms.ComboBox();
            this.lblResolution = new System.Windows.Forms.Label();
            this.chkAutomatBorder = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // buttonClose
            // 
            this.buttonClose.BackColor = System.Drawing.SystemColors.Control;
            this.buttonClose.Location = new System.Drawing.Point(168, 192);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(88, 32);
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "Stäng";
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // chkSound
            // 
            this.chkSound.Checked = true;
            this.chkSound.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSound.Location = new System.Drawing.Point(40, 16);
            this.chkSound.Name = "chkSound";
            this.chkSound.TabIndex = 2;
            this.chkSound.Text = "Ljudeffekter";
            this.chkSound.CheckedChanged += new System.EventHandler(this.chkSound_CheckedChanged);
           
            //
            // cmbResolution
            // 
            this.cmbResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbResolution.Items.AddRange(new object[] {
														"1024",
														"1152",
														"1280",
														"1360"});
            this.cmbResolution.Location = new System.Drawing.Point(40, 128);
            this.cmbResolution.Name = "cmbResolution";
            this.cmbResolution.Size = new System.Drawing.Size(152, 24);
            this.cmbResolution.TabIndex = 3;
            this.cmbResolution.SelectedIndexChanged += new System.EventHandler(this.cmbResolution_SelectedIndexChanged);
            // 
            // lblResolution
            // 
            this.lblResolution.Location = new System.Drawing.Point(40, 104);
            this.lblResolution.Name = "lblResolution";
            this.lblResolution.Size = new System.Drawing.Size(184, 23);
            this.lblResolution.TabIndex = 4;
            this.lblResolution.Text = "Skärmupplösning (bredd)";
            // 
            // chkAutomatBorder
            // 
            this.chkAutomatBorder.Checked = true;
            this.chkAutomatBorder.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutomatBorder.Location = new System.Drawing.Point(40, 48);
            this.chkAutomatBorder.Name = "chkAutomatBorder";
            this.chkAutomatBorder.Size = new System.Drawing.Size(216, 40);
            this.chkAutomatBorder.TabIndex = 5;
            this.chkAutomatBorder.Text = "Automatiska tågvägar från angränsande stationer/linjer";
            this.chkAutomatBorder.CheckedChanged += new System.EventHandler(this.chkAutomatBorder_CheckedChanged);
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.buttonClose;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.BackColor = System.Drawing.Color.DarkGray;
            this.ClientSize = new System.Drawing.Size(278, 234);
            this.ControlBox = false;
            this.Controls.Add(this.chkAutomatBorder);
            this.Controls.Add(this.lblResolution);
            this.Controls.Add(this.cmbResolution);
          
            this.Controls.Add(this.chkSound);
            this.Controls.Add(this.buttonClose);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Inställningar";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.DialogTemplate_Closing);
            this.Load += new System.EventHandler(this.DialogTemplate_Load);
            this.ResumeLayout(false);

        }
		#endregion

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
            this.Hide();
        }

		// Run Dialog
		public virtual void ShowForm()
		{
									
			//set to current value
			chkSound.Checked = Simulator.Configuration.Config.EnableSound;
            // Setting Text on a DropDownList combo selects the matching item, which can raise
            // SelectedIndexChanged and so refit the simulation. Likewise, assigning Checked here
            // can fire the checkbox handlers, which store the same value back.
            cmbResolution.Text = Simulator.Configuration.Config.ScreenWidth.ToString();
            chkAutomatBorder.Checked = Simulator.Configuration.Config.AutomatBorder;

			ShowDialog();
		}

		private void DialogTemplate_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.Hide();
			// Cancelling the close keeps the form and its controls alive for the next ShowForm
			// call.
			e.Cancel = true;
		}

		private void DialogTemplate_Load(object sender, System.EventArgs e)
		{
		}

		private void chkSound_CheckedChanged(object sender, System.EventArgs e)
		{
			try
			{
				//Set enable sound
				Simulator.Configuration.Config.EnableSound=chkSound.Checked;
				Simulator.Configuration.Config.StoreSetting("bolSound",chkSound.Checked.ToString());
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

        private void cmbResolution_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                
                // The list holds only numeric widths such as 1280, so parsing a selected item
                // succeeds; any failure here or in the calls below is shown in the message box.
                Simulator.Configuration.Config.ScreenWidth = Int32.Parse(cmbResolution.Text);
                Simulator.Configuration.Config.StoreSetting("intWidth", Simulator.Configuration.Config.ScreenWidth.ToString());
                sim.FitOnScreen(Simulator.Configuration.Config.ScreenWidth);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void chkAutomatBorder_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                Simulator.Configuration.Config.AutomatBorder = chkAutomatBorder.Checked;
                Simulator.Configuration.Config.StoreSetting("bolAutomatB", chkAutomatBorder.Checked.ToString());

            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
	}	
}
