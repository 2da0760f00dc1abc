/*
 * Holds one player's identity, colour, car choices, score and race outcome. result serves as both
 * a finish flag and a placing. It stays -1 until set; SetResult stores a raw value and SetPlacing
 * stores placing plus 5. Placing therefore reads 7 back as placing 2 and returns -1 for anything
 * below 5.
 */
using UnityEngine;
using InControl;

public class PlayerInfo
{
    private tHSV colour;

    public Color uiColour;       // what the player colour appears like on screen
    public Color worldColour;    // what the player colour appears like in the 3D world

    public string name;
    public int raceCarTemplate;
    public int numCookies;
    public int numWins;
    public int score;
    public int prevScore;

    private int result = -1;
    public float finishTime;

    public float pacerSequenceVal;
    public Vector2 uiPos;

    public bool locallyControlled;
    public bool remotelyControlled;
    public mbRacer raceCar;
    public InputDevice controller;

    public int selectedEngine;
    public int selectedWheels;
    public int selectedChassis;
    public string selectedCar;

    public void SetColour(tHSV inColour)
    {
        // The world colour is the same colour with its saturation scaled to 90%, so s 0.8 becomes
        // 0.72.
        colour = inColour;
        uiColour = inColour.ToColor();
        inColour.s *= 0.9f;
        worldColour = inColour.ToColor();
    }

    public int GetResult()
    {
        return result;
    }

    public void SetResult(int inResult, float inFinishTime)
    {
        // A second call only logs; it still overwrites the result and the finish time.
        if (result != -1)
        {
            Debug.LogError("Tried to SetResult on a player that has already finished?!");
        }

        result = inResult;
        finishTime = inFinishTime;
    }

    public void SetPlacing(int placing)
    {
        result = 5 + placing;
    }

    public int Placing()
    {
        if(result < 5)
        {
            return -1;
        }
        return result - 5;
    }

    public void ClearResult()
    {
        result = -1;
        finishTime = 0f;
    }

    public tHSV GetColour()
    {
        return colour;
    }
}
