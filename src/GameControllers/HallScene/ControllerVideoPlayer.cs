/*
 * Routes one media player between three outputs: a 360° sphere, the TV screen and the ad screens.
 * Play first stops the current type with a teardown that depends on the new type. It then starts a
 * coroutine that waits for the player to be idle, points it at the target's objects and plays the
 * URL. When a sphere or TV clip ends, or Stop is called outside an ad, that output is torn down
 * and a looping ad plays. Init must run before any other member, because it finds the player and
 * the sibling controllers.
 */
namespace GameControllers.HallScene
{
    using System;
    using System.Collections;

    using global::Core;
    using Core.Controller;

    using UnityEngine;

    public class ControllerVideoPlayer : GameViewControllerBase
    {
        /// <summary>
        /// Output a clip is routed to: the 360° sphere, the TV screen or the ad screens.
        /// </summary>
        public enum VideoType
        {
            SPHERICAL,
            FLAT,
            ADS
        }

        /// <summary>
        /// Null until the first Play; after that it holds the type of the most recent Play,
        /// including the ad started after a clip ends.
        /// </summary>
        private VideoType? _curentVideoType;
        private ControllerAds _controllerAds;
        private ControllerSphericalVideo _controllerSphericalVideo;
        private ControllerTv _controllerTv;
        private UniversalMediaPlayer _videoPlayer;
        private ControllerFadeEffect _fadeEffect;

        /// <summary>
        /// Unity serializes this public field. If it is left unset, it is looked up on first use
        /// and kept.
        /// </summary>
        public ControllerMenu _controllerMenu;

        private ControllerFadeEffect FadeEffect
        {
            get
            {
                if (_fadeEffect == null)
                {
                    _fadeEffect = GameSystem.ViewControllers.GetViewController<ControllerFadeEffect>();
                }

                return _fadeEffect;
            }
        }

        /// <summary>
        /// Passes through the player's own state; PrepareVideo and VideoStop also read it.
        /// </summary>
        public bool IsPlaying
        {
            get { return _videoPlayer.IsPlaying; }
        }

        public bool isADSPlaying
        {
            get { return _curentVideoType == VideoType.ADS; }
        }

        /// <summary>
        /// Set when the player could not start the clip of the last Play.
        /// </summary>
        public bool IsError { get; private set; }

        public override void Init()
        {
            _videoPlayer = FindObjectOfType<UniversalMediaPlayer>();
            _controllerAds = GameSystem.ViewControllers.GetViewController<ControllerAds>();
            _controllerSphericalVideo = GameSystem.ViewControllers.GetViewController<ControllerSphericalVideo>();
            _controllerTv = GameSystem.ViewControllers.GetViewController<ControllerTv>();
            _videoPlayer.AddEndReachedEvent(VideoEnd);
            // This flag lets the spherical coroutine stop waiting for playback when the clip
            // fails.
            _videoPlayer.AddEncounteredErrorEvent(() => IsError = true);
        }

        public override void Dispose()
        {
            _videoPlayer.Release();
        }

        public void Play(string url, VideoType videoType)
        {
            // Teardown has to come before _curentVideoType is overwritten, because VideoStop picks
            // its steps from the outgoing type.
            VideoStop(videoType);
            _curentVideoType = videoType;
            IsError = false;
            switch (videoType)
            {
                case VideoType.SPHERICAL:
                    // The menu's buttons are switched on only for 360° clips, and off for flat
                    // clips and ads.
                    TryChangeMenuState(true);
                    StartCoroutine(PlaySphericalVideo(url));
                    break;
                case VideoType.FLAT:
                    TryChangeMenuState(false);
                    StartCoroutine(PlayTvVideo(url));
                    break;
                case VideoType.ADS:
                    TryChangeMenuState(false);
                    StartCoroutine(PlayAdsVideo(url));
                    break;
                default:
                    throw new ArgumentOutOfRangeException("videoType", videoType, null);
            }
        }

        private void TryChangeMenuState(bool state)
        {
            // TryGetViewController writes into the field, so a menu that is found is cached. If
            // none is registered, the state change is skipped.
            if (_controllerMenu == null && !GameSystem.ViewControllers.TryGetViewController<ControllerMenu>(out _controllerMenu))
            {
                return;
            }

            _controllerMenu.ChangeButtonState(state);
        }

        public void Stop()
        {
            // Stop is ignored while an ad is current, so an ad runs until another Play replaces
            // it.
            if (_curentVideoType != VideoType.ADS)
            {
                VideoEnd();
            }
        }

