/*
 * Adds an enable/disable layer over a controller's GameObject. Enable and Disable act only when
 * the active state would change, and Disable calls ClearData after deactivating, so subclasses can
 * reset their state there.
 */
namespace GameControllers.Core.Controller
{
    public abstract class GameViewControllerBase : ViewControllerBase
    {
        public virtual bool IsEnabled
        {
            get
            {
                return gameObject.activeSelf;
            }
        }

        public virtual void Enable()
        {
            if (!IsEnabled)
            {
                gameObject.SetActive(true);
            }
        }

        public virtual void Disable()
        {
            if (IsEnabled)
            {
                gameObject.SetActive(false);
                ClearData();
            }
        }

        public virtual void ClearData()
        {
        }
    }
}
