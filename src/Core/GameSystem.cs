/*
 * Holds the four managers as static properties through which the rest of the app reaches them.
 * Init creates and starts them in a fixed order, Events first, and Dispose tears them down in the
 * reverse order, so Events goes last.
 */
using Managers;

namespace Core
{
    public static class GameSystem
    {
        public static ManagerEvents Events { get; private set; }
        public static ManagerViewControllers ViewControllers { get; private set; }
        public static ManagerScenes Scenes { get; private set; }
        public static ManagerServerCommunication ServerCommunication { get; private set; }

        /// <summary>
        /// Events come first: the view controllers add their listeners in Init.
        /// </summary>
        public static void Init()
        {
            Events = new ManagerEvents();
            Events.Init();
            ViewControllers = new ManagerViewControllers();
            ViewControllers.Init();
            Scenes = new ManagerScenes();
            Scenes.Init();
            ServerCommunication = new ManagerServerCommunication();
            ServerCommunication.Init();
        }

        public static void Dispose()
        {
            ServerCommunication.Dispose();
            Scenes.Dispose();
            ViewControllers.Dispose();
            Events.Dispose();
        }
    }
}
