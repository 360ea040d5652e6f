namespace GameControllers.Camera
{
    using Core.Controller;

    using UnityEngine;
    using UnityEngine.XR;

    /// <summary>
    /// On the main camera. VR mode is the engine's XR setting.
    /// </summary>
    public class ControllerCamera : SingletoneViewControllerBase
    {
        public Quaternion Rotation { get { return transform.rotation; } }

        public Vector3 Position { get { return transform.position; } }

        public bool VRModeEnabled { get { return XRSettings.enabled; } }

        public void SwichModeAction()
        {
            XRSettings.enabled = !XRSettings.enabled;
        }
    }
}
