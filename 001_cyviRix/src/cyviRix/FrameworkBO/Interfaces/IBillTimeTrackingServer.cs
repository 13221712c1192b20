/*
 * Declares bill time helpers: an XML flag check, an XML rewrite returning an int plus outxml, and
 * a bool unit calculation with an out count.
 */
using System;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IBillTimeTrackingServer
    {
        bool GetApplyDefaultStartEndTime(string strXml);

        int FixBillTimeRecords(DateTime? defaultStartTime, DateTime? defaultEndTime, DateTime dtBasis,
            string inxml, out string outxml, bool applyDefaultStartEndTime);

        bool CalculateQtyUnits(VisitProcedure visitproc, out int qtyUnits);
    }
}
