/*
 * Moves the main camera forward each frame while IsCanMoving is set and the primary mouse button
 * is held; it joins the per-frame OnUpdate event in Init and leaves it in Dispose.
 */
namespace GameControllers.Camera
{
    using global::Core;
    using Core.Controller;

    using UnityEngine;

    /// <summary>
    /// Walking: while IsCanMoving, holding the viewer's trigger moves the camera along its view.
    /// </summary>
    public class MovementController : GameViewControllerBase
    {
        [SerializeField]
        private float _speed = 2f;

        public bool IsCanMoving { get; set; }

        public override void Init()
        {
            GameSystem.Events.AddListener<OnUpdate>(MoveHandler);
        }

        public override void Dispose()
        {
            GameSystem.Events.RemoveListener<OnUpdate>(MoveHandler);
        }

        private void MoveHandler()
        {
            if (IsCanMoving && Input.GetMouseButton(0))
            {
                var cameraTransform = UnityEngine.Camera.main.transform;
                // Scaling by Time.deltaTime makes _speed units per second: at the default 2 and a
                // 0.5 s frame the camera goes 1 unit forward.
                cameraTransform.position += cameraTransform.forward * (_speed * Time.deltaTime);
            }
        }
    }
}
