/*
 * Simulates a cooling circuit as a singly linked chain of VVS components and draws it on the form.
 * The constructor builds every node first and then the pump, valves, filter and VVXL, linking each
 * after the one before it. Paint walks the chain to draw it. Each 200 ms timer tick walks the
 * chain to print values and advance the simulation. A mouse-down stores the component under the
 * cursor in klickad_komponent, and the menu handlers then send open, close or a new gt to it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Threading;

namespace Kyldemo
{
	/// <summary>
	/// Form1 innefattar hela kylsystemet.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Head of the component chain; every traversal starts here and follows nextkomp until
		/// null.
		/// </summary>
		private VVS first;
		/// <summary>
		/// Set on every mouse-down, null on a miss; the menus are only shown when it is non-null,
		/// so their handlers see a component.
		/// </summary>
		private VVS klickad_komponent;
		private NOD n1,n2,n3,n4,n5,n6,n7,n8;
		private VENTIL v1,v2,v3,v4,v5;
		private PUMP p1;
		private VVXL vx1;
		private FILTER f1;
		private	System.Drawing.Graphics Canvas;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.ContextMenu VentilMeny;
		private System.Windows.Forms.ContextMenu PumpMeny;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Builds the circuit; the list runs in creation order, nodes first.
		/// </summary>
		public Form1()
		{
			InitializeComponent();
			// One Graphics for the whole form, shared by all components, which draw straight onto
			// the window outside Paint as well.
			Canvas=CreateGraphics();
			// n2 to n6 are reglerbar and adjust their pressure to the flow balance; n1, n7 and n8
			// keep pressure 1.0 and act as fixed boundaries.
			first=n1=new NOD("N1",20,300,Canvas,null,1.0,false);
			n2=new NOD("N2",150,300,Canvas,n1,1.0,true);
			n3=new NOD("N3",270,300,Canvas,n2,1.0,true);
			n4=new NOD("N4",390,300,Canvas,n3,1.0,true);
			n5=new NOD("N5",510,300,Canvas,n4,1.0,true);
			n6=new NOD("N6",630,300,Canvas,n5,1.0,true);
			n7=new NOD("N7",750,300,Canvas,n6,1.0,false);
			n8=new NOD("N8",390,500,Canvas,n7,1.0,false);
			// The pump is linked after n8, so the chain continues from the nodes into the flow
			// components; it moves flow from n1 to n2.
			p1=new PUMP("P1",90,300,Canvas,n8,n1,n2,10,3,0.2);
			v1=new VENTIL("V1",210,300,Canvas,p1,n2,n3,10,0.1,1);
			v2=new VENTIL("V2",330,300,Canvas,v1,n3,n4,10,0.1,1);
			v3=new VENTIL("V3",690,300,Canvas,v2,n6,n7,10,0.1,1);
			// V4 and V5 start closed (vpos 0); together with V2 they form the path F1 switches
			// when it clogs.
			v4=new VENTIL("V4",390,400,Canvas,v3,n4,n8,10,0.1,0);
			v5=new VENTIL("V5",390,120,Canvas,v4,n3,n5,10,0.1,0);
			// F1 gets V2, V4 and V5 so its autorens logic can switch them itself.
			f1=new FILTER("F1",450,300,Canvas,v5,n4,n5,10,v2,v4,v5,true);
			vx1=new VVXL("VX1",570,300,Canvas,f1,n5,n6,10);
		}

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

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.VentilMeny = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.PumpMeny = new System.Windows.Forms.ContextMenu();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			// 
			// timer
			// 
			this.timer.Enabled = true;
			this.timer.Interval = 200;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// VentilMeny
			// 
			this.VentilMeny.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
					   this.menuItem1,
					   this.menuItem2,
					   this.menuItem3});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "Öppna";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "Stäng";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "Gtidkonst";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// PumpMeny
			// 
			this.PumpMeny.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
					   this.menuItem4,
					   this.menuItem5,
					   this.menuItem6});
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 0;
			this.menuItem4.Text = "Starta";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 1;
			this.menuItem5.Text = "Stoppa";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 2;
			this.menuItem6.Text = "Gtidskonst";
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// Form1
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(790, 571);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximumSize = new System.Drawing.Size(800, 600);
			this.Name = "Form1";
			this.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Kylsystem av Nils Exempel";
			this.TransparencyKey = System.Drawing.Color.FromArgb(192, 0, 192);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Kylsystem_Paint);
		}

		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		private void Kylsystem_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			VVS komp=first;
			if (komp != null){
				do {
					komp.rita();
					komp=komp.nextkomp();
				} while (komp !=null);
			}
		}

		private void timer_Tick(object sender, System.EventArgs e)
		{
			VVS komp=first;
			if (komp != null){
				do {
					komp.display();
					// Interval is in milliseconds, so dt is 0.2 s. Nodes come first in the chain,
					// so they settle on the flows gathered in the previous tick before components
					// add this tick's flows.
					komp.dynamik(timer.Interval*0.001);
					komp=komp.nextkomp();
				} while (komp !=null);
			}
		}


		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			klickad_komponent.close();
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			klickad_komponent.open();
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			// The dialog starts at the component's current gt and writes a new one back through
			// set_gt on OK.
			Gtid gtid=new Gtid(klickad_komponent.get_gt(),klickad_komponent);
			gtid.ShowDialog();
			gtid.Dispose();
		}

		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			klickad_komponent.open();
		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			klickad_komponent.close();
		}

		private void menuItem6_Click(object sender, System.EventArgs e)
		{
			Gtid gtid=new Gtid(klickad_komponent.get_gt(),klickad_komponent);
			gtid.ShowDialog();
			gtid.Dispose();
		}

		private void Form1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			VVS komp=first;
			// The first component whose klick returns non-null wins; only VENTIL and PUMP override
			// klick, so clicks on the other components fall through.
			while (komp != null && komp.klick(e.X,e.Y) == null)
				komp=komp.nextkomp();
			klickad_komponent=komp;
			if (komp != null){
				if (komp.is_pump()){
					// The menu opens 20 px left of and 60 px above the component's centre.
					PumpMeny.Show(this,new Point(komp.get_x()-20,komp.get_y()-60));
				}else{
					VentilMeny.Show(this,new Point(komp.get_x()-20,komp.get_y()-60));
				}
			}
		}
	}
}
