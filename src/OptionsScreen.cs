/*
 * Slides this panel's local position toward the target set by OptionsManager at
 * tileTransitionSpeed units per second, using unscaled time so it still moves when the time scale
 * is zero.
 */
using UnityEngine;

public class OptionsScreen : MonoBehaviour
{
    [HideInInspector]
    public OptionsManager manager;
    [HideInInspector]
    public Vector3 target;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.localPosition != target)
        {
            transform.localPosition = Vector2.MoveTowards(transform.localPosition, target, manager.tileTransitionSpeed * Time.unscaledDeltaTime);
        }
    }
}
