/*
 * Declares adding headers and footers to document bytes, driven by a NameValueCollection.
 */
using System.Collections.Specialized;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IAttachmentOutputHeadersAndFootersService
    {
        byte[] AddHeadersAndFootersIfMissing(NameValueCollection parameters, byte[] bytes, string fileNameWithExtension);
    }
}
