// The command "race": prints the race running in the world, which the screen print does not show (the
// attract race runs behind the menus): the event and race, the race clock, the pacer, every racer and what
// the first camera follows.
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Race
{
	public static void Print(TextWriter o)
	{
		if (Main.mPacer == null || Main.gPlayerInfo == null)
		{
			o.WriteLine("race: none");
			return;
		}
		RaceEvent.tEventDef def = RaceEvent.GetCurrentEventDef();
		o.WriteLine("race: " + (RaceEvent.gUseAttractEvent ? "attract " : "") + def.id + " race " + def.GetCurrentRaceID() + ", " + Main.mState
			+ ", clock " + F(Main.gGameTime) + " s, " + Main.gNumPlayers + " racers, " + Main.gNumHumans + " humans");
		Transform pacer = Main.mPacer.transform;
		o.WriteLine("  pacer at " + V(pacer.position) + " speed " + F(Main.mPacer.mSpeed) + (Main.mPacer.IsAlive() ? "" : " dead"));
		for (int i = 0; i < Main.gNumPlayers; i++)
		{
			mbRacer car = Main.gPlayerInfo[i].raceCar;
			if (car == null) continue;
			o.WriteLine("  " + Main.gPlayerInfo[i].name + " " + car.name + " at " + V(car.transform.position) + " speed " + F(car.GetComponent<Rigidbody>().velocity.magnitude)
				+ " track " + car.mTrackPosition.ToString("0.000", CultureInfo.InvariantCulture) + (car.IsAlive() ? "" : " dead"));
		}
		mbChaseCam cam = Main.mCam != null ? Main.mCam[0] : null;
		if (cam != null && cam.GetTarget() != null)
			o.WriteLine("  camera " + cam.name + " follows " + cam.GetTarget().name + (cam.GetComponent<mbReplayCam>().enabled ? " (director)" : ""));
	}

	static string F(float f) => f.ToString("0.0", CultureInfo.InvariantCulture);
	static string V(Vector3 v) => "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";
}
