/*
 * Exposes the shared Foxit PDF operations through the IPdfUtil interface so that server code works
 * with PDFs only through that contract.
 */
using foxit.pdf;
using Foxit.Common;
using cyviRix.FrameworkBO.Interfaces.PDFAttachment;

namespace FrameworkBO.Server.PDF
{
    /// <summary>
    /// Each interface member is implemented explicitly and passes straight to the matching
    /// FoxitServiceBase method, so these methods are reachable only through an IPdfUtil reference.
    /// </summary>
    public class ServerFoxitService: FoxitServiceBase, IPdfUtil
    {
        PDFDoc IPdfUtil.Load(byte[] byte_buffer, byte[] password) 
            => base.Load(byte_buffer, password);

        byte[] IPdfUtil.SaveToBytes(PDFDoc doc, PDFDoc.SaveFlags saveFlags) 
            => base.SaveToBytes(doc, saveFlags);

        void IPdfUtil.WaitForProgressive(foxit.common.Progressive progressive, string description) 
            => base.WaitForProgressive(progressive, description);

        int IPdfUtil.GetPageCount(byte[] byte_buffer, byte[] password) 
            => base.GetPageCount(byte_buffer, password);
    }
}
