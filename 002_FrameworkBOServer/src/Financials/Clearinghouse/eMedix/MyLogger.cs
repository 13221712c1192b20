using log4net;

namespace FrameworkBO.Server.Financials.Clearinghouse.eMedix
{
    /// <summary>
    /// The eMedix services' loggers: the transaction portal logs its calls under its own name.
    /// </summary>
    public static class MyLogger
    {
        public static ILog MyTransactionPortalLogger => LogManager.GetLogger("TransactionPortal");
    }
}
