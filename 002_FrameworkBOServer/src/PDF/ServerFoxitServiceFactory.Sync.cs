using Foxit.Common;
using cyviRix.FrameworkBO.Interfaces.PDFAttachment;
using Neo.Core;

namespace FrameworkBO.Server.PDF
{
    /// <summary>
    /// The synchronous creators of IPdfUtilFactory, over the same licence lookup as CreateAsync; the
    /// page-to-image conversions come from PdfUtilFactoryBase.
    /// </summary>
    public partial class ServerFoxitServiceFactory : PdfUtilFactoryBase
    {
        public IPdfUtil Create()
        {
            return CreateAsync().GetAwaiter().GetResult();
        }

        public IPdfUtil Create(ObjectContext objectContext)
        {
            return CreateAsync(objectContext).GetAwaiter().GetResult();
        }
    }
}
