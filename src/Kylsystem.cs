/// <summary>
/// Models the circuit as pressure nodes (NOD) joined by flow components (VENTIL, PUMP, FILTER,
/// VVXL), all linked in one chain through VVS.next. Each step, a component computes its flow from
/// the pressure difference of its two nodes. It subtracts that flow from its inlet node's sum and
/// adds it to its outlet node's sum. A regulated node then moves its pressure with an adaptive
/// integrating law, which pushes its net flow toward zero. The base virtual methods do nothing or
/// return null, 0 or false, so each subclass overrides only what it uses.
/// </summary>
public unsafe class VVS
{
	/// <summary>
	/// Set by the following component's constructor; null at the end of the chain.
	/// </summary>
	private VVS next;
	protected sbyte* namn;
	protected int x, y;
	protected System.Drawing.Graphics Canvas;

	/// <summary>
	/// The new component is linked in after forra, the one created before it (null for the first).
	/// </summary>
	public VVS(string namn, int x, int y, System.Drawing.Graphics Canvas, VVS forra)
	{
		// The name is kept as a zero-terminated ANSI buffer in unmanaged memory; new string(namn)
		// reads it back up to the zero.
		this.namn=(sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(namn);
		this.x=x;
		this.y=y;
		this.Canvas=Canvas;
		// Linking here makes construction order the chain order.
		if (forra != null)
			forra.next=this;
	}

	public virtual int get_x()
	{
		return x;
	}

	public virtual int get_y()
	{
		return y;
	}

	public virtual void rita()
	{
	}

	public virtual void dynamik(double dt)
	{
	}

	public virtual void display()
	{
	}

	public virtual VVS klick(int mx, int my)
	{
		return null;
	}

	public virtual void open()
	{
	}

	public virtual void close()
	{
	}

	public virtual bool is_pump()
	{
		return false;
	}

	public virtual void set_gt(double GT)
	{
	}

	public virtual double get_gt()
	{
		return 0;
	}

	public VVS nextkomp()
	{
		return next;
	}

	/// <summary>
	/// Clears the area at (px, py) to the form's background, then writes varde there with two
	/// decimals.
	/// </summary>
	protected void skriv(double varde, int px, int py)
	{
		// The 40×13 background rectangle erases the previous number, since display redraws values
		// every tick without a full repaint.
		Canvas.FillRectangle(System.Drawing.SystemBrushes.Control,px,py,40,13);
		Canvas.DrawString(varde.ToString("F2"),System.Drawing.SystemFonts.DefaultFont,
		                  System.Drawing.Brushes.Black,px,py);
	}

	/// <summary>
	/// The pipes from in_ to this component and on to ut, and its name at (px, py).
	/// </summary>
	protected void rita_ror(VVS in_, VVS ut, int px, int py)
	{
		Canvas.DrawLine(System.Drawing.Pens.Black,in_.get_x(),in_.get_y(),x,y);
		Canvas.DrawLine(System.Drawing.Pens.Black,x,y,ut.get_x(),ut.get_y());
		Canvas.DrawString(new string(namn),System.Drawing.SystemFonts.DefaultFont,
		                  System.Drawing.Brushes.Black,px,py);
	}

}



unsafe class NOD : VVS
{
	/// <summary>
	/// tryck is pressure, summaflode the net inflow gathered this step, gammalt_summaflode the
	/// previous step's, i_fak the integrated part and k_tal the adaptive gain.
	/// </summary>
	private double tryck,summaflode,gammalt_summaflode,i_fak,k_tal;
	private sbyte* old_buf;
	private bool reglerbar,ok;

	public NOD(string namn, int x, int y, System.Drawing.Graphics Canvas, VVS forra, double tryck,
	           bool reglerbar) : base(namn,x,y,Canvas,forra)
	{
		this.tryck=tryck;
		this.reglerbar=reglerbar;
		i_fak=tryck;
		k_tal=0.01;
	}

	public double get_tryck()
	{
		return tryck;
	}

