using UnityEngine;

/// <summary>
/// Sits on a race event ticket; mbRaceEventSelector marks whether its event is unlocked.
/// </summary>
public class TicketEventTrigger : MonoBehaviour {
	public bool unlocked;
}
