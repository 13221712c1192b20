// Stand-in for the product's updater (InstallationManager.PRMUpdates), which asks the maker's update server for the
// application server's updates and installs them; that server can't be had here. The stand-in finds no update server,
// so it has nothing to install.
using System.Threading.Tasks;

namespace InstallationManager
{
    public static class PRMUpdates
    {
        /// <summary>
        /// Looks for the customer's application-server updates; the task's result is the number installed, always 0 here
        /// (there is no update server, so nothing restarts either).
        /// </summary>
        public static Task<int> GetAppServerUpdates(string customerNumber, bool allowRestart)
        {
            return Task.FromResult(0);
        }
    }
}
