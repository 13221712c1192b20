namespace FrameworkBO.Util.Surescripts
{
    /// <summary>
    /// How processing an inbound e-prescribing message went: no error, an application error, an error in the
    /// message, or pharmacies of a directory download that could not be imported.
    /// </summary>
    public enum ProcessingErrorType
    {
        None,
        Application,
        Error,
        ImportPharmacyError
    }
}
