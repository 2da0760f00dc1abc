/*
 * Builds a car's visible parts from upgrade prefabs and tracks their renderers. TestSetup takes
 * the car ID from the GameObject name, picks default part IDs for known cars, and replaces them
 * with the saved selection for a human player. It then hands everything to SetUpgrades, which
 * turns IDs into Resources paths and calls one setter per part. Each setter destroys the previous
 * instance and parents a new one under its mount transform. Chassis, engine and wheel renderers
 * are collected into a list that GetGhostObjects returns; ColourCar needs the chassis and engine
 * to exist already.
 */
using UnityEngine;
using System.Collections.Generic;

public class mbCarUpgrade : MonoBehaviour {
	
	/// <summary>
	/// Mount points set in the Inspector; each setter places and parents its part under the
	/// matching transform, so none may be null when that part is set.
	/// </summary>
	[SerializeField] Transform chassisPosition, enginePosition, wheelPosition, gearboxPosition, antennaPosition, hatPosition, slipstreamPosition;
	string carID;
	GameObject chassisGo, engineGo, wheelGo, gearboxGo, antennaGo, hatGo, slipstreamGo;
	/// <summary>
	/// Collects renderers from chassis, engine and wheel instances only; the other part types are
	/// never added.
	/// </summary>
	List<MeshRenderer> objectsToGhost = new List<MeshRenderer>();

	public void TestSetup()
	{
		//set empty strings
		string chassisID = string.Empty;
		string engineID	= string.Empty;
		string wheelID = string.Empty;
		string gearboxID = string.Empty;
		string offensiveID = string.Empty;
		string defensiveID = string.Empty;
		string decalID = string.Empty;
		string antennaID	= string.Empty;	
		string hatID = string.Empty;
		string colourID = string.Empty;
		string slipstreamID = string.Empty;
		// Drops everything from the first '(' onward, so "Racer(Clone)" becomes "Racer"; SetID
		// must run before SetUpgrades, which looks this ID up in the stored field.
		string carID = transform.name.Split('(')[0];
		SetID(carID);
		// Names with no case keep every ID empty, so SetUpgrades places no chassis or engine and
		// falls back to the shared wheels.
		switch(carID)
		{
		case "aSpaceMorris":
			chassisID = "SpaceMorrisChassis_0";
			engineID = "SpaceMorrisEngine_0";
			break;

		case "Jaguar":
			chassisID = "JaguarChassis_0";
			engineID = "JaguarEngine_0";
			wheelID = "JaguarWheels_0";
			break;

		case "Jaguar_Space":
			chassisID = "SpaceJaguarChassis_0";
			engineID = "SpaceJaguarEngine_0";
			break;

		case "Morris1":
			chassisID = "MorrisChassis_0";
			engineID = "MorrisEngine_0";
			wheelID = "MorrisWheels_0";
			break;

		case "Racer":
			chassisID = "RacerChassis_0";
			engineID = "RacerEngine_0";
			wheelID = "RacerWheels_0";
			break;

		case "Racer_Space":
			chassisID = "SpaceRacerChassis_0";
			engineID = "SpaceRacerEngine_0";
			break;

		case "SpaceTriumph":
			chassisID = "SpaceTriumphChassis_0";
			engineID = "SpaceTriumphEngine_0";
			break;

		case "Triumph":
			chassisID = "TriumphChassis_0";
			engineID = "TriumphEngine_0";
			wheelID = "TriumphWheels_0";
			break;
		default:
			break;
		}
		int playerIdx = this.GetComponent<mbRacer>().playerIdx;
		// For a human player the saved selection replaces every default, including the empty ones.
		if(Main.IsHumanPlayer(playerIdx, false))
		{
			// The array is read by fixed position, and indices 0 to 10 line up with SetUpgrades'
			// parameter order; it must hold at least 11 entries.
			string[] savedUpgrades = SaveManager.gameSave.GetSelectedUpgrade(Main.ccLevel, carID, playerIdx);
			chassisID = savedUpgrades[0];
			engineID = savedUpgrades[1];
			wheelID = savedUpgrades[2];
			gearboxID = savedUpgrades[3];
			offensiveID = savedUpgrades[4];
			defensiveID = savedUpgrades[5];
			decalID = savedUpgrades[6];
			antennaID = savedUpgrades[7];
			hatID = savedUpgrades[8];
			colourID = savedUpgrades[9];
			slipstreamID = savedUpgrades[10];
		}
		SetUpgrades(chassisID, engineID, wheelID, gearboxID,offensiveID,defensiveID,decalID, antennaID, hatID, colourID, slipstreamID);
	}	
	

	/// <summary>
	/// Recolours the chassis and engine: when the root has a MeshRenderer only that one is tinted,
	/// otherwise every child renderer is. Reading .material gives each renderer its own material
	/// instance, so other cars sharing the asset keep their colour.
	/// </summary>
	public void ColourCar(Color colour)
	{
		MeshRenderer chassisRenderer = chassisGo.GetComponent<MeshRenderer>();
		if(chassisRenderer != null)
		{
			chassisRenderer.material.color = colour;
		}
		else
		{
			MeshRenderer[] renderers = chassisGo.GetComponentsInChildren<MeshRenderer>();
			for(int i = 0; i < renderers.Length; i++)
			{	
				renderers[i].material.color = colour;
			}
		}
		MeshRenderer engineRenderer = engineGo.GetComponent<MeshRenderer>();
		if(engineRenderer != null)
		{
			engineRenderer.material.color = colour;
		}
		else
		{
			MeshRenderer[] renderers = engineGo.GetComponentsInChildren<MeshRenderer>();
			for(int i = 0; i < renderers.Length; i++)
			{	
				renderers[i].material.color = colour;
			}
		}

	}

