// Stand-in for the DICOM query/retrieve library (DICOMQryRetrieve.dll): the type the product loads into its own
// AppDomain. Querying and moving a study needs the imaging archive (a PACS), which isn't here, so a retrieval
// fails with NotSupportedException.
using System;

namespace Query_Retrieve
{
    public class QueryRetrieve : MarshalByRefObject
    {
        /// <summary>Retrieves the studies that match the key and value in args (e.g. "ACCESSIONNO", "123") into the cache.</summary>
        public int QryRetrieve(string[] args)
        {
            throw new NotSupportedException("DICOM query/retrieve needs the imaging archive (PACS), which isn't available.");
        }
    }
}
