/// <summary>
/// Shows or hides a trigger button, keeping its Enabled flag and its GameObject's active state in
/// step.
/// </summary>
public class ViewWatchButton : GameControllers.Core.View.VRInteractableViewTrigerBase
{
    public override void Init()
    {
        base.Init();
    }

    public void SetVisible(bool isActive)
    {
        Enabled = isActive;
        gameObject.SetActive(isActive);
    }
}
