using UnityEngine;

public class mbFinishLine : MonoBehaviour
{
    // This object is a trigger, receives collision messages from other objects
    void OnTriggerEnter(Collider hitObj)
    {
        // Every trigger entry is forwarded, whatever collider entered.
        Main.mPacer.SendMessage("OnFinishlineHit", hitObj);

    }
}
