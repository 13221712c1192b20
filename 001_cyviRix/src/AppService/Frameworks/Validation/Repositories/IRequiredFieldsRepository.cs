namespace AppService.Frameworks.Validation.Repositories
{
    /// <summary>
    /// Whether a form's field must be filled in.
    /// </summary>
    public interface IRequiredFieldsRepository
    {
        /// <summary>
        /// False when there is no database to read the required fields from.
        /// </summary>
        bool CanLookupRequiredFields { get; }

        bool GetRequiredField(string formName, string field, bool defaultValue = false);
    }
}
