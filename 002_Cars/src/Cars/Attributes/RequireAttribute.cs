namespace Cars.Attributes
{
    /// <summary>
    /// The same marker as Attributes.RequireAttribute, for code inside the Cars namespaces where
    /// Cars.Attributes hides the global Attributes.
    /// </summary>
    public class RequireAttribute : global::Attributes.RequireAttribute
    {
    }
}
