/*
 * Exercises the flow simulation with xUnit. Whole-form tests build a Form1, open its pump and
 * advance time by invoking the private timer_Tick handler, then read private fields such as flode,
 * vpos and bytt by reflection. Component tests wire small chains of NOD, VENTIL, FILTER and PUMP
 * objects with a null canvas and call dynamik(0.2) on them directly. Components form a singly
 * linked list walked with nextkomp, which both the component count and the click hit-test rely on.
 */
using System;
using System.Drawing;
using System.Reflection;
using Kyldemo;
using Xunit;

public class KylsystemTests
{
	/// <summary>
	/// If no private instance field has that name, GetField returns null and the GetValue call
	/// throws, so a misspelt field fails the test at once.
	/// </summary>
	static object Falt(object o, string namn)
	{
		return o.GetType().GetField(namn,BindingFlags.NonPublic|BindingFlags.Instance).GetValue(o);
	}

	/// <summary>
	/// Walks the chain from komp and returns the first component whose klick returns non-null, or
	/// null after the last one.
	/// </summary>
	static VVS Traff(VVS komp, int mx, int my)
	{
		while (komp != null && komp.klick(mx,my) == null)
			komp=komp.nextkomp();
		return komp;
	}

	/// <summary>
	/// Unboxes directly, so the field must be declared double or the cast throws.
	/// </summary>
	static double Tal(object o, string namn)
	{
		return (double)Falt(o,namn);
	}

	/// <summary>
	/// Calls the tick handler synchronously with a null sender, so time advances without a running
	/// timer.
	/// </summary>
	static void Steg(Form1 form, int antal)
	{
		MethodInfo tick=typeof(Form1).GetMethod("timer_Tick",BindingFlags.NonPublic|BindingFlags.Instance);
		for (int i=0; i<antal; i++)
			tick.Invoke(form,new object[] {null,EventArgs.Empty});
	}

	/// <summary>
	/// Gives up after 1000 ticks and returns the condition's final value, so a stuck simulation
	/// fails the assert instead of hanging the test.
	/// </summary>
	static bool StegTills(Form1 form, Func<bool> villkor)
	{
		for (int i=0; i<1000 && !villkor(); i++)
			Steg(form,1);
		return villkor();
	}

	[Fact]
	public void PumpenDriverFlodetGenomSerievagenTillsV1Stangs()
	{
		using (Form1 form=new Form1()){
			int antal=0;
			VVS pump=null;
			for (VVS komp=(VVS)Falt(form,"first"); komp != null; komp=komp.nextkomp()){
				antal++;
				if (komp.is_pump())
					pump=komp;
			}
			Assert.Equal(16,antal);
			pump.open();
			Steg(form,120);
			// Starting at 10 means n2 only has to be below 10; each later node must be lower than
			// the one before it and stay above 1.
			double forra=10;
			foreach (string nod in new[] {"n2","n3","n4","n5","n6"}){
				double tryck=((NOD)Falt(form,nod)).get_tryck();
				Assert.True(tryck < forra && tryck > 1,nod+" "+tryck);
				forra=tryck;
			}
			string[] serie={"p1","v1","v2","f1","vx1","v3"};
			double flode=Tal(pump,"flode");
			Assert.True(flode > 8,"p1 "+flode);
			foreach (string komp in serie)
				Assert.Equal(flode,Tal(Falt(form,komp),"flode"),0.5);
			((VVS)Falt(form,"v1")).close();
			Steg(form,200);
			foreach (string komp in serie)
				Assert.Equal(0.0,Tal(Falt(form,komp),"flode"));
		}
	}

	[Fact]
	public void FiltretSpolasBakatOchKopplasTillbaka()
	{
		using (Form1 form=new Form1()){
			object f1=Falt(form,"f1"), v2=Falt(form,"v2"), v4=Falt(form,"v4"), v5=Falt(form,"v5");
			((VVS)Falt(form,"p1")).open();
			// After the filter switches, five ticks must close v2 partly and open v4 and v5. Flow
			// through f1 must then turn below -3 before bytt clears and vpos is back at 1.0.
			Assert.True(StegTills(form,() => (bool)Falt(f1,"bytt")));
			Assert.True(Tal(f1,"vpos") < 0.5);
			Steg(form,5);
			Assert.True(Tal(v2,"vpos") < 1 && Tal(v4,"vpos") > 0 && Tal(v5,"vpos") > 0);
			Assert.True(StegTills(form,() => Tal(f1,"flode") < -3));
			Assert.True(StegTills(form,() => !(bool)Falt(f1,"bytt")));
			Assert.Equal(1.0,Tal(f1,"vpos"));
			Steg(form,5);
			Assert.True(Tal(v2,"vpos") > 0 && Tal(v4,"vpos") < 1 && Tal(v5,"vpos") < 1);
		}
	}

