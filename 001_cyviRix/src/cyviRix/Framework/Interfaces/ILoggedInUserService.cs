using cyviRix.Framework.Context;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// The user logged in to this server process.
    /// </summary>
    public interface ILoggedInUserService
    {
        CurrentUserDto CurrentUser { get; }
    }
}
