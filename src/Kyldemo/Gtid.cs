/*
 * Modal dialog that edits the gt value of one VVS component. The constructor loads the current gt
 * into the NumericUpDown. OK writes the chosen value back through set_gt, and Cancel closes
 * without changing anything.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Kyldemo
{
	/// <summary>
	/// Summary description for Gtid.
	/// </summary>
	
	public partial class Gtid : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button OK_button;
		private System.Windows.Forms.Button Cancel_button;
		private System.Windows.Forms.NumericUpDown gt_updown;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public Gtid(double gt,VVS komp)
		{
			InitializeComponent();
			this.komp=komp;
			// NumericUpDown.Value throws ArgumentOutOfRangeException for values outside the
			// control's Minimum and Maximum.
			gt_updown.Value=new decimal(gt);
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

		private void OK_button_Click(object sender, System.EventArgs e)
		{
			this.Close();
			// The value is read after Close; the control still holds it until the dialog is
			// disposed.
			komp.set_gt((double)gt_updown.Value);
		}

		private void Cancel_button_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		private VVS komp;
	}
}
