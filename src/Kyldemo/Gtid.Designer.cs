namespace Kyldemo
{
	public partial class Gtid
	{
		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.OK_button = new System.Windows.Forms.Button();
			this.Cancel_button = new System.Windows.Forms.Button();
			this.gt_updown = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.gt_updown)).BeginInit();
			this.SuspendLayout();
			// 
			// OK_button
			// 
			this.OK_button.Location = new System.Drawing.Point(16, 56);
			this.OK_button.Name = "OK_button";
			this.OK_button.Text = "OK";
			this.OK_button.Click += new System.EventHandler(this.OK_button_Click);
			// 
			// Cancel_button
			// 
			this.Cancel_button.Location = new System.Drawing.Point(104, 56);
			this.Cancel_button.Name = "Cancel_button";
			this.Cancel_button.Text = "Avbryt";
			this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
			// 
			// gt_updown
			// 
			this.gt_updown.DecimalPlaces = 2;
			this.gt_updown.Increment = new decimal(new int[] {1, 0, 0, 131072});
			this.gt_updown.Location = new System.Drawing.Point(16, 16);
			this.gt_updown.Maximum = new decimal(new int[] {10, 0, 0, 0});
			this.gt_updown.Name = "gt_updown";
			this.gt_updown.Size = new System.Drawing.Size(163, 20);
			// 
			// Gtid
			// 
			this.ClientSize = new System.Drawing.Size(196, 94);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
					   this.gt_updown,
					   this.OK_button,
					   this.Cancel_button});
			this.Name = "Gtid";
			this.Text = "Gtidkonst";
			((System.ComponentModel.ISupportInitialize)(this.gt_updown)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
