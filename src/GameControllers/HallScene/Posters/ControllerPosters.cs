/*
 * Fills the hall's posters with content and advances the loading display as content arrives. Init
 * registers each ViewPoster child by its PosterId. SetPosterContent looks a poster up by the
 * content's slot number.
 */
namespace GameControllers.HallScene.Posters
{
    using System.Collections.Generic;
    using System.Linq;

    using global::Core;
    using Core.Controller;

    using ServerCommunicationModels;

    using UnityEngine;

    public class ControllerPosters : GameViewControllerBase
    {
        private readonly Dictionary<int, ViewPoster> _posters = new Dictionary<int, ViewPoster>();
        private ControllerLoadingProcess loadProcess;

        public override void Init()
        {
            var posters = transform.GetComponentsInChildren<ViewPoster>().ToList();
            loadProcess = GameSystem.ViewControllers.GetViewController<ControllerLoadingProcess>();
            foreach (var poster in posters)
            {
                poster.Init();
                // Dictionary.Add throws on a repeated PosterId, so each child poster needs its own
                // id.
                _posters.Add(poster.PosterId, poster);
            }
        }

        public void SetPosterContent(Texture2D thumbnail, PosterContent poster)
        {
            // The slot number out of 28 becomes a percentage, with one raised item per 12.5%: slot
            // 14 gives 50% and 4 items, and slot 28 gives 8. The integer cast rounds down.
            float percent = (poster.slotNumber / 28f) * 100;
            float step = 12.5f;
            var countToRise = (int)(percent / step);
            loadProcess.RiseRandom(countToRise);

            Debug.Log(poster.slotNumber);
            // Falls back to the poster's name when its URL field is null or empty.
            var youtubeUrl = string.IsNullOrEmpty(poster.youtubeUrl) ? poster.name : poster.youtubeUrl;
            // Throws KeyNotFoundException when no poster has this slot number as its id.
            _posters[poster.slotNumber].SetPoster(thumbnail, poster.ContentType, youtubeUrl);
        }

        public override void Dispose()
        {
            _posters.ToList().ForEach(x =>
                {
                    x.Value.Dispose();
                });
        }
    }
}
