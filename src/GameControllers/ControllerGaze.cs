/*
 * Hands out the gaze input module and its reticle, and switches both on or off together through
 * GazeEnabled; reading GazeEnabled reports only the module's state.
 */
namespace GameControllers
{
    using Core.Controller;

    using UnityEngine;

    public class ControllerGaze : SingletoneViewControllerBase
    {
        [SerializeField]
        private GazeInputModule _gazeInputModule;
        [SerializeField]
        private NortezaReticle _reticle;

        public GazeInputModule GetGazeModule { get { return _gazeInputModule; } }

        public NortezaReticle GetNortezaReticle { get { return _reticle; } }

        /// <summary>
        /// Switches the gaze input and its reticle together.
        /// </summary>
        public bool GazeEnabled
        {
            get { return _gazeInputModule.enabled; }
            set
            {
                _gazeInputModule.enabled = value;
                _reticle.enabled = value;
            }
        }
    }
}