        /// <summary>
        /// The fade covers the scene before the sphere moves. It stays until the player reports
        /// IsPlaying, so the viewer never sees an empty sphere; if the clip can't be opened, it lifts
        /// on the player's error.
        /// </summary>
        private IEnumerator PlaySphericalVideo(string url)
        {
            yield return FadeEffect.FadeIn();
            yield return PrepareVideo(_controllerSphericalVideo.RenderingObjects);
            yield return _controllerSphericalVideo.ShowSpherical();
            _videoPlayer.Path = url;
            _videoPlayer.Play();
            while (!_videoPlayer.IsPlaying && !IsError)
            {
                yield return null;
            }
            yield return FadeEffect.FadeOut();
        }

        private IEnumerator EndSphericalVideo()
        {
            yield return FadeEffect.FadeIn();
            yield return _controllerSphericalVideo.HideSpherical();
            yield return FadeEffect.FadeOut();
        }

        private IEnumerator PlayTvVideo(string url)
        {
            yield return PrepareVideo(_controllerTv.RenderingObjects);
            if (!_controllerTv.IsScreenShow)
            {
                yield return _controllerTv.ShowScreen();
            }
            _videoPlayer.Path = url;
            _videoPlayer.Play();
        }

        private IEnumerator EndTvVideo()
        {
            if (_controllerTv.IsScreenShow)
            {
                yield return _controllerTv.HideScreen();
            }
        }

        private IEnumerator PlayAdsVideo(string url)
        {
            // Ads are the only clips prepared with looping on.
            yield return PrepareVideo(_controllerAds.RenderingObjects, true);
            _videoPlayer.Path = url;
            _videoPlayer.Play();
        }

        private IEnumerator EndAdsVideo()
        {
            // Puts the ad screens' fallback texture back, so the last ad frame doesn't stay on
            // them.
            _controllerAds.SetDefaultTexture();
            yield return new WaitForEndOfFrame();
        }

        private IEnumerator PrepareVideo(GameObject[] renderingObjects, bool isLoop = false)
        {
            // Waits until the previous clip has actually stopped, then for the end of the frame,
            // so the targets and the loop flag change only while the player is idle.
            while (_videoPlayer.IsPlaying)
            {
                yield return null;
            }
            yield return new WaitForEndOfFrame();
            _videoPlayer.RenderingObjects = renderingObjects;
            _videoPlayer.Loop = isLoop;
        }

        /// <summary>
        /// When going from flat to flat, the screen stays visible and only its texture is reset.
        /// From 360° to 360°, the sphere stays and the new clip's fade covers the switch.
        /// </summary>
        private void VideoStop(VideoType targetVideoType)
        {
            if (_videoPlayer.IsPlaying)
            {
                _videoPlayer.Stop();
                // Clearing the targets detaches the stopped clip from every output before the next
                // one is prepared.
                _videoPlayer.RenderingObjects = null;
            }
            if (_curentVideoType != null)
            {
                switch (_curentVideoType.Value)
                {
                    case VideoType.SPHERICAL:
                        if (targetVideoType != VideoType.SPHERICAL)
                        {
                            StartCoroutine(EndSphericalVideo());
                        }
                        break;
                    case VideoType.FLAT:
                        if (targetVideoType != VideoType.FLAT)
                        {
                            StartCoroutine(EndTvVideo());
                        }
                        else
                        {
                            _controllerTv.SetDefaultTexture();
                        }
                        break;
                    case VideoType.ADS:
                        // Ads are torn down whatever the next type is, even when it is another ad.
                        StartCoroutine(EndAdsVideo());
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("_curentVideoType", _curentVideoType, null);
                }
            }
        }

        private void VideoEnd()
        {
            if (_curentVideoType != null)
            {
                switch (_curentVideoType.Value)
                {
                    case VideoType.SPHERICAL:
                        StartCoroutine(EndSphericalVideo());
                        // A finished 360° or flat clip is followed by the ad at this fixed URL,
                        // which goes through Play like any other request.
                        Play("https://www.youtube.com/watch?v=RhFMIRuHAL4", VideoType.ADS);
                        break;
                    case VideoType.FLAT:
                        StartCoroutine(EndTvVideo());
                        Play("https://www.youtube.com/watch?v=RhFMIRuHAL4", VideoType.ADS);
                        break;
                    case VideoType.ADS:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("_curentVideoType", _curentVideoType, null);
                }
            }
        }
    }
}
