/*
 * Keeps the controller's GameObject alive across scene loads once it is initialised.
 */
namespace GameControllers.Core.Controller
{
    using UnityEngine.SceneManagement;

    public class SingletoneViewControllerBase : ViewControllerBase
    {
        public override void Init()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
