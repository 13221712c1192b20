using Foxit.Common;
using cyviRix.Framework.Util;
using log4net;
using log4net.Core;

namespace cyviRix.FrameworkBO.PDFAttachment
{
    /// <summary>
    /// Shares one log4net logger across all subclasses of the Foxit singleton base.
    /// </summary>
    public class FoxitSingletonWithLogging : FoxitSingletonBase
    {
        protected static readonly ILog Log = Logging.MyLogger;
    }
}
