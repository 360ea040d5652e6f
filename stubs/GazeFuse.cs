// Stand-in for the VR keyboard's gaze fuse: a behaviour that the VR login adds to the reticle's loading
// image and later disables; nothing else of it is called.
using UnityEngine;

namespace Keyboard
{
    public class GazeFuse : MonoBehaviour
    {
    }
}