	public void add_flode(double flode)
	{
		// Nodes that are not reglerbar ignore flows, so their pressure never changes.
		if (reglerbar)
			summaflode=summaflode+flode;
	}
	public override void dynamik(double dt)
	{
		if (reglerbar){
			if (System.Math.Abs(summaflode) > 0.1){
				// If the net flow changed sign and grew, the regulation is overshooting and the
				// gain drops to 80%; otherwise it grows by 5%. Example: previous 2 and now -3
				// gives ×0.8; previous 2 and now 1 gives ×1.05.
				if (gammalt_summaflode*summaflode < 0 && System.Math.Abs(summaflode)
				    > System.Math.Abs(gammalt_summaflode))
					k_tal=k_tal*0.8;  
				else k_tal=k_tal*1.05;
				// Caps the proportional step at 80% of the pressure; with tryck 1.0 and summaflode
				// 20, k_tal is held at 0.04. The gain never falls below 0.0001.
				if (System.Math.Abs(summaflode)*k_tal > tryck*0.8)
					k_tal=tryck*0.8/System.Math.Abs(summaflode);    
				if (k_tal<0.0001) k_tal=0.0001;
			}
			// Example: k_tal 0.01, summaflode 5, i_fak 1 gives i_fak 1.05 and tryck 0.0125 + 1.05
			// = 1.0625. Net inflow therefore raises pressure. The pressure never goes below 0.001.
			i_fak=k_tal*summaflode+i_fak;
			tryck=k_tal*summaflode*0.25+i_fak;
			if (tryck < 0.001)
				tryck=0.001;
		}
		// Runs for every node, so each node's sum restarts empty for the flows added later in the
		// same step.
		gammalt_summaflode=summaflode;
		summaflode=0;
	}

	public override void rita()
	{
		Canvas.FillEllipse(System.Drawing.Brushes.Black,x-4,y-4,8,8);
		Canvas.DrawString(new string(namn),System.Drawing.SystemFonts.DefaultFont,
		                  System.Drawing.Brushes.Black,x-20,y+6);
	}

	public override void display()
	{
		skriv(tryck,x+4,y+6);
	}

	public override int get_x()
	{
		return x;
	}	

	public override int get_y()
	{
		return y;
	}
}


unsafe class VENTIL : VVS
{
	/// <summary>
	/// vpos is the current opening (0 to 1), set_vpos its target, and gt the travel per second.
	/// </summary>
	private double adm,vpos,set_vpos,gt,flode;
	private NOD in_,ut;
	private sbyte* old_buf1,old_buf2,old_buf3;

	public VENTIL(string namn, int x, int y, System.Drawing.Graphics Canvas, VVS forra, NOD in_, NOD ut,
	              double adm, double gt, double vpos) : base(namn,x,y,Canvas,forra)
	{
		this.in_=in_;
		this.ut=ut;
		this.adm=adm;
		this.gt=gt;
		this.vpos=vpos;
		set_vpos=vpos;
	}

	public override void open()
	{
		set_vpos=1;
	}

	public override void close()
	{
		set_vpos=0;
	}

	public override void set_gt(double GT)
	{
		gt=GT;
	}

	public override void rita()
	{
		rita_ror(in_,ut,x-15,y+12);
		Canvas.FillPolygon(System.Drawing.Brushes.Black,new System.Drawing.Point[] {
			new System.Drawing.Point(x-15,y-10),new System.Drawing.Point(x+15,y+10),
			new System.Drawing.Point(x+15,y-10),new System.Drawing.Point(x-15,y+10)});
	}

	public override void display()
	{
		skriv(vpos,x+5,y-50);
		skriv(flode,x+5,y-37);
		skriv(gt,x+5,y-24);
	}

	public override int get_x()
	{
		return x;
	}

	public override int get_y()
	{
		return y;
	}

