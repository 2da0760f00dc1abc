/*
 * Loads race rules, pacer types, races and event definitions from JSON resources into static
 * tables, links each event to its races and rule set, and keeps per-event player state such as
 * plays, unlock flags and best times. InitialiseModule must run before the accessors are used. It
 * loads only once and builds default state, and LoadProfileData then swaps saved entries into that
 * state by id. gEventState and gEventDef share indices, and gUnlockedEventIdx lists the indices of
 * unlocked events so menus can address events by their position among unlocked ones.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// This module defines the in-game representation (loaded from json resource files) of an in-game race event and its rules.
/// It also has some functions that the player selection UI uses to know what races there are and what their rules are.
public static class RaceEvent
{
    const bool PRETTY_PRINT_JSON = false;

    /// <summary>
    /// Returned by GetCurrentEventDef when Main.customRace is set and attract mode is off.
    /// </summary>
    public static tEventDef customEventDef;


    /// <summary>
    /// JsonUtility cannot read a bare top-level array, so each table is wrapped in an object whose
    /// array field c must match the key used in the JSON and profile data.
    /// </summary>
    [System.Serializable]
    public class statesContainer
    {
        public tEventState[] c;
    }

    [System.Serializable]
    public class defsContainer
    {
        public tEventDef[] c;
    }

    /// <summary>
    /// Per-event player state saved in the profile; id ties it to a tEventDef, and a time of 0
    /// means none has been recorded yet.
    /// </summary>
    [System.Serializable]
    public class tEventState
    {
        public string id;
        public int   numPlays;
        public bool  unlocked;
        public float recordTime;
        public float personalBestTime;
        public tRacePlacings[] placings;
    };

    [System.Serializable]
    public class tRacePlacings
    {
        private int    raceID;
        private int[]  placings;
    }

    [System.Serializable]
    public class rulesContainer
    {
        public tRaceRules[] c;
    }

    [System.Serializable]
    public class tRaceRules
    {
        public int    id;
        public int    requiredUpgradeBits;	
        public int    prohibitedUpgradeBits;	
        public bool   alwaysUnlocked;
        public bool   jetcar;
        public bool   racer;

        public int    requiredWinnings;		// must own at least this much
        public int    requiredLevel;			// must be on level N or above, counting level-complete levels not campain levels

        public bool   hasBarriers = true;
        public bool   open        = true;
		
        static private tRaceRules GetRules(int id)
        {
            for (int i = 0; i < gRaceRules.Length; ++i)
            {
                if (gRaceRules[i].id == id)
                {
                    return gRaceRules[i];
                }
            }
            return null;
        }
    }


    [System.Serializable]
    public class pacerContainer
    {
        public tPacerTypes[] c;
    }

    [System.Serializable]
    public class tPacerTypes
    {
        public int id;
        public int pacerType;
    }

    [System.Serializable]
    public class raceContainer
    {
        public tRaces[] c;
    }

    /// <summary>
    /// One race as read from the Races JSON. LoadEvents resolves its pacer and class links, and
    /// overwrites alwaysUnlocked, unlockedCar, unlockedUpgrades and demo with the values of the
    /// event that lists it.
    /// </summary>
    [System.Serializable]
    public class tRaces
    {
        public int    id;
        public int    pacerId;          // look up the pacer type
        /// <summary>
        /// Stays null if no pacer type has a matching id; if several match, the last one wins.
        /// </summary>
        private tPacerTypes _pacer;
        public float  raceDuration;   
        public string raceClass;        // look up the class in the pre-defined set
        /// <summary>
        /// Filled from the raceClass name by SetRaceClass, or replaced outright by
        /// SetCustomRaceClass.
        /// </summary>
        private mbRaceClass _raceClass;

        public float  rubberBand = 1f;  // factor multiplying the distance between player and pacer, when calculating how how much that affects the speed of either
        public float  slipstreamWidth = 4f;      // Taken into account when applying a slipstream boost (metres)
        public float  slipstreamDistance = 100f;     // Taken into account when applying a slipstream boost (metres)
        public float  slipstreamDecay = 1f;     // Taken into account when applying a slipstream boost (amount)

        public string location;
        public int    numRacers;
        public int    opponentLevel;
        public string roadTexture;
        public Color  roadEmissiveStart;
        public Color  roadEmissiveEnd;
        public bool   psychMode;
        public bool   alwaysUnlocked;
        public float  pacerSpeed = 1f;
        public float  pacerManoeverSpeed = .5f;

        public float  pickupRate;     // over-ride the pacer default
        public List<string>  allowedPickups = new List<string>();
        public string unlockedCar;
        public string[] unlockedUpgrades;

        public bool   demo;

        public string wallTexture;
        public string wallEmission;

        public mbRaceClass GetRaceClass() { return _raceClass; }

        public void SetRaceClass()
        {
            _raceClass = mbRaceClass.GetClassFromName(raceClass);
        }
		
		public void SetCustomRaceClass(mbRaceClass inClass)
		{
			_raceClass = inClass;
		}

        public float GetDuration() { return raceDuration; }

        public void SetPacer(tPacerTypes pacer)
        {
            _pacer = pacer;
        }
        public tPacerTypes GetPacer() { return _pacer; }
    }

    /// <summary>
    /// An event as read from the RaceEvents JSON; raceIDs are resolved into _races and raceRules
    /// into _rules during loading, and _races holds the same tRaces objects as gRaces.
    /// </summary>
    [System.Serializable]
    public class tEventDef
    {
        public string id;
        public string prettyName;    // This is for display on screen
        public string description;   // This is for display on screen
        public string thumbpic;      // name of .jpg file that shows the players a preview when selecting the race
        public int[] raceIDs;
        public int raceRules;
        public int numBouts;         // Number of races in the event
        public int prizeMoney;
        public int opponentLevel;
        private tRaces[] _races;
        private tRaceRules _rules;

        public bool   alwaysUnlocked;

        public int    requiredWinnings;		// must own at least this much
        public int    requiredLevel;			// must be on level N or above, counting level-complete levels not campain levels

        public string unlockedCar;
        public string[] unlockedUpgrades;

        public bool demo; // Don't offer this for purchase, only for demoing

        /// <summary>
        /// Position in _races, not a race id: with raceIDs [7, 3] and currentRaceID 1,
        /// GetCurrentRaceID returns 3.
        /// </summary>
        private int currentRaceID = 0;

        public string GetDescription() { return description; }
        public string GetPrettyName() { return prettyName; }
        public string GetTicketThumb() { return thumbpic; }
        public string GetUnlockedCar() { return unlockedCar; }

        public void SetCurrentRaceID(int id) { currentRaceID = id; }
        public int GetCurrentRaceID() { return _races[currentRaceID].id; }
        public tRaces GetCurrentRace() { return _races[currentRaceID]; }
        public tPacerTypes GetPacerType() { return _races[currentRaceID].GetPacer(); }

        public mbRaceClass GetRaceClass() { return _races[currentRaceID].GetRaceClass(); }

        public void SetRaceClass()
        {

        }

        public void SetRules(tRaceRules rules)
        {
            _rules = rules;
        }
        public tRaceRules GetRules() { return _rules; }

        public void SetRace(tRaces[] raceArray)
        {
            _races = raceArray;
        }

        public int GetOppoAILevel() { return _races[currentRaceID].opponentLevel; }
    };

    const int kPacerTypeRandom = -1;
    const int kLocationRandom = -1;


    private static int gSelectedEvent = 0;
    /// <summary>
    /// Set to the first definition on load and returned in place of the selected event while
    /// gUseAttractEvent is true.
    /// </summary>
    private static RaceEvent.tEventDef gAttractEvent = null;
    private static RaceEvent.tEventDef[] gEventDef = null;
    public static  RaceEvent.tRaceRules[] gRaceRules = null;
    private static RaceEvent.tPacerTypes[] gPacerTypes = null;
    public static  RaceEvent.tRaces[] gRaces = null;
    public static RaceEvent.tEventState[] gEventState = null;
    public static bool gUseAttractEvent = true;
    /// <summary>
    /// Ascending indices into gEventDef and gEventState of unlocked events; only the first
    /// gNumUnlocked entries are meaningful.
    /// </summary>
    private static int[] gUnlockedEventIdx = null;
    private static int gNumUnlocked = 0;

    /// <summary>
    /// Index into gEventDef and gEventState, normally set by SetCurrentEvent from a position in the
    /// unlocked list.
    /// </summary>
    public static int gCurrentEvent = 0;

    private static bool gModuleInitialised = false;

    public static int NumUnlockedEvents()
    {
        return gNumUnlocked;
    }


    public static int NumEvents()
    {
        return gEventDef.Length;
    }

    /// <summary>
    /// idx counts unlocked events only and is mapped through gUnlockedEventIdx; an idx at or past
    /// the unlocked count yields an empty string.
    /// </summary>
    public static string UnlockedEventName(int idx)
    {
        if (idx >= gNumUnlocked)
        {
            return string.Empty;
        }
        return gEventDef[gUnlockedEventIdx[idx]].id;
    }

    /// <summary>
    /// Uses the same mapping as UnlockedEventName and returns 0 past the unlocked count.
    /// </summary>
    public static int NumPlays(int idx)
    {
        if (idx >= gNumUnlocked)
        {
            return 0;
        }
        return gEventState[gUnlockedEventIdx[idx]].numPlays;
    }


    public static void CurrentEventCompleted(int placing, float raceTime)
    {
        int carId = Main.gPlayerInfo[0].raceCarTemplate;

        // A raceTime of 0 skips both time checks, but the play is still counted below.
        if (raceTime != 0.0f)
        {
            float record = gEventState[gCurrentEvent].recordTime;
            float pb     = gEventState[gCurrentEvent].personalBestTime;

            Debug.Log("Race records: \nRaceTime:"+raceTime+"\nRecord:"+record+"\npb:"+pb);

            if (placing == 1)//Only a win counts towards the personal best
            {
                // A stored 0 means there is no best yet, so any time replaces it; otherwise only a
                // faster time does.
                if (pb == 0.0f || pb > raceTime)
                {
                    gEventState[gCurrentEvent].personalBestTime = raceTime;
                }
            }

            // The record updates for any placing: with a record of 62.0, a 60.5 finish in second
            // place sets the record to 60.5 and leaves the personal best unchanged.
            if (record == 0.0f || record > raceTime)
            {
                    gEventState[gCurrentEvent].recordTime = raceTime;
            }
        }

        //Increment the number of times they've played this event
        gEventState[gCurrentEvent].numPlays++;

        RaceEvent.CheckForNewEvents();
    }

    /// <summary>
    /// idx is a position in the unlocked list; an index outside gUnlockedEventIdx is caught and
    /// logged, and gCurrentEvent keeps its old value.
    /// </summary>
    public static void SetCurrentEvent(int idx)
    {
        try
        {
            gCurrentEvent = gUnlockedEventIdx[idx];
        }
        catch
        {
            Debug.LogError("Out of range level index passed to RaceEvent.SetCurentEvent()");
        }
        return;
    }

    /// <summary>
    /// Reads the selected definition directly, without the attract and custom-race overrides that
    /// GetCurrentEventDef applies.
    /// </summary>
    public static RaceEvent.tEventDef GetCurrentDefInAttract()
    {
        return gEventDef[gCurrentEvent];
    }

    /// <summary>
    /// Precedence: the attract event while gUseAttractEvent is set, then the custom definition when
    /// Main.customRace is set, otherwise the selected event.
    /// </summary>
    public static RaceEvent.tEventDef GetCurrentEventDef()
    {
        if (gUseAttractEvent)
        {
            return gAttractEvent;
        }

        if (Main.customRace)
        {
            return customEventDef;
        }

        return gEventDef[gCurrentEvent];
    }

    /// <summary>
    /// With attract mode on and gCurrentEvent in range, this returns the attract event. Otherwise
    /// it returns the definition after the current one, or null when the current one is last,
    /// through the caught index exception.
    /// </summary>
    public static RaceEvent.tEventDef GetNextDef()
    {
        if (gUseAttractEvent && (gCurrentEvent < gEventDef.Length))
        {
            return gAttractEvent;
        }

        try
        {
            return gEventDef[gCurrentEvent+1];
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// id is used as a position in gEventDef and is not compared with any id field.
    /// </summary>
    public static RaceEvent.tEventDef GetDefById(int id)
    {
        return gEventDef[id];
    }

    /// <summary>
    /// These take positions in the full gEventDef table, not in the unlocked list, and ignore
    /// attract and custom-race modes.
    /// </summary>
    public static RaceEvent.tRaces GetCurrentRace() { return gEventDef[gCurrentEvent].GetCurrentRace(); }
    public static string GetDescription(int index) { return gEventDef[index].GetDescription();  }
    public static string GetPrettyName(int index) { return gEventDef[index].GetPrettyName(); }
    public static string GetUnlocked(int index) { return gEventDef[index].GetUnlockedCar(); }
    public static string GetTicketThumb(int index) { return gEventDef[index].GetTicketThumb(); }

    public static RaceEvent.tPacerTypes GetCurrentPacer() { return gEventDef[gCurrentEvent].GetPacerType(); }

    /// <summary>
    /// Recomputes every event's unlocked flag from CheckUnlockConditions, overwriting flags loaded
    /// from the profile, and relies on gEventState and gEventDef having the same length and order.
    /// newCount counts every available event, not only newly unlocked ones, so this returns true
    /// whenever any event is available. In that case it also rebuilds the unlocked list and flags
    /// the profile as changed.
    /// </summary>
    public static bool CheckForNewEvents()
    {
        int newCount = 0;

        for (int evt = 0; evt < gEventState.Length; ++evt)
        {
            bool isAvailable = CheckUnlockConditions(gEventDef[evt]);

            if (isAvailable)
            {
                gEventState[evt].unlocked = true;
                ++newCount;
            }
            else
            {
                gEventState[evt].unlocked = false;
            }
        }

        if (newCount > 0)
        {
            StatProfileData();

            cPlayerProfile.FlagProfileChanged();

            return true;
        }
        return false;
    }


    /// <summary>
    /// Starts from default state so that events missing from the save keep their defaults, then
    /// places each saved entry in the slot with the matching id; saved ids with no matching event
    /// are logged and dropped. The saved object itself takes the slot, so its unlocked flag stands
    /// until CheckForNewEvents runs.
    /// </summary>
    public static void LoadProfileData(RaceEvent.statesContainer prof)
    {
        if (!gModuleInitialised)
        {
            InitialiseModule();
        }
        DefaultProfileData();

        foreach (RaceEvent.tEventState raceStats in prof.c)
        {
            int evtIdx;
            // Searches from the end; evtIdx ends at -1 when no id matches.
            for (evtIdx = gEventState.Length - 1; evtIdx >= 0; evtIdx--)
            {
                if (gEventState[evtIdx].id == raceStats.id)
                {
                    break;
                }
            }
            if (evtIdx < 0)
            {
                Debug.Log("read in Saved profile data for a race event that doesn't exist:" + raceStats.id);
                continue;
            }

            gEventState[evtIdx] = raceStats;
        }
        StatProfileData();
    }

    /// <summary>
    /// The flag is set before loading, so a load that fails part way is not retried by later calls.
    /// </summary>
    public static void InitialiseModule()
    {
        if (gModuleInitialised)
        {
            return;
        }
        gModuleInitialised = true;

        LoadEvents();
    }

    /// <summary>
    /// Tables load in dependency order: races need pacer types, and events need races and rule
    /// sets. A missing resource logs an error, leaves its table empty and returns at once, so later
    /// tables, the default state and the attract event are not set.
    /// </summary>
    private static void LoadEvents()
    {
        string jsonString;
        // Load the json data defining the race rules
        TextAsset t = Resources.Load("RaceRules") as TextAsset;
        if (t == null)
        {
            Debug.LogError("Failed to load Race Rules data json.");
            gRaceRules = new tRaceRules[0];
            return;
        }
        rulesContainer rules = JsonUtility.FromJson<rulesContainer>(t.text);
		gRaceRules = rules.c;
		
		// Load the json data defining the type of pacer(s) (index of pacer type to call from a set in game code)
		t = Resources.Load("PacerTypes") as TextAsset;
		if (t == null)
		{
			Debug.LogError("Failed to load Pacer Types data json.");
			gPacerTypes = new tPacerTypes[0];
			return;
		}
		pacerContainer pacers = JsonUtility.FromJson<pacerContainer>(t.text);
		gPacerTypes = pacers.c;
		
		// Load the json data defining the races
        t = Resources.Load("Races") as TextAsset;
        if (t == null)
        {
            Debug.LogError("Failed to load Racers data json.");
            gRaces = new tRaces[0];
            return;
        }
        raceContainer races = JsonUtility.FromJson<raceContainer>(t.text);
		gRaces = races.c;

        // Resolves each race's class by name and its pacer by id.
        for (int r = 0; r < gRaces.Length; ++r)
        {
            gRaces[r].SetRaceClass();
            foreach (RaceEvent.tPacerTypes pType in gPacerTypes)
            {
                if (gRaces[r].pacerId == pType.id)
                {
                    gRaces[r].SetPacer(pType);
                }
            }
        }

        t = Resources.Load("RaceEvents") as TextAsset;
        if (t == null)
        {
            Debug.LogError("Failed to load Events data json.");
            gEventDef = new tEventDef[0];
            return;
        }
        defsContainer defs = JsonUtility.FromJson<defsContainer>(t.text);
        gEventDef = defs.c;
        for (int evtIdx = 0; evtIdx < gEventDef.Length; ++evtIdx)
        {
            // One slot per listed race id, each filled in list order with the race whose id
            // matches.
            tRaces[] rs = new tRaces[gEventDef[evtIdx].raceIDs.Length];
            int i=0;
            foreach (int rId in gEventDef[evtIdx].raceIDs)
            {
                 foreach(tRaces r in gRaces)
                 {
                     if(r.id == rId)
                     {
                         rs[i] = r;
                         ++i;
                     }
                 }
                 // numBouts becomes the count of listed race ids, replacing any JSON value;
                 // raceIDs [4, 9, 12] give 3.
                 gEventDef[evtIdx].numBouts = rs.Length;
            }
            gEventDef[evtIdx].SetRace(rs);
            // Copies event fields onto the event's own races (the first i slots of rs are filled);
            // a race in several events keeps the last event's fields.
            for (int r = 0; r < i; ++r)
            {
                rs[r].alwaysUnlocked = defs.c[evtIdx].alwaysUnlocked;
                rs[r].unlockedCar = defs.c[evtIdx].unlockedCar;
                rs[r].unlockedUpgrades = defs.c[evtIdx].unlockedUpgrades;
                rs[r].demo = defs.c[evtIdx].demo;
            }
            // Keeps the last rule set whose id equals the event's raceRules; with no match,
            // GetRules returns null.
            foreach (tRaceRules raceRule in gRaceRules)
            {
                if (raceRule.id == gEventDef[evtIdx].raceRules)
                {
                    gEventDef[evtIdx].SetRules(raceRule);
                }
            }
        }

        // Must come after gEventDef is complete, because it sizes gEventState and
        // gUnlockedEventIdx from it.
        DefaultProfileData();

        gAttractEvent = gEventDef[0]; // We assume the attract event is idx[0]
    }

    /// <summary>
    /// Lists the events whose unlocked flag is set.
    /// </summary>
    private static void StatProfileData()
    {
        gNumUnlocked = 0;
        for (int evt = 0; evt < gEventState.Length; ++evt)
        {
            if (gEventState[evt].unlocked)
            {
                gUnlockedEventIdx[gNumUnlocked] = evt;
                ++gNumUnlocked;
            }
        }
        
    }

    /// <summary>
    /// Replaces all per-event state with fresh entries that share ids and order with gEventDef;
    /// plays and times start at 0, and an entry is unlocked only if its definition is
    /// always-unlocked.
    /// </summary>
    private static void DefaultProfileData()
    {
        gEventState = new tEventState[gEventDef.Length];
        gUnlockedEventIdx = new int[gEventDef.Length]; // This array won't often be filled, but allocate just in case.

        gNumUnlocked = 0;
        for (int evt = 0; evt < gEventDef.Length; ++evt)
        {
            tEventState t = new tEventState();
            t.id = gEventDef[evt].id;
            t.numPlays = 0;
            t.unlocked = gEventDef[evt].alwaysUnlocked; // Default only
            gEventState[evt] = t;
        }

        StatProfileData();
    }

    /// <summary>
    /// Wraps the live state array without copying it, so the returned container reflects later
    /// changes to gEventState entries.
    /// </summary>
    public static statesContainer GetProfileData()
    {
        statesContainer c = new statesContainer();
        c.c = gEventState;
        return c;
    }

    private static string GetEventsProfileData()
    {
        Debug.Log("Want to load events data from player prfile, don't know how");
        return String.Empty;
    }

    /// <summary>
    /// An event is available only when it is marked always-unlocked or the global unlock-all
    /// setting is on.
    /// </summary>
    private static bool CheckUnlockConditions(RaceEvent.tEventDef evt)
    {
        if (evt.alwaysUnlocked || Main.mGlobal.unlockAllRaces)
        {
            return true;
        }
        return false;
    }

}
