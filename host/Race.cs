// The command "race": prints the race running in the world, which the screen print does not show (the
// attract race runs behind the menus): the event and race, the race clock, the pacer, every racer (and what
// the player sees of it), the pickups on the road and the missiles flying, the HUD of each human camera,
// and what the first camera follows.
using System.Globalization;
using System.IO;
using System.Linq;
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
				+ " track " + car.mTrackPosition.ToString("0.000", CultureInfo.InvariantCulture) + (car.IsAlive() ? "" : " dead") + Seen(car));
		}
		o.WriteLine("  on the road: " + string.Join(", ", Main.mGlobal.pickupsInPlay.Where(p => p != null && p.activeInHierarchy).GroupBy(p => p.name).Select(g => g.Key + " " + g.Count()))
			+ "; missiles " + Main.projectiles.Count);
		for (int i = 0; i < Main.gNumHumans && Main.mCam != null && i < Main.mCam.Length; i++)
			o.WriteLine("  hud P" + (i + 1) + ": " + Hud(i));
		mbChaseCam cam = Main.mCam != null ? Main.mCam[0] : null;
		if (cam != null && cam.GetTarget() != null)
			o.WriteLine("  camera " + cam.name + " follows " + cam.GetTarget().name + (cam.GetComponent<mbReplayCam>().enabled ? " (director)" : ""));
	}

	// What the player sees of a car: its lane (left of the road's centre is positive), race place, start
	// boost flames, the pickup icons over it, its shield bubble and ghost look, and whether it is in the air.
	static string Seen(mbRacer car)
	{
		string held = string.Join("+", new[] { "shield", "ghost", "missile", "minigun", "bomb" }.Where(n => B.Get<GameObject>(car, "references.iconRefs.frontIcons." + n + "Icon").activeSelf));
		Transform shield = B.Get<Transform>(car, "shield");
		return " lane " + F(car.mLanePosition) + " place " + car.racePos + (B.Get<GameObject>(car, "particles.startBoostParticles").activeSelf ? " boost" : "")
			+ (held != "" ? " holds " + held : "") + (shield != null && shield.localScale.z > 0 ? " shielded" : "")
			+ (car.gameObject.layer == Main.gGhostLayer ? " ghosted" : "") + (car.gameObject.layer == Main.gCarsAirborneLayer ? " in the air" : "");
	}

	// What human camera i shows of the HUD: the minimap's track line points and markers, its radar's
	// pips, the name tags over cars turned on for it, its slipstream bar, the controls reminder, the
	// overhead wires' points and the frame rate label.
	static string Hud(int i)
	{
		MiniMap map = Object.FindObjectOfType<MiniMap>();
		bool mapOn = map != null && B.Get<bool>(map, "isActive");
		mbCarRadar radar = Main.mCam[i].mRadar;
		int pips = radar == null || !radar.gameObject.activeInHierarchy ? 0
			: Enumerable.Range(0, radar.transform.GetChild(0).childCount).Count(k => radar.transform.GetChild(0).GetChild(k).gameObject.activeSelf);
		int names = Main.AllPlayers().Count(p => p.raceCar != null && p.raceCar.nameParent != null && i < p.raceCar.nameParent.childCount
			&& p.raceCar.nameParent.GetChild(i).gameObject.activeSelf);
		UnityEngine.UI.Slider slip = Main.mGlobal.sceneReferences.uiElements.slipstreamSliders[i];
		mbControlsReminderUI reminder = Main.mGlobal.uiMainMenu.controlsReminder;
		GameObject shown = new[] { "pcParent", "xboxParent" }.Select(n => B.Get<GameObject>(reminder, n)).FirstOrDefault(g => g.activeInHierarchy);
		mbOverheadWires wires = Object.FindObjectOfType<mbOverheadWires>();
		mbFrameRateMonitor fps = Object.FindObjectOfType<mbFrameRateMonitor>();
		return "map " + (mapOn ? B.Get<Vector3[]>(map.GetComponent<LineRenderer>(), "points").Length + " points "
				+ (B.Get<GameObject[]>(map, "carMarkers").Length + 1) + " markers" : "off")
			+ ", radar " + pips + " pips, names " + names + ", slip " + slip.value.ToString("0.000", CultureInfo.InvariantCulture)
			+ ", reminder " + (shown == null || shown.GetComponent<UnityEngine.UI.Image>().color.a <= 0 ? "hidden" : "shown")
			+ ", wires " + (wires != null && wires.gameObject.activeInHierarchy ? B.Get<Vector3[]>(wires.GetComponent<LineRenderer>(), "points").Length + " points" : "off")
			+ ", " + (fps != null && fps.isActiveAndEnabled ? "FPS:" + B.Get<int>(fps, "mFps") : "no FPS");
	}

	static string F(float f) => f.ToString("0.0", CultureInfo.InvariantCulture);
	static string V(Vector3 v) => "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";
}