	/// <summary>
	/// Does nothing unless carID is a key in Main.gCarPrefabs. Paths use the prefab's mCarID rather
	/// than carID, e.g. "Upgrades/" + mCarID + "/Chassis/" + chassisID. The offensive, defensive,
	/// decal and colour IDs are accepted but not applied here.
	/// </summary>
	public void SetUpgrades(string chassisID, string engineID, string wheelID, string gearboxID, string offensiveID, string defensiveID, string decalID, string antennaID, string hatID, string colourID, string slipstreamID)
	{
		Main.tCarPrefab carPrefab = null;
		if (Main.gCarPrefabs.TryGetValue(carID, out carPrefab))
		{
		string chassisPath = "Upgrades/" + carPrefab.mCarID + "/Chassis/" + chassisID;
		string enginePath = "Upgrades/" + carPrefab.mCarID + "/Engines/" + engineID;
		string wheelPath = "Upgrades/" + carPrefab.mCarID + "/Wheels/" + wheelID;
		string gearboxPath = "Upgrades/" + carPrefab.mCarID + "/Gearbox/" + gearboxID;
		string antennaPath = "Upgrades/" + carPrefab.mCarID + "/Antenna/" + antennaID;
		string hatPath = "Upgrades/" + carPrefab.mCarID + "/Hats/" + hatID;
		string slipstreamPath = "Upgrades/" + carPrefab.mCarID + "/Slipstream/" + slipstreamID;
			// An empty ID leaves the current part in place rather than removing it.
			if(!string.IsNullOrEmpty(chassisID))
			{SetChassis(chassisPath);}
			if(!string.IsNullOrEmpty(engineID))
			{SetEngine(enginePath);}
			if(!string.IsNullOrEmpty(wheelID))
			{SetWheels(wheelPath);}
			else
				SetWheels("Upgrades/JetcarWheels");
			if(!string.IsNullOrEmpty(gearboxID))
			{SetGearbox(gearboxPath);}
			if(!string.IsNullOrEmpty(antennaID))
			{SetAntenna(antennaPath);}
			if(!string.IsNullOrEmpty(hatID))
			{SetHat(hatPath);}
			if(!string.IsNullOrEmpty(slipstreamID))
			{SetSlipstream(slipstreamPath);}
		}

	}

	public void SetID(string input)
	{
		carID = input;
	}

	public void SetChassis(string upgradePath)
	{
		if(chassisGo)
		{ Destroy(chassisGo); }
		// Resources.Load yields null for a path that does not exist, and Instantiate then throws,
		// so every non-empty ID must match a prefab.
		chassisGo = Instantiate(Resources.Load<GameObject>(upgradePath),chassisPosition.position,chassisPosition.rotation,chassisPosition);

		foreach(MeshRenderer mr in chassisGo.GetComponentsInChildren<MeshRenderer>())
		{
			objectsToGhost.Add(mr);
		}
	}

	public void SetEngine(string upgradePath)
	{
		if(engineGo)
		{ Destroy(engineGo); }
		engineGo = Instantiate(Resources.Load<GameObject>(upgradePath),enginePosition.position,enginePosition.rotation,enginePosition);
		foreach(MeshRenderer mr in engineGo.GetComponentsInChildren<MeshRenderer>())
		{
			objectsToGhost.Add(mr);
		}
	}

	public void SetWheels(string upgradePath)
	{
		if(wheelGo)
		{ Destroy(wheelGo); }
		wheelGo = Instantiate(Resources.Load<GameObject>(upgradePath),wheelPosition.position,wheelPosition.rotation,wheelPosition);
		// Requires an mbRacer on the same GameObject; it is handed the new wheel root so it can
		// rebuild its wheel geometry.
		mbRacer racer = GetComponent<mbRacer>();
		racer.SetupWheelGeom(wheelGo.transform);

		foreach(MeshRenderer mr in wheelGo.GetComponentsInChildren<MeshRenderer>())
		{
			objectsToGhost.Add(mr);
		}
	}

	public void SetGearbox(string upgradePath)
	{
		if(gearboxGo)
		{ Destroy(gearboxGo); }
		gearboxGo = Instantiate(Resources.Load<GameObject>(upgradePath),gearboxPosition.position,gearboxPosition.rotation,gearboxPosition);
	}

	public void SetAntenna(string upgradePath)
	{
		if(antennaGo)
		{ Destroy(antennaGo); }
		antennaGo = Instantiate(Resources.Load<GameObject>(upgradePath),antennaPosition.position,antennaPosition.rotation,antennaPosition);
	}

	public void SetHat(string upgradePath)
	{
		if(hatGo)
		{ Destroy(hatGo); }
		hatGo = Instantiate(Resources.Load<GameObject>(upgradePath),hatPosition.position,hatPosition.rotation,hatPosition);
		
	}
	
	public void SetSlipstream(string upgradePath)
	{
		if(slipstreamGo)
		{ Destroy(slipstreamGo); }
		slipstreamGo = Instantiate(Resources.Load<GameObject>(upgradePath),slipstreamPosition.position,slipstreamPosition.rotation,slipstreamPosition);
	}

	public List<MeshRenderer> GetGhostObjects()
	{
		return objectsToGhost;
	}
}
