/*
 * Status values in two sets: the lowercase ones come first, then the capitalized ones, so none and
 * None are distinct values. Values are numbered in declaration order, so inserting a member shifts
 * every later number.
 */
namespace AppService.Core.Models.Surescripts
{
    public enum StatusEnum
    {
        none,
        denied,
        insufficient,
        unchanged,
        processing,
        completed,
        error,
        disposed,
        // The statuses the formulary, pricing and copay-offer callers name.
        None,
        Approved,
        Action,
        Info,
        Exception,
        Error,
        Unknown,
        Null,
        Pending,
        IncomingLink,
        NoRecommendations,
        ServerErrorDenied,
        RequestStatusOriginal,
        AuthenticationFailure,
        InvalidSCR
    }
}
