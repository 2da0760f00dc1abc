// TEMPORARY development aid (to be removed).
using System.IO;
using System.Linq;
using UnityEngine;
public static class DebugState
{
	public static void Print(TextWriter o)
	{
		o.WriteLine($"t={Time.time:F2} state={Main.mState} gameTime={Main.gGameTime:F2} players={Main.gNumPlayers} humans={Main.gNumHumans} starters={Main.underStartersOrders} frozen={Main.carsFrozen}");
		if (Main.mPacer != null) o.WriteLine($"pacer pos={Main.mPacer.transform.position} speed={Main.mPacer.mSpeed:F1} alive={Main.mPacer.IsAlive()}");
		if (Main.mRoad != null) o.WriteLine($"road newest={Main.mRoad.mNewestSegIdx} oldest={Main.mRoad.mOldestSegIdx}");
		if (Main.gPlayerInfo != null)
			for (int i = 0; i < Main.gNumPlayers; i++)
			{
				var c = Main.gPlayerInfo[i].raceCar;
				if (c == null) { o.WriteLine($" p{i}: no car"); continue; }
				var rb = c.GetComponent<Rigidbody>();
				o.WriteLine($" p{i}: {c.name} pos={c.transform.position} vel={rb.velocity.magnitude:F1} track={c.mTrackPosition:F3} alive={c.IsAlive()} layer={c.gameObject.layer}");
			}
		if (Main.mCam != null)
			foreach (var cam in Main.mCam)
				if (cam != null && cam.gameObject.activeInHierarchy) o.WriteLine($" cam {cam.name} pos={cam.transform.position} target={(cam.GetTarget() != null ? cam.GetTarget().name : "none")} replay={cam.GetComponent<mbReplayCam>().enabled}");
	}
}
