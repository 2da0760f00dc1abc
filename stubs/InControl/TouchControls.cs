// Replacement for the InControl input library's on-screen touch controls. There is no touch screen here: these
// components hold nothing and only get enabled or disabled.
using UnityEngine;

namespace InControl
{
    public class TouchManager : MonoBehaviour { }
    public class TouchStickControl : MonoBehaviour { }
    public class TouchButtonControl : MonoBehaviour { }
}
