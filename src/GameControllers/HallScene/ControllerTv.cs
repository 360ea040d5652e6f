/*
 * Shows a flat video on a TV mesh by fading its material's "_Transparent" float between 0 and 1;
 * IsScreenShow tells whether the last finished fade left the screen shown. Init starts the screen
 * hidden and records its starting texture. SetDefaultTexture and HideScreen put that texture back
 * over the last video frame.
 */
namespace GameControllers.HallScene
{
    using System.Collections;

    using Core.Controller;

    using UnityEngine;

    public class ControllerTv : GameViewControllerBase
    {
        private Material _material;
        private Texture _defaultTexture;
        private GameObject[] _renderingObjects;

        public bool IsScreenShow { get; private set; }
        public GameObject[] RenderingObjects { get { return _renderingObjects; } }

        public override void Init()
        {
            // Renderer.material gives this renderer its own material instance, so the fades don't
            // touch other objects that share the asset.
            _material = GetComponent<MeshRenderer>().material;
            _material.SetFloat("_Transparent", 0f);
            _defaultTexture = _material.mainTexture;
            _renderingObjects = new GameObject[]
                {
                    gameObject
                };
        }

        public void SetDefaultTexture()
        {
            _material.mainTexture = _defaultTexture;
        }

        public IEnumerator ShowScreen()
        {
            while (_material.GetFloat("_Transparent") < 1)
            {
                // The value rises by one per second of frame time, so a full show or hide takes
                // about a second.
                _material.SetFloat("_Transparent", _material.GetFloat("_Transparent") + Time.deltaTime);
                yield return null;
            }

            _material.SetFloat("_Transparent", 1);
            IsScreenShow = true;
        }

        public IEnumerator HideScreen()
        {
            yield return null;
            _material.mainTexture = _defaultTexture;
            while (_material.GetFloat("_Transparent") > 0)
            {
                _material.SetFloat("_Transparent", _material.GetFloat("_Transparent") - Time.deltaTime);
                yield return null;
            }

            _material.SetFloat("_Transparent", 0);
            IsScreenShow = false;
        }
    }
}
