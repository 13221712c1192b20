using foxit.pdf;
using foxit.common;

namespace cyviRix.FrameworkBO.Interfaces.PDFAttachment
{
    /// <summary>
    /// An interface for loading and processing PDFs with Foxit
    /// </summary>
    public interface IPdfUtil
    {
        /// <summary>
        /// Load a PDF into the PDFDoc object using a byte array
        /// </summary>
        PDFDoc Load(byte[] byte_buffer, byte[] password = null);
        
        /// <summary>
        /// Load a PDF into the PDFDoc object using a file path
        /// </summary>
        PDFDoc Load(string path, byte[] password = null);
        
        /// <summary>
        /// Save the contents of the PDFDoc to a byte array
        /// </summary>
        byte[] SaveToBytes(PDFDoc doc, PDFDoc.SaveFlags saveFlags);
        
        /// <summary>
        /// Facilitate a blocking wait for a particular progressive to complete
        /// </summary>
        /// <param name="description">A human-readable correlation to the callers as to what the progressive is doing</param>
        void WaitForProgressive(Progressive progressive, string description);
        
        /// <summary>
        /// Get page count
        /// </summary>
        /// <param name="byte_buffer">File Content that you want to get page counts of</param>
        int GetPageCount(byte[] byte_buffer, byte[] password = null);
    }
}
