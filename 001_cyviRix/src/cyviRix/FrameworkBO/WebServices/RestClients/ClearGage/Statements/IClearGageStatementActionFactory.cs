/*
 * Contract that returns the statement action implementation for a given action value.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.Statements
{
    public interface IClearGageStatementActionFactory
    {
        IClearGageStatementAction GetInstance(ClearGageStatementActions action);
    }
}
