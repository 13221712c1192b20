/*
 * Supplies PDF utility objects backed by a Foxit singleton without dependency injection. Each
 * Create or CreateAsync overload ignores any ObjectContext and goes through _Create. _Create
 * initializes the singleton and returns a new service whose IPdfUtil members forward to
 * FoxitServiceBase.
 */
using foxit.pdf;
using Foxit.Common;
using cyviRix.FrameworkBO.Interfaces.PDFAttachment;
using cyviRix.FrameworkBO.PDFAttachment;
using log4net;
using System.Threading.Tasks;
using static cyviRix.Framework.Util.Logging;

namespace FrameworkBO.Util.AttachmentOutput
{
    internal class ObsoleteNoInjectFoxitServiceFactory : PdfUtilFactoryBase, IPdfUtilFactory
    {
        private readonly FoxitSingletonWithLogging _foxitSingleton;
            
        public ObsoleteNoInjectFoxitServiceFactory()
        {
            _foxitSingleton = new FoxitSingletonWithLogging();
        }

        /// <summary>
        /// The asynchronous forms complete synchronously: Task.FromResult wraps a service that has
        /// already been created.
        /// </summary>
        public Task<IPdfUtil> CreateAsync() => Task.FromResult(_Create());
        public Task<IPdfUtil> CreateAsync(Neo.Core.ObjectContext objectContext) => Task.FromResult(_Create());

        public IPdfUtil Create() => _Create();
        public IPdfUtil Create(Neo.Core.ObjectContext objectContext) => _Create();

         private IPdfUtil _Create()
         {
            // Initialize is called before each new service is created, with a delegate that
            // returns a pair of nulls.
            _foxitSingleton.Initialize(() => (null, null));
            return new ObsoleteNoInjectFoxitService();
         }
    }

    internal class ObsoleteNoInjectFoxitService : FoxitServiceBase, IPdfUtil
    {
        public ObsoleteNoInjectFoxitService() : base()
        {
        }

        /// <summary>
        /// These explicit interface members forward each IPdfUtil call to the base class method
        /// with the same arguments.
        /// </summary>
        PDFDoc IPdfUtil.Load(byte[] byte_buffer, byte[] password) => Load(byte_buffer, password);      
        PDFDoc IPdfUtil.Load(string path, byte[] password) => Load(path, password);  
        byte[] IPdfUtil.SaveToBytes(PDFDoc doc, PDFDoc.SaveFlags saveFlags) => SaveToBytes(doc, saveFlags);
        void IPdfUtil.WaitForProgressive(foxit.common.Progressive progressive, string description) => WaitForProgressive(progressive, description);
        int IPdfUtil.GetPageCount(byte[] byte_buffer, byte[] password) => GetPageCount(byte_buffer, password);
    }
}
