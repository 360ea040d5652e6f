namespace GameControllers
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// The gaze pointer; its loading image fills while a gaze rests.
    /// </summary>
    public class NortezaReticle : MonoBehaviour
    {
        public Image _loadingImage;
    }
}
