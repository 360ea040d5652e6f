namespace SystemEnum
{
    /// <summary>
    /// Each name is the scene's name, as ManagerScenes hands it to the scene manager.
    /// </summary>
    public enum Scenes
    {
        LoginScene,
        HallScene
    }
}