	public override void dynamik(double dt)
	{
		// The opening ramps toward its target and stops there. With gt 0.1 and dt 0.2 it moves
		// 0.02 per tick, so going from 0 to 1 takes 50 ticks.
		if (vpos<set_vpos){
			vpos=gt*dt+vpos;
			if (vpos>set_vpos)
				vpos=set_vpos;
		}else if (vpos>set_vpos){
			vpos=vpos-gt*dt;
			if (vpos<set_vpos)
				vpos=set_vpos;
		}
		// Flow is adm·vpos·√|Δp| with the sign of Δp. Example: adm 10, vpos 1 and Δp 0.04 give 2.
		// A flow under 0.1 in size counts as zero.
		double delta_tryck=in_.get_tryck()-ut.get_tryck();
		if (delta_tryck >= 0)
			flode=adm*vpos*System.Math.Sqrt(delta_tryck);
		else 
			flode=-(adm*vpos*System.Math.Sqrt(-delta_tryck));
		if (flode > -0.1 && flode < 0.1) 
			flode=0;
		// A negative flow reverses the direction, taking from ut and giving to in_.
		in_.add_flode(-flode);
		ut.add_flode(flode);	
	}

	public override double get_gt()
	{
		return gt;
	}

	public override VVS klick(int mx, int my)
	{
		// The hit box is 30×20 around the centre, matching the drawn valve symbol.
		if (mx > x-15 && mx < x+15 && my > y-10 && my < y+10)
			return this;
		return null;
	}

}


unsafe class FILTER : VVS
{
	private double adm,vpos,flode;
	private VENTIL v2,v4,v5;
	private NOD in_,ut;
	private bool autorens,bytt;
	private sbyte* old_buf1,old_buf2;

	public FILTER(string namn, int x, int y, System.Drawing.Graphics Canvas, VVS forra, NOD in_, NOD ut,
	              double adm, VENTIL v2, VENTIL v4, VENTIL v5, bool autorens) : base(namn,x,y,Canvas,forra)
	{
		this.in_=in_;
		this.ut=ut;
		this.adm=adm;
		this.v2=v2;
		this.v4=v4;
		this.v5=v5;
		this.autorens=autorens;
		vpos=1;
	}

	public override void rita()
	{
		rita_ror(in_,ut,x-10,y+10);
		Canvas.FillRectangle(System.Drawing.SystemBrushes.Control,x-10,y-7,20,14);
		Canvas.DrawRectangle(System.Drawing.Pens.Black,x-10,y-7,20,14);
		Canvas.DrawLine(System.Drawing.Pens.Black,x-10,y+7,x+10,y-7);
	}

	public override void display()
	{
		skriv(flode,x-45,y-37);
		skriv(vpos,x-45,y-24);
	}

	/// <summary>
	/// Flow as through a valve, with vpos as how open the filter is (1 clean). Forward flow clogs
	/// it and reverse flow (backflush) cleans it; with autorens it switches v2, v4 and v5 itself
	/// when half clogged, and back when clean.
	/// </summary>
	public override void dynamik(double dt)
	{
		double delta_tryck=in_.get_tryck()-ut.get_tryck();
		flode=System.Math.Sign(delta_tryck)*adm*vpos*System.Math.Sqrt(System.Math.Abs(delta_tryck));
		if (flode > -0.1 && flode < 0.1) 
			flode=0;
		in_.add_flode(-flode);
		ut.add_flode(flode);
		// Forward flow lowers vpos by 0.002 per unit of flow per second, and reverse flow raises
		// it up to 1. At flow 5 and dt 0.2, vpos falls from 1 to 0.5 in 250 ticks.
		vpos=vpos-0.002*flode*dt;
		if (vpos>1)
			vpos=1;
		// bytt marks the switched state. Closing V2 and opening V4 and V5 routes n3 through V5 to
		// n5, through the filter to n4, and out through V4 to n8.
		if (autorens && !bytt && vpos<0.5){
			bytt=true;
			v2.close();
			v4.open();
			v5.open();
		}else if (autorens && bytt && vpos==1){
			bytt=false;
			v2.open();
			v4.close();
			v5.close();
		}
	}
}


unsafe class PUMP : VVS
{
	private double a;
	private double b;
	private double speed,set_speed,gt,flode;
	private NOD in_,ut;
	private sbyte* old_buf1,old_buf2,old_buf3;

