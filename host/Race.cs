// The command "race": prints the race running in the world, which the screen print does not show (the
// attract race runs behind the menus): the event and race, the race clock, the pacer, every racer (and what
// the player sees of it), the pickups on the road (nearest to player 1 first, how far ahead of it and in
// which lane), the missiles and minigun bullets flying, the HUD of each human camera, and what the first
// camera follows (the director camera's two subjects while it films).
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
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
		mbRacer first = Main.gPlayerInfo[0].raceCar;
		mbRoadSeg from = first != null ? B.Get<mbRoadSeg>(first, "mCurrentSeg") : null;
		float start = OnRoad(first?.transform.position ?? Vector3.zero, from).along;
		o.WriteLine("  on the road: " + string.Join(", ", Main.mGlobal.pickupsInPlay.Where(p => p != null && p.activeInHierarchy)
				.Select(p => (p.name, road: OnRoad(p.transform.position, from))).OrderBy(p => Mathf.Abs(p.road.along - start))
				.Select(p => p.name + " ahead " + F(p.road.along - start) + " lane " + F(p.road.lane)))
			+ "; missiles " + Main.projectiles.Count + ", bullets " + Main.AllPlayers().Where(p => p.raceCar != null)
				.Sum(p => B.Get<System.Collections.Generic.List<Transform>>(p.raceCar, "minigunBullets").Count(b => b != null && b.parent == null)));
		for (int i = 0; i < Main.gNumHumans && Main.mCam != null && i < Main.mCam.Length; i++)
			o.WriteLine("  hud P" + (i + 1) + ": " + Hud(i));
		mbChaseCam cam = Main.mCam != null ? Main.mCam[0] : null;
		mbReplayCam director = cam != null ? cam.GetComponent<mbReplayCam>() : null;
		if (cam != null && cam.GetTarget() != null)
			o.WriteLine("  camera " + cam.name + " follows " + cam.GetTarget().name + (director.enabled ? " (director" + Subjects(director) + ")" : ""));
	}

	// Where a point lies on the road, from the segment nearest to it (searched out from a car's segment; none before
	// the car has found the road): how far along the road (segments laid times their length, plus past the
	// segment's plane) and its lane.
	static (float along, float lane) OnRoad(Vector3 point, mbRoadSeg from)
	{
		if (from == null) return (float.NaN, float.NaN);
		mbRoadSeg nearest = from;
		foreach (int step in new[] { -1, 1 })
			for (mbRoadSeg s = from; s != null; s = from.mRoad.GetSeg(s.mSegIdx + step))
				if ((s.mPos - point).sqrMagnitude < (nearest.mPos - point).sqrMagnitude) nearest = s;
		return (nearest.mSegIdx * mbRoadGen.kRoadSegLen + nearest.SubSegPosition(point), new tPlane(nearest.mLeft, nearest.mPos).Dist(point));
	}

	// The director's two subjects (A the camera rides with, B it looks at): the racer's player name and car.
	static string Subjects(mbReplayCam director)
	{
		string[] names = new[] { "mSubjA", "mSubjB" }.Select(n => B.Get<mbRacer>(director, n + ".racer")).Where(r => r != null)
			.Select(r => Main.gPlayerInfo[r.playerIdx].name + " " + r.name).ToArray();
		return names.Length > 0 ? ": films " + string.Join(" and ", names) : "";
	}

	// What the player sees of a car: its lane (left of the road's centre is positive; where it is now, as a
	// pickup's, not the car's smoothed mLanePosition, which lags it by about half a second), race place, start
	// boost flames, the pickup icons over it and the random pickup's roulette icon (while it turns and until the
	// pickup it stopped on is granted), its shield bubble and ghost look, a knock from a missile, a skid or
	// spin-out, and whether it is in the air.
	static string Seen(mbRacer car)
	{
		string held = string.Join("+", new[] { "shield", "ghost", "missile", "minigun", "bomb" }.Where(n => B.Get<GameObject>(car, "references.iconRefs.frontIcons." + n + "Icon").activeSelf));
		Transform shield = B.Get<Transform>(car, "shield");
		UnityEngine.UI.Image roulette = (UnityEngine.UI.Image)typeof(mbRandomPickup).GetMethod("ImageForPlayer", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(Main.mGlobal.sceneReferences.randomPickupHandler, new object[] { car.playerIdx });
		Sprite shown = roulette != null && roulette.gameObject.activeSelf ? roulette.sprite : null;
		return " lane " + F(OnRoad(car.transform.position, B.Get<mbRoadSeg>(car, "mCurrentSeg")).lane) + " place " + car.racePos + (B.Get<GameObject>(car, "particles.startBoostParticles").activeSelf ? " boost" : "")
			+ (held != "" ? " holds " + held : "") + (shown != null ? " roulette " + shown.name.Split('/').Last() : "")
			+ (shield != null && shield.localScale.z > 0 ? " shielded" : "") + (car.gameObject.layer == Main.gGhostLayer ? " ghosted" : "")
			+ (car.CheckHit() ? " hit" : "") + (B.Get<float>(car, "mSkidAmount") > 0 ? " skidding" : "") + (car.GetSkidState() ? " spun out" : "")
			+ (car.gameObject.layer == Main.gCarsAirborneLayer ? " in the air" : "");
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