	[Fact]
	public void FiltretUtanAutorensRorInteVentilernaOchRensasAldrigOver1()
	{
		NOD a=new NOD("A",0,0,null,null,5.0,false);
		NOD b=new NOD("B",0,0,null,a,1.0,false);
		VENTIL v2=new VENTIL("V2",0,0,null,b,a,b,10,0.1,1);
		VENTIL v4=new VENTIL("V4",0,0,null,v2,a,b,10,0.1,0);
		VENTIL v5=new VENTIL("V5",0,0,null,v4,a,b,10,0.1,0);
		// With the last argument false, 1000 steps must leave every valve setpoint at its
		// constructor value. bakspolat is wired from b to a, so its flow turns negative while its
		// vpos stays at 1.0.
		FILTER igensatt=new FILTER("F",0,0,null,v5,a,b,10,v2,v4,v5,false);
		FILTER bakspolat=new FILTER("G",0,0,null,igensatt,b,a,10,v2,v4,v5,false);
		for (int i=0; i<1000; i++){
			igensatt.dynamik(0.2);
			bakspolat.dynamik(0.2);
		}
		Assert.True(Tal(igensatt,"vpos") < 0.5);
		Assert.Equal(1.0,Tal(v2,"set_vpos"));
		Assert.Equal(0.0,Tal(v4,"set_vpos"));
		Assert.Equal(0.0,Tal(v5,"set_vpos"));
		Assert.True(Tal(bakspolat,"flode") < 0);
		Assert.Equal(1.0,Tal(bakspolat,"vpos"));
	}

	/// <summary>
	/// Serialises the ARGB values of a 40×13 block so that two regions can be compared as strings.
	/// </summary>
	static string Yta(Bitmap bild, int px, int py)
	{
		string pixlar="";
		for (int i=px; i<px+40; i++)
			for (int j=py; j<py+13; j++)
				pixlar+=bild.GetPixel(i,j).ToArgb()+",";
		return pixlar;
	}

	/// <summary>
	/// steg_forst adds one extra dynamik call before the first drawing. In both images the valve is
	/// then stepped and displayed again over what was drawn.
	/// </summary>
	static Bitmap Bild(bool steg_forst)
	{
		Bitmap bild=new Bitmap(200,200);
		Graphics canvas=Graphics.FromImage(bild);
		canvas.Clear(SystemColors.Control);
		NOD a=new NOD("A",20,100,canvas,null,5.0,false);
		NOD b=new NOD("B",180,100,canvas,a,1.0,false);
		VENTIL v=new VENTIL("V",100,100,canvas,b,a,b,10,0.1,1);
		if (steg_forst)
			v.dynamik(0.2);
		for (VVS komp=a; komp != null; komp=komp.nextkomp()){
			komp.rita();
			komp.display();
		}
		v.dynamik(0.2);
		v.display();
		return bild;
	}

	[Fact]
	public void KomponenternaRitasOchVardenaSkrivsOmPaRensadYta()
	{
		Bitmap bild=Bild(false), facit=Bild(true);
		Assert.Equal(Color.Black.ToArgb(),bild.GetPixel(100,100).ToArgb());
		Bitmap tom=new Bitmap(200,200);
		Graphics.FromImage(tom).Clear(SystemColors.Control);
		// The region must hold drawn pixels and match the reference exactly, so the second display
		// leaves no trace of the first value.
		Assert.NotEqual(Yta(tom,105,63),Yta(bild,105,63));
		Assert.Equal(Yta(facit,105,63),Yta(bild,105,63));
	}

	/// <summary>
	/// Five steps of 0.2 make 1.0 of dt and must move the field by exactly 0.1. The next 100 steps
	/// must stop it exactly at 1.0 on opening and at 0.0 on closing.
	/// </summary>
	static void Rampa(VVS komp, string falt)
	{
		komp.open();
		for (int i=0; i<5; i++)
			komp.dynamik(0.2);
		Assert.Equal(0.1,Tal(komp,falt),9);
		for (int i=0; i<100; i++)
			komp.dynamik(0.2);
		Assert.Equal(1.0,Tal(komp,falt));
		komp.close();
		for (int i=0; i<5; i++)
			komp.dynamik(0.2);
		Assert.Equal(0.9,Tal(komp,falt),9);
		for (int i=0; i<100; i++)
			komp.dynamik(0.2);
		Assert.Equal(0.0,Tal(komp,falt));
	}

	[Fact]
	public void VentilOchPumpRamparMedGtOchStannarPaMalet()
	{
		NOD a=new NOD("A",0,0,null,null,1.0,false);
		NOD b=new NOD("B",0,0,null,a,1.0,false);
		Rampa(new VENTIL("V",0,0,null,b,a,b,10,0.1,0),"vpos");
		Rampa(new PUMP("P",0,0,null,b,a,b,10,3,0.1),"speed");
	}

	[Fact]
	public void KlickHittarKomponentenUnderMusen()
	{
		using (Form1 form=new Form1()){
			VVS first=(VVS)Falt(form,"first");
			// The point (5,5) lies outside every component, (210,300) must hit v1, and (90,300)
			// must hit the pump.
			Assert.Null(Traff(first,5,5));
			Assert.Same(Falt(form,"v1"),Traff(first,210,300));
			Assert.True(Traff(first,90,300).is_pump());
		}
	}
}
