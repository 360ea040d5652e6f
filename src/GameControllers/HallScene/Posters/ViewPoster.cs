/*
 * Drives one poster in the hall. Init hides its watch button, reads the poster number from the
 * GameObject name and applies the default texture. SetPoster swaps in downloaded art. For video
 * content it also registers listeners: a click shows the watch button, an exit hides it after a
 * delay, and pressing the button plays the URL as 360 or flat video. Dispose restores the default
 * texture.
 */
using GameControllers.Core.View;
using UnityEngine;
using static Core.GameSystem;

namespace GameControllers.HallScene.Posters
{
    public class ViewPoster : VRInteractableViewUniversalTrigerBase
    {
        public enum ContentType
        {
            IMAGE,
            VIDEO_360,
            VIDEO_2D
        }

        [SerializeField] private Texture2D    _defaultPoster;
        [SerializeField] private ViewWatchButton _button;

        private Material _posterMaterial;

        public override void Init()
        {
            base.Init();
            _button.Init();
            
            _button.SetVisible(false);

            // The GameObject name must be an integer string; int.Parse throws otherwise.
            PosterId        = int.Parse(gameObject.name);
            
            _posterMaterial = gameObject.GetComponent<Renderer>().sharedMaterial;
            _posterMaterial.mainTexture = _defaultPoster;
        }
        
        public void SetPoster(Texture2D posterTexture, ContentType contentTye = ContentType.IMAGE, string url = null)
        {
            if (posterTexture != null)
            {
                _posterMaterial.mainTexture = posterTexture;
            }

            // A null texture keeps the current one. Images, and any content without a URL, get no
            // watch button and no listeners.
            if (url == null || contentTye == ContentType.IMAGE) return;
            
            // Clicking the poster shows the watch button, and leaving it schedules a hide.
            AddOnClickListener(ShowWatchButton);
            AddOnExitListener(HideWatchButton);

            switch (contentTye)
            {
                case ContentType.IMAGE:
                    break;
                case ContentType.VIDEO_360:
                    _button.AddListener(() => { PlayVideo(url, ControllerVideoPlayer.VideoType.SPHERICAL); });
                    break;
                case ContentType.VIDEO_2D:
                    _button.AddListener(() => { PlayVideo(url, ControllerVideoPlayer.VideoType.FLAT); });
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("contentTye", contentTye, null);
            }
        }

        public override void Dispose()
        {
            _posterMaterial.mainTexture = _defaultPoster;
        }

        private void PlayVideo(string url, ControllerVideoPlayer.VideoType videoType)
        {
            _button.SetVisible  (false);
            ViewControllers.GetViewController<ControllerVideoPlayer>().Play(url, videoType);
        }

        private void HideWatchButton()
        {
            StartCoroutine(HideWatchButtonCoroutine());
        }

        private System.Collections.IEnumerator HideWatchButtonCoroutine()
        {
            // Waits the base class's _timeOnClick seconds, then hides the button only if gaze is
            // not resting on it.
            yield return new WaitForSeconds(_timeOnClick);

            if (!_button.InFocus) _button.SetVisible(false);
        }

        private void ShowWatchButton()
        {
            _button.SetVisible(true);
        }

        public int PosterId { get; private set; }
    }
}
