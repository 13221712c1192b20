/*
 * Statement creation steps, with Undefined first so that it is the default value 0.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.Statements
{
    public enum ClearGageStatementActions
    {
        Undefined, Create, Generate, CreateAttachments, Retrieve, Complete
    }
}
