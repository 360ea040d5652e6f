/*
 * Dims and restores the hall by fading a "_Brightness" float on every material loaded from the
 * "BirghtnessMaterials" resources folder. Init and Dispose both set all of them to full
 * brightness. SetBrightnessLow and SetBrightnessHight start a coroutine that moves each material
 * toward 0.3 or 1. Only one fade runs at a time, because starting a new one stops the old one.
 */
namespace GameControllers.HallScene
{
    using System;
    using System.Collections;
    using System.Linq;

    using Core.Controller;

    using UnityEngine;

    public class ControllerBirghtness : GameViewControllerBase
    {
        private Material[] _brightnessMaterials;

        /// <summary>
        /// Handle of the running fade, kept so a new request can stop it; the coroutine clears it
        /// when it finishes.
        /// </summary>
        private IEnumerator _changeBrightnessCorout;

        private const float LOW_BRIGHTNESS = 0.3f;
        private const float HIGHT_BRIGHTNESS = 1f;

        public override void Init()
        {
            _brightnessMaterials = Resources.LoadAll<Material>("BirghtnessMaterials");
            _brightnessMaterials.ToList().ForEach(x =>
                {
                    x.SetFloat("_Brightness", HIGHT_BRIGHTNESS);
                });
        }

        public void SetBrightnessLow()
        {
            SetBrightness(LOW_BRIGHTNESS);
        }

        public void SetBrightnessHight()
        {
            SetBrightness(HIGHT_BRIGHTNESS);
        }

        private void SetBrightness(float target)
        {
            // Before Init the array is null, so requests are ignored.
            if (_brightnessMaterials != null)
            {
                if (_changeBrightnessCorout != null)
                {
                    StopCoroutine(_changeBrightnessCorout);
                }

                _changeBrightnessCorout = ChangeBrightness(target);
                StartCoroutine(_changeBrightnessCorout);
            }
        }

        private IEnumerator ChangeBrightness(float target)
        {
            bool isNotEnd = true;

            // The direction depends on the target alone: any target other than 1 fades down.
            int coef = target == HIGHT_BRIGHTNESS ? 1 : -1;

            while (isNotEnd)
            {
                isNotEnd = false;
                // At 3 units a second, the 0.7 gap between low and high takes about 0.23 seconds
                // at any frame rate, for example 0.05 per step at 60 fps.
                float nextStep = Time.deltaTime * 3f * coef;

                for (int i = 0; i < _brightnessMaterials.Length; i++)
                {
                    var curentBrightness = _brightnessMaterials[i].GetFloat("_Brightness");

                    // A value within 0.1 of the target, or within this frame's step of it, is snapped
                    // to it, so the fade stops instead of stepping past.
                    if (Math.Abs(curentBrightness - target) < Math.Max(0.1f, Math.Abs(nextStep)))
                    {
                        _brightnessMaterials[i].SetFloat("_Brightness", target);
                    }
                    else
                    {
                        isNotEnd = true;
                        _brightnessMaterials[i].SetFloat("_Brightness", curentBrightness + nextStep);
                    }
                }

                // Yields after each pass, so all materials step together, one step a frame.
                yield return null;
            }

            yield return null;

            _changeBrightnessCorout = null;
            
        }

        public override void Dispose()
        {
            _brightnessMaterials.ToList().ForEach(x =>
            {
                x.SetFloat("_Brightness", HIGHT_BRIGHTNESS);
            });
        }
    }
}
