/*
 * Swaps a static model for an animated fractured one, then destroys the object once the named
 * crumble clip has had time to play.
 */
using UnityEngine;

public class mbCrumble : MonoBehaviour
{
    [SerializeField]
    private string crumbleAnimName;
    [SerializeField]
    private GameObject staticModel;
    [SerializeField]
    private Animator fracturedModel;

    public void Crumble()
    {        
        Destroy(GetComponent<BoxCollider>());
        fracturedModel.gameObject.SetActive(true);
        staticModel.gameObject.SetActive(false);

        float destroyDelay = 0.0f;
        RuntimeAnimatorController animController = fracturedModel.runtimeAnimatorController;
        // The last clip whose name matches sets the delay. With no match the delay stays 0 and the
        // object is destroyed without waiting.
        for (int c = 0; c < animController.animationClips.Length; c++)
        {
            // Fetch clip
            if (animController.animationClips[c].name == crumbleAnimName)
            {
                destroyDelay = animController.animationClips[c].length;
            }
        }

        Invoke("DestroyAfterCrumble", destroyDelay);
    }

    private void DestroyAfterCrumble()
    {
        Destroy(gameObject);
    }
}
