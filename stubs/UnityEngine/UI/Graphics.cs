// Stand-in for the engine's UI graphics and layout (UnityEngine.UI): text, images and layout settings keep their state;
// nothing is drawn; a vertical layout group stacks its children.
using System;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic
    {
        float fill = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public bool childForceExpandHeight { get; set; } = true;
    }

    // Stacks its active children top down, each its height below the one before, once a frame (the engine's layout pass).
    public class VerticalLayoutGroup : MonoBehaviour
    {
        void LateUpdate()
        {
            float y = 0f;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (!child.gameObject.activeSelf) continue;
                child.localPosition = new Vector3(0f, y, 0f);
                y -= child is RectTransform rect ? rect.sizeDelta.y : 0f;
            }
        }
    }
}
