/*
 * Runs a short per-player roulette that picks a pickup. Trigger starts a spin for a player index
 * from 0 to 3. Update then cycles that player's icon through the five item sprites until a random
 * duration passes. EndSpin stops the spin, and GiveReward grants the item matching the last shown
 * ID. Per-player state lives in parallel four-slot arrays created by Init, so Trigger needs Start
 * to have run first. Which UI Image shows a player's icon depends on Main.gNumHumans.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using InControl;
using System.Xml.Serialization;

public class mbRandomPickup : MonoBehaviour {

    Sprite[] thisSprite;

    [System.Serializable]
    public class Images {
        public Sprite missileImage;
        public Sprite minigunImage;
        public Sprite shieldImage;
        public Sprite ghostImage;
        public Sprite bombImage;
    }

    [System.Serializable]
    public class IconRefs {

        public Image p1Single;
        public Image p1Two;
        public Image p2Two;
        public Image p1Four;
        public Image p2Four;
        public Image p3Four;
        public Image p4Four;

    }

    [SerializeField]
    Images images;
    [SerializeField]
    IconRefs iconRefs;

    /// <summary>
    /// Parallel per-player state, indexed by player 0 to 3; slot i of every array belongs to the
    /// same spin.
    /// </summary>
    bool[] go;
    float[] swapTimer;
    /// <summary>
    /// Holds 0 to 4. The value 4 reaches the default branches, so it shows and grants the bomb.
    /// </summary>
    int[] pickupID;
    float[] timeToFind;
    float[] findTimer;

    /// <summary>
    /// Seconds between icon changes. A spin of 2.5 to 3 seconds gives roughly 25 to 30 changes.
    /// </summary>
    float timeBetweenSwap = 0.1f;

    // Use this for initialization
    void Start () {
        Init();
    }
	
	// Update is called once per frame
	void Update () {
	    if(go != null)
        {
            for (int i = 0; i < go.Length; i++)
            {
                if (go[i])
                {
                    if (findTimer[i] < timeToFind[i])
                    {
                        findTimer[i] += Time.deltaTime;
                        // The swap happens on the first frame after swapTimer reaches the
                        // threshold, so the real interval is a little over 0.1 seconds and depends
                        // on frame rate.
                        if (swapTimer[i] < timeBetweenSwap)
                        {
                            swapTimer[i] += Time.deltaTime;
                        }
                        else
                        {
                            swapTimer[i] = 0;
                            // Cycles through the IDs, for example 3 to 4 (bomb), then 4 back to 0
                            // (missile).
                            if(pickupID[i] < 4)
                            {
                                pickupID[i]++;
                            }
                            else
                            {
                                pickupID[i] = 0;
                            }

                            thisSprite[i] = ImageFromID(pickupID[i]);
                            ImageForPlayer(i).sprite = thisSprite[i];
                        }
                    }
                    else
                    {
                        // EndSpin clears go, so this branch runs once per spin.
                        EndSpin(i);
                    }
                }
                
            }
        }
	}

    void Init() {
        go = new bool[4];
        swapTimer = new float[4];
        pickupID = new int[4];
        timeToFind = new float[4];
        findTimer = new float[4];
        thisSprite = new Sprite[4];
    }

    void EndSpin (int player) {
        go[player] = false;
        swapTimer[player] = 0;
        findTimer[player] = 0;

        // The coroutine is started by name with the player as its single argument, so the string
        // must match the GiveReward method name.
        StartCoroutine("GiveReward", player);
    }

    /// <summary>
    /// Waits two seconds after the spin stops, then grants the item whose ID was last shown, so the
    /// reward always matches the icon the player saw. The icon is hidden only once the item has
    /// been granted, and not while a new spin shows it.
    /// </summary>
    System.Collections.IEnumerator GiveReward(int player) {
        int shownID = pickupID[player];
        yield return new WaitForSeconds(2);
        Main.gPlayerInfo[player].raceCar.FindPickup(NameFromID(shownID), true);
        if (!go[player])
            ImageForPlayer(player).gameObject.SetActive(false);
    }

    public void Trigger (int player) {
        // pickupID is not reset here, so each new spin continues cycling from the previous result.
        timeToFind[player] = Random.Range(2.5f, 3f);
        go[player] = true;
        ImageForPlayer(player).gameObject.SetActive(true);
    }

    /// <summary>
    /// Players 0 and 1 use the single-player or two-player icons only for matching human counts and
    /// otherwise the four-player icons. Players 2 and 3 always use four-player icons. Any other
    /// index returns null.
    /// </summary>
    Image ImageForPlayer(int player) {
        switch (player)
        {
            case 0:
                if (Main.gNumHumans == 1) {
                    return iconRefs.p1Single;
                } else if (Main.gNumHumans == 2)
                {
                    return iconRefs.p1Two;
                } else
                {
                    return iconRefs.p1Four;
                }

            case 1:
                if (Main.gNumHumans == 2)
                {
                    return iconRefs.p2Two;
                }
                else
                {
                    return iconRefs.p2Four;
                }

            case 2:
                return iconRefs.p3Four;

            case 3:
                return iconRefs.p4Four;

            default:
                return null;
        }
    }

    /// <summary>
    /// IDs follow the same order as NameFromID, so the sprite shown for an ID and the item name
    /// granted for it agree.
    /// </summary>
    Sprite ImageFromID (int id) {
        switch (id)
        {
            case 0:
                return images.missileImage;

            case 1:
                return images.minigunImage;

            case 2:
                return images.shieldImage;

            case 3:
                return images.ghostImage;

            default:
                return images.bombImage;
        }
    }

    string NameFromID (int id)
    {
        switch (id)
        {
            case 0:
                return "Missile";

            case 1:
                return "Minigun";

            case 2:
                return "Shield";

            case 3:
                return "Ghost";

            default:
                return "Bomb";
        }
    }
}
