using Events.Core;

namespace Core
{
    /// <summary>
    /// Invoked once a frame by MainSystemBase.
    /// </summary>
    public class OnUpdate : EventBase
    {
    }
}
