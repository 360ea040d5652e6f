/*
 * Makes its button flip VR mode through the camera controller, which is looked up once in Init
 * rather than at each click.
 */
namespace GameControllers
{
    using global::Core;
    using Core.Controller;

    using Camera;

    using UnityEngine;
    using UnityEngine.UI;

    public class ControllerVRSwitch : SingletoneViewControllerBase
    {
        [SerializeField]
        private Button _switch;

        public override void Init()
        {
            base.Init();
            _switch.onClick.AddListener(GameSystem.ViewControllers.GetViewController<ControllerCamera>().SwichModeAction);
        }
    }
}
