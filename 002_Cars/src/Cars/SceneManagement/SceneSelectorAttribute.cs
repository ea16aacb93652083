namespace Cars.SceneManagement
{
    /// <summary>
    /// Marks a string field that holds a scene name, as SceneNameAttribute does.
    /// </summary>
    public class SceneSelectorAttribute : Cars.Attributes.SceneNameAttribute
    {
    }
}
