namespace AppService.Frameworks.Core
{
    /// <summary>
    /// Values of a list row's UserDefined column.
    /// </summary>
    public enum UserDefinedTypes
    {
        None = 0,
        /// <summary>A system record.</summary>
        Validated = 1,
        /// <summary>A record a user added.</summary>
        Unvalidated = 2
    }
}
