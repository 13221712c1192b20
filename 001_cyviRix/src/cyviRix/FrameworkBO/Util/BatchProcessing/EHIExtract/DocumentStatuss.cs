/*
 * Short-backed document status codes: None is 0, four delivery outcomes take 1 to 4, and two
 * unfinished states sit at 100 and 101.
 */
using Neo.Core;

using cyviRix.Prm.BusinessObject;


namespace cyviRix.FrameworkBO.Util.BatchProcessing.EHIExtract
{
    public enum DocumentStatuss : short
    {
        None = 0
        , DirectMessage = 1
        , Faxed = 2
        , Printed = 3
        , SavedToFile = 4
        // large numbers for incomplete
        , Incomplete = 100 
        , AttachmentCreated = 101
    }
}
