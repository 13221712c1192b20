/*
 * Declares minimal shapes for a user login, a date formatted by a format string, and a batch with
 * an owner and GL date.
 */
using Neo.Core;

namespace cyviRix.FrameworkBO.Financials.Batches
{
    public interface IUserPrm
    {
        string Login { get; }
    }

    public interface INeoDate
    {
        string ToString(string format);
    }

    public interface IBatch
    {
        IUserPrm Owner { get; }
        INeoDate GlDate { get; }
    }
}
