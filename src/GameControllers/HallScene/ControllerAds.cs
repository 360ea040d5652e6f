/*
 * Holds the TV screens used for ads. Init copies the inspector list into the array the video
 * player renders onto, and SetDefaultTexture puts the fallback texture back on each screen's first
 * material.
 */
namespace GameControllers.HallScene
{
    using System.Collections.Generic;
    using System.Linq;

    using Core.Controller;

    using UnityEngine;

    public class ControllerAds : GameViewControllerBase
    {
        [SerializeField]
        private List<GameObject> _tvs;
        [SerializeField]
        private Texture _defaultTexture;
        private GameObject[] _renderingObjects;

        public GameObject[] RenderingObjects { get { return _renderingObjects; } }

        public override void Init()
        {
            _renderingObjects = _tvs.ToArray();
        }

        public void SetDefaultTexture()
        {
            foreach (var tv in _tvs)
            {
                tv.GetComponent<MeshRenderer>().materials[0].mainTexture = _defaultTexture;
            }
        }
    }
}
