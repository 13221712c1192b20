/*
 * A single check of whether a diagnosis code string falls within a range given as a specification
 * string.
 */
namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IDiagnosisValidator
    {
        bool IsDiagnosisCodeInRange(string rangeSpecification, string lookFor);
    }
}