	public PUMP(string namn, int x, int y, System.Drawing.Graphics Canvas, VVS forra, NOD in_, NOD ut,
	            double a, double b, double gt) : base(namn,x,y,Canvas,forra)
	{
		this.in_=in_;
		this.ut=ut;
		this.a=a;
		this.b=b;
		this.gt=gt;
	}

	public override void open()
	{
		set_speed=1;
	}

	public override void close()
	{
		set_speed=0;
	}

	public override void set_gt(double GT)
	{
		gt=GT;
	}

	public override void rita()
	{
		rita_ror(in_,ut,x-10,y+22);
		Canvas.FillEllipse(System.Drawing.SystemBrushes.Control,x-20,y-20,40,40);
		Canvas.DrawEllipse(System.Drawing.Pens.Black,x-20,y-20,40,40);
	}

	public override void display()
	{
		skriv(speed,x+5,y-62);
		skriv(flode,x+5,y-49);
		skriv(gt,x+5,y-36);
	}

	public override bool is_pump()
	{
		return true;	
	}

	public override double get_gt()
	{
		return gt;
	}

	public override void dynamik(double dt)
	{
		if (speed<set_speed){
			speed=gt*dt+speed;
			if (speed>set_speed)
				speed=set_speed;
		}else if (speed>set_speed){
			speed=speed-gt*dt;
			if (speed<set_speed)
				speed=set_speed;
		}
		// Inlet pressure, capped at 1, scales the flow down when the inlet falls below 1.
		double u=in_.get_tryck();
		if (u > 1)
			u=1;
		// The b term drives flow even with no pressure difference. With a back pressure (dp < 0),
		// flow falls to zero at dp = -b², which is 9 for b = 3. Example: speed 1, u 1 and dp -1
		// give (3-1)·10 = 20.
		double dp=in_.get_tryck()-ut.get_tryck();
		if (dp >= 0)
			flode=(b+System.Math.Sqrt(dp))*a*speed*u;
		else 
			flode=(b-System.Math.Sqrt(-dp))*a*speed*u;
		if (flode > -0.1 && flode < 0.1) 
			flode=0;
		in_.add_flode(-flode);
		ut.add_flode(flode);	
	}

	public override VVS klick(int mx, int my)
	{
		// The hit box is the 40×40 square around the drawn circle.
		if (mx > x-20 && mx < x+20 && my > y-20 && my < y+20)
			return this;
		return null;
	}

}


unsafe class VVXL : VVS
{
	private double adm,flode;
	private NOD in_,ut;
	private sbyte* old_buf;

	public VVXL(string namn, int x, int y, System.Drawing.Graphics Canvas, VVS forra, NOD in_, NOD ut,
	            double adm) : base(namn,x,y,Canvas,forra)
	{
		this.in_=in_;
		this.ut=ut;
		this.adm=adm;
	}

	public override void rita()
	{
		rita_ror(in_,ut,x-12,y+10);
		Canvas.FillRectangle(System.Drawing.SystemBrushes.Control,x-10,y-7,20,14);
		Canvas.DrawRectangle(System.Drawing.Pens.Black,x-10,y-7,20,14);
	}

	public override void display()
	{
		skriv(flode,x+5,y-24);
	}

	public override void dynamik(double dt)
	{
		// Same law as VENTIL, but always fully open.
		double delta_tryck=in_.get_tryck()-ut.get_tryck();
		if (delta_tryck >= 0)
			flode=adm*System.Math.Sqrt(delta_tryck);
		else 
			flode=-(adm*System.Math.Sqrt(-delta_tryck));
		if (flode > -0.1 && flode < 0.1) 
			flode=0;
		in_.add_flode(-flode);
		ut.add_flode(flode);	
	}

}
