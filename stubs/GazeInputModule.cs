// Stand-in for the VR SDK's gaze input module: no raycast. The player sets Target, what the head points at;
// while the module is active and enabled it sends pointer exit to what the gaze left and pointer enter to
// what it reached.
using UnityEngine;
using UnityEngine.EventSystems;

public class GazeInputModule : MonoBehaviour
{
    private GameObject _entered;

    public GameObject Target { get; set; }

    private void Update()
    {
        if (Target == _entered)
        {
            return;
        }

        if (_entered != null)
        {
            foreach (var handler in _entered.GetComponents<IPointerExitHandler>())
            {
                handler.OnPointerExit(new PointerEventData());
            }
        }

        _entered = Target;
        if (_entered != null)
        {
            foreach (var handler in _entered.GetComponents<IPointerEnterHandler>())
            {
                handler.OnPointerEnter(new PointerEventData());
            }
        }
    }
}
