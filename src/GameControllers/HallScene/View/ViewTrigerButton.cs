/*
 * Gives VRInteractableViewTrigerBase a distinct, member-free subclass in the hall scene's view
 * namespace.
 */
using GameControllers.Core.View;
using UnityEngine;

namespace GameControllers.HallScene.View
{
    public class ViewTrigerButton : VRInteractableViewTrigerBase
    {
    }
}
