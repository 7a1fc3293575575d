using System;
using System.Reflection;
using Kyldemo;
using Xunit;

public class KylsystemTests
{
	static object Falt(object o, string namn)
	{
		return o.GetType().GetField(namn,BindingFlags.NonPublic|BindingFlags.Instance).GetValue(o);
	}

	static VVS Traff(VVS komp, int mx, int my)
	{
		while (komp != null && komp.klick(mx,my) == null)
			komp=komp.nextkomp();
		return komp;
	}

	static void Rampa(VVS komp, string falt)
	{
		komp.open();
		for (int i=0; i<5; i++)
			komp.dynamik(0.2);
		Assert.Equal(0.1,(double)Falt(komp,falt),9);
		for (int i=0; i<100; i++)
			komp.dynamik(0.2);
		Assert.Equal(1.0,(double)Falt(komp,falt));
		komp.close();
		for (int i=0; i<5; i++)
			komp.dynamik(0.2);
		Assert.Equal(0.9,(double)Falt(komp,falt),9);
		for (int i=0; i<100; i++)
			komp.dynamik(0.2);
		Assert.Equal(0.0,(double)Falt(komp,falt));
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
			Assert.Null(Traff(first,5,5));
			Assert.Same(Falt(form,"v1"),Traff(first,210,300));
			Assert.True(Traff(first,90,300).is_pump());
		}
	}
}
