/*
 * Moves a 360° video sphere onto and off the viewer's position. ShowSpherical freezes player
 * movement, centres the sphere on the camera and hides the hall. HideSpherical undoes these steps
 * in reverse order and parks the sphere back at its default spot. Both wait one frame first.
 */
namespace GameControllers.HallScene
{
    using System.Collections;

    using Camera;

    using global::Core;
    using Core.Controller;

    using UnityEngine;

    public class ControllerSphericalVideo : GameViewControllerBase
    {
        /// <summary>
        /// Parking spot 100 units below the origin, where the sphere stays while it is not in use.
        /// </summary>
        private readonly Vector3 DEFAULT_POSITION = new Vector3(0, -100, 0);

        [SerializeField]
        private GameObject _hall;
        private ControllerCamera _camera;
        private MovementController _movement;
        /// <summary>
        /// Single-element array holding this GameObject, handed to the video player as the surface
        /// to render onto.
        /// </summary>
        private GameObject[] _renderingObjects;

        private ControllerCamera ControllerCamera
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

        private MovementController Movement
        {
            get
            {
                if (_movement == null)
                {
                    _movement = GameSystem.ViewControllers.GetViewController<MovementController>();
                }

                return _movement;
            }
        }

        public GameObject[] RenderingObjects { get { return _renderingObjects; } }

        public override void Init()
        {
            _renderingObjects = new GameObject[]
                {
                    gameObject
                };
        }

        public IEnumerator ShowSpherical()
        {
            yield return null;
            // Movement stays frozen while the sphere surrounds the camera, so the viewer stays at
            // its centre.
            Movement.IsCanMoving = false;
            transform.position = ControllerCamera.Position;
            _hall.SetActive(false);
        }

        public IEnumerator HideSpherical()
        {
            yield return null;
            _hall.SetActive(true);
            transform.position = DEFAULT_POSITION;
            Movement.IsCanMoving = true;
        }
    }
}
