/*
 * Categories of note processing, ranging from demographics and diagnoses to error and exception
 * entries.
 */
namespace AppService.Core.Models.AddIn
{
    public enum NoteProcessorType
    {
        Demographics,
        Diagnosis,
        Error,
        Exception,
        History,
        Insurance,
        MissingValues,
        ObservationItem,
        Procedure,
        VisitEducation
    }
}
