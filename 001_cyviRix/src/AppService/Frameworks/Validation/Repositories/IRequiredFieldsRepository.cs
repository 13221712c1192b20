namespace AppService.Frameworks.Validation.Repositories
{
    /// <summary>
    /// Whether a form's field must be filled in.
    /// </summary>
    public interface IRequiredFieldsRepository
    {
        bool GetRequiredField(string formName, string field, bool defaultValue);
    }
}
