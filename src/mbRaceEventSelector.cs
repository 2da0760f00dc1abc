/*
 * Shows race events as a carousel of ticket objects parented under this transform, driven by UI
 * navigation events. OnEnable rebuilds the tickets: the first NumUnlockedEvents indices get a
 * name, a thumbnail and a lock overlay if their event state is not unlocked, and the remaining
 * indices use a separate locked prefab. Each frame, Update eases a fractional scroll position
 * toward the selected index and places the tickets along a sine arc. Left and right moves change
 * the selection and the description text. Submit stores the choice on the current profile and
 * raises mOnSubmit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class mbRaceEventSelector : MonoBehaviour,
        ISubmitHandler, ICancelHandler, IMoveHandler, IEventSystemHandler {

    /// <summary>
    /// Indexed by event number. The array is allocated once with NumEvents slots and refilled on
    /// each later enable.
    /// </summary>
    private RectTransform[] mTix;

    /// <summary>
    /// Fractional carousel centre, measured in ticket indices. It eases toward mSelectedIdx each
    /// frame.
    /// </summary>
    private float mScrollPos;
    private int mSelectedIdx;

    public Text infoText;

    public UnityEvent mOnCancel;
    public UnityEvent mOnSubmit;

    void Update() {
        mScrollPos = Ont.EaseTo(mScrollPos, mSelectedIdx, 20.4f, Time.deltaTime);

        for (int j = 0; j < mTix.Length; j++) {
            // Example: with mScrollPos at 2.5, ticket 4 has displacement 1.5, so its x position is
            // sin(0.6) * 340, about 192.
            float displacement = (j - mScrollPos);
            float mag = Mathf.Abs(displacement);
            // Tickets more than four slots from the centre are deactivated and skip all layout
            // work.
            if (mag > 4.0f) {
                mTix[j].gameObject.SetActive(false);
                continue;
            }
            else {
                mTix[j].gameObject.SetActive(true);
            }

            // The ticket nearest the centre is moved last among its siblings, so it draws on top
            // of its neighbours.
            if (mag < 0.5f) {
                mTix[j].SetAsLastSibling();
            }
            Vector3 newLocPos = new Vector3(
                Mathf.Sin(displacement * 0.4f) * 340.0f, 0.0f, 0.0f);
            mTix[j].localPosition = newLocPos;
            float scale = 0.25f * (1.0f - Ont.CurveToOne(mag, 1.0f));
            // Only the selected ticket pulses, by up to 0.04 around its base scale.
            if (j == mSelectedIdx) {
                scale += 0.04f * Mathf.Sin(Time.time * 1.8f);
            }
            mTix[j].localScale = new Vector3(scale, scale, scale);
            mTix[j].localRotation = Quaternion.Euler(new Vector3(mTix[j].localRotation.x, mTix[j].localRotation.y, mTix[j].localRotation.z));
        }
    }

    public void OnMove(AxisEventData evt) {
        Debug.Log(evt.ToString());
        if (evt.moveDir == MoveDirection.Left) {
            GoToPrev();
        }
        else if (evt.moveDir == MoveDirection.Right) {
           GoToNext();
        }
    }

    public void OnCancel(BaseEventData evt) {
        mOnCancel.Invoke ();
    }

    public void OnSubmit(BaseEventData evt) {
        SubmitButtonPress();
    }

    public void SubmitButtonPress() {
        RaceEvent.SetCurrentEvent(mSelectedIdx);
        cPlayerProfile.GetCurrent().mLastEventName = RaceEvent.UnlockedEventName(mSelectedIdx);
        mOnSubmit.Invoke();
    }

    public void GoToNext() {
        mSelectedIdx++;
        // Clamps to the last unlocked index, so tickets from the locked prefab can never be
        // selected.
        if (mSelectedIdx >= RaceEvent.NumUnlockedEvents()) {
            mSelectedIdx = RaceEvent.NumUnlockedEvents() - 1;
        }
        infoText.text = RaceEvent.GetDescription(mSelectedIdx);
        // Nudges the scroll in the move direction so the carousel reacts at once, even when the
        // index was clamped.
        mScrollPos += 0.2f;

    }

    public void GoToPrev() {
        mSelectedIdx--;
        if (mSelectedIdx < 0) {
            mSelectedIdx = 0;
        }
        infoText.text = RaceEvent.GetDescription(mSelectedIdx);
        mScrollPos -= 0.2f;
    }

    void OnEnable() {
        if (mTix == null) {
            mTix = new RectTransform[RaceEvent.NumEvents()];
        }

        BuildEvents();
    }

    public void ClearEvents() {
        foreach (RectTransform ev in mTix) {
            if (ev != null) {
                Object.Destroy(ev.gameObject);
            }
        }
    }
    
    public void BuildEvents() {
        ClearEvents();

        string lastEvent = cPlayerProfile.GetCurrent().mLastEventName;
        // Falls back to the first ticket when the profile's last event name matches none of the
        // unlocked names.
        mSelectedIdx = 0;

        Debug.Log("Build Events, look for " + lastEvent);
        for (int j = 0; j < RaceEvent.NumUnlockedEvents(); j++) {
            string fileName = RaceEvent.UnlockedEventName(j);

            Object ticketPrefab = Resources.Load("Tickets/Ticket", typeof(GameObject));

            if (ticketPrefab == null) {
                Debug.LogError("Failed to find Resources/Tickets/" + fileName + " - race ticket ui");
            } else {
                ticketPrefab.name = fileName;
                if (fileName == lastEvent) {
                    mSelectedIdx = j;
                    infoText.text = RaceEvent.GetDescription(mSelectedIdx);
                }
                GameObject ticket = Instantiate(ticketPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                Text myText = ticket.GetComponentInChildren<Text>();
                myText.text = RaceEvent.GetPrettyName(j);

                Image myImage = ticket.GetComponent<Image>();
                Sprite mySprite = Resources.Load<Sprite>("LevelThumbs/" + RaceEvent.GetTicketThumb(j));
                myImage.sprite = mySprite;

                mTix[j] = ticket.GetComponent<RectTransform>();
                mTix[j].SetParent(transform);
                // New tickets go first among the siblings, so Update's reordering decides which
                // one ends up in front.
                mTix[j].SetAsFirstSibling();

                if (!RaceEvent.gEventState[j].unlocked) {
                    ticket.GetComponent<TicketEventTrigger>().unlocked = false;
                    GameObject lockObj = Instantiate(Main.mGlobal.uiMainMenu.lockPrefab);
                    lockObj.transform.SetParent(ticket.transform);
                    lockObj.transform.localPosition = Vector3.zero;
                } else {
                    ticket.GetComponent<TicketEventTrigger>().unlocked = true;
                }

                
            }
        }
        Object lockedTicketPrefab = Resources.Load("Tickets/Locked", typeof(GameObject));
        // Indices from NumUnlockedEvents up to NumEvents are filled from the locked prefab and
        // carry no name or thumbnail.
        for (int j = RaceEvent.NumUnlockedEvents(); j < RaceEvent.NumEvents(); j++) {
            mTix[j] = (Instantiate(lockedTicketPrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<RectTransform>(); 
            mTix[j].SetParent(transform);
            mTix[j].SetAsLastSibling();
        }

        // Starting the scroll past every index hides all tickets at first, so they slide in as
        // mScrollPos eases back to the selection.
        mScrollPos = RaceEvent.NumEvents() + 10;
    }
}
