/*
 * Wraps the ReflectionProbe on the same GameObject so the hall's reflections can be re-rendered on
 * demand; Init must run before Rebake.
 */
namespace GameControllers.HallScene
{
    using Core.Controller;

    using UnityEngine;

    public class ControllerReflectionProbe : GameViewControllerBase
    {
        private ReflectionProbe _reflectionProbe;

        public override void Init()
        {
            _reflectionProbe = GetComponent<ReflectionProbe>();
        }

        public void Rebake()
        {
            _reflectionProbe.RenderProbe();
        }
    }
}
