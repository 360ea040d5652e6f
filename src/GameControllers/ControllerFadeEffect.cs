/*
 * Fades a mesh in and out by driving its material's "_Alpha" float. FadeIn turns off gaze input
 * and the VR switch, ramps alpha up frame by frame, then faces the camera and shows the logo.
 * FadeOut hides the logo, ramps alpha down, hides the renderer and turns those two controls back
 * on. While the logo is active, an update listener keeps turning the mesh toward the main camera.
 * Init must run before either coroutine, because it fetches the renderer.
 */
namespace GameControllers
{
    using System.Collections;

    using global::Core;
    using Core.Controller;

    using Camera;

    using UnityEngine;
    using UnityEngine.Rendering;

    [RequireComponent(typeof(MeshRenderer))]
    public class ControllerFadeEffect : SingletoneViewControllerBase
    {
        private MeshRenderer _renderer;
        private ControllerCamera _camera;

        private const float MIN_ALPHA = 0f;
        private const float MAX_ALPHA = 1f;

        [SerializeField]
        private float _fadeSpeed = 1f;
        [SerializeField]
        private GameObject _logo;
        [SerializeField]
        private float _moveSpeed = 1f;

        /// <summary>
        /// Fetched from the controller registry on first use and cached.
        /// </summary>
        private ControllerCamera Camera
        {
            get
            {
                if (_camera == null)
                {
                    _camera = GameSystem.ViewControllers.GetViewController<ControllerCamera>();
                }

                return _camera;
            }
        }

        public override void Init()
        {
            base.Init();
            _renderer = GetComponent<MeshRenderer>();
            GameSystem.Events.AddListener<OnUpdate>(SmoothMovementHandler);
        }

        private void SmoothMovementHandler()
        {
            if (_logo.activeInHierarchy)
            {
                // Each frame covers only a fraction of the remaining angle, so the mesh trails
                // head turns instead of snapping to them.
                transform.rotation = Quaternion.Slerp(transform.rotation, UnityEngine.Camera.main.transform.rotation, Time.deltaTime * _moveSpeed);
            }
        }

        public IEnumerator FadeIn(bool resetAlpha = true)
        {
            GameSystem.ViewControllers.GetViewController<ControllerGaze>().GazeEnabled = false;
            GameSystem.ViewControllers.GetViewController<ControllerVRSwitch>().SetVisibility(false);
            _renderer.enabled = true;
            // With resetAlpha false, the fade continues from the material's current alpha rather
            // than jumping to the start value.
            float alpha = resetAlpha ? MIN_ALPHA : _renderer.material.GetFloat("_Alpha");

            // At a _fadeSpeed of 1 the ramp takes about one second at any frame rate. The last
            // step can overshoot, which is why alpha is set exactly once the loop ends.
            while (alpha < MAX_ALPHA)
            {
                yield return null;

                alpha += _fadeSpeed * Time.deltaTime;

                SetAlpha(alpha);
            }

            SetAlpha(MAX_ALPHA);
            transform.rotation = Quaternion.Euler(Camera.Rotation.eulerAngles.x, Camera.Rotation.eulerAngles.y, Camera.Rotation.eulerAngles.z);
            _logo.SetActive(true);
            
        }

        private void SetAlpha(float alpha)
        {
            _renderer.material.SetFloat("_Alpha", alpha);
        }

        public IEnumerator FadeOut(bool resetAlpha = true)
        {
            _logo.SetActive(false);
            float alpha = resetAlpha ? MAX_ALPHA : _renderer.material.GetFloat("_Alpha");

            while (alpha > MIN_ALPHA)
            {
                yield return null;

                alpha -= _fadeSpeed * Time.deltaTime;

                SetAlpha(alpha);
            }

            SetAlpha(MIN_ALPHA);
            _renderer.enabled = false;
            GameSystem.ViewControllers.GetViewController<ControllerGaze>().GazeEnabled = true;
            GameSystem.ViewControllers.GetViewController<ControllerVRSwitch>().SetVisibility(true);
        }
    }
}
