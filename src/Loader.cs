using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour
{
    /// <summary>
    /// Frames, not seconds, so the delay varies with frame rate.
    /// </summary>
    private int framesToWait = 120;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (framesToWait > 0)
        {
            framesToWait--;
            // Hit only once, because decrementing stops at zero.
            if (framesToWait == 0)
            {
                AsyncOperation loadLevel = SceneManager.LoadSceneAsync("GameScene");
            }
        }
    }
}
