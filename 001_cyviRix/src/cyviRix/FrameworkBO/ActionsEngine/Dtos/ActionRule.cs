/*
 * Abstract base for control rules and rule groups in a tree.
 */
namespace cyviRix.FrameworkBO.ActionsEngine.Dtos
{
    public abstract class ActionRule
    {
    }
}
