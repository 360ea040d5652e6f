using SystemEnum;
using Tools.Patterns;

namespace Core
{
    /// <summary>
    /// The start: the engine starts it first. It keeps itself across scenes, sets GameSystem up and loads
    /// the hall for a saved session, the login otherwise.
    /// </summary>
    public class MainSystemBase : MonoBehaviourSingleton<MainSystemBase>
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            GameSystem.Init();
        }

        private void Start()
        {
            GameSystem.Scenes.LoadScene(GameSystem.ServerCommunication.SessionSaved ? Scenes.HallScene : Scenes.LoginScene);
        }

        private void Update()
        {
            GameSystem.Events.Invoke<OnUpdate>();
        }

        private void OnApplicationQuit()
        {
            GameSystem.Dispose();
        }
    }
}
