/*
 * Builds, checks and repairs the XML that records billable time for a visit: a BillableTime root
 * holding BillTime segments, each with StartTime, EndTime and SegTime children. FixBillTimeRecords
 * has two paths. With XML given, it validates each segment and fills in spans from a default end
 * time. With no XML, it creates one segment from default start and end times. Both paths then set
 * the root's ApplyDefaultStartEnd attribute when that attribute is present. Every span comes from
 * ComputeTimeSpan, so validation, creation and filling measure time the same way, while
 * CalculateQtyUnits derives quantity units from the insurance fee schedule.
 */
using System;
using System.Linq;
using System.Text;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using System.Xml;

namespace cyviRix.FrameworkBO.Financials
{
    /// <summary>
    /// Holds no fields; every method works only on its arguments, so calls do not depend on one
    /// another's order.
    /// </summary>
    public class BillTimeTrackingServer : IBillTimeTrackingServer
    {
        #region billable time support

        private string FormatTimeSpan(TimeSpan ts)
        {
            StringBuilder s = new StringBuilder();
            // Only Hours and Minutes are written, e.g. a span of 2 h 5 min 30 s gives hh="2"
            // mm="5"; seconds and any days are not written.
            s.Append("hh=\"" + ts.Hours.ToString() + "\"");
            s.Append(" mm=\"" + ts.Minutes.ToString() + "\"");

            return s.ToString();
        }  // FormatTimeSpan

        private string WrapBillTimeXML(string innerStr, string tsStr, DateTime visitDate)
        {
            StringBuilder s = new StringBuilder();
            // tsStr is inserted as raw attribute text, and VisitDate uses the current culture's
            // short date format.
            s.Append("<BillableTime " + tsStr + " VisitDate=\"" + visitDate.ToShortDateString() + "\">");
            s.Append(innerStr);
            s.Append("</BillableTime>");
            return s.ToString();
        }

        /// <summary>
        /// Create Default Start End TimeEntry
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="dtBasis"></param>
        /// <param name="resXml"></param>
        /// <returns></returns>
        private int CreateDefaultStartEndTimeEntry(DateTime start, DateTime end, DateTime dtBasis, out string resXml)
        {
            StringBuilder s = new StringBuilder();

            // Uses the same span rule as ValidateStartEndTime, so creation and validation agree on
            // what counts as a usable entry.
            TimeSpan ts = this.ComputeTimeSpan(start, end, dtBasis);
            // Accepts only spans of at least one whole minute, e.g. 09:00 to 09:45 gives Hours 0
            // and Minutes 45 and is accepted; 09:30 to 09:00 gives Minutes -30 and returns -1 with
            // an empty resXml.
            if (ts.Hours > 0 || (ts.Hours == 0 && ts.Minutes >= 1))
            {
                StringBuilder s1 = new StringBuilder();
                // A created entry is always a single segment with DisplayOrder 0.
                s1.Append("<BillTime DisplayOrder=\"0\">");
                s1.Append("<StartTime value=\"" + start.ToShortTimeString() + "\"/>");
                s1.Append("<EndTime value=\"" + end.ToShortTimeString() + "\"/>");
                // SegTime is written as unpadded H:M, e.g. 1 h 5 min gives "1:5".
                s1.Append("<SegTime value=\"" + ts.Hours.ToString() + ":" + ts.Minutes.ToString() + "\"/>");
                s1.Append("</BillTime>");
                resXml = WrapBillTimeXML(s1.ToString(), FormatTimeSpan(ts), dtBasis);
                return 0; // success
            }
            else
            {
                resXml = string.Empty;
                return -1;
            }
        }

        /// <summary>
        /// ApplyDefaultStartEnd
        /// </summary>
        /// <param name="strXml"></param>
        /// <param name="applyDefaultStartEndTime"></param>
        private void ApplyDefaultStartEnd(ref string strXml, bool applyDefaultStartEndTime)
        {
            // A null string is left as is; malformed XML makes LoadXml throw an XmlException.
            if (strXml != null)
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.LoadXml(strXml);
                XmlNode rootNode = xDoc.SelectSingleNode("/BillableTime"); // absolute path
                if (rootNode != null)
                {
                    // The attribute is only overwritten when the root already has it; it is never
                    // added, so XML without it comes back unchanged.
                    XmlAttribute attrib = rootNode.Attributes["ApplyDefaultStartEnd"];
                    if (attrib != null)
                    {
                        attrib.Value = applyDefaultStartEndTime ? "True" : "False";
                        // Re-serialises the whole document so the ref string carries the changed
                        // value.
                        strXml = xDoc.OuterXml.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Adjust DateTime Using Basis
        /// </summary>
        /// <param name="dtBase"></param>
        /// <param name="tBase"></param>
        /// <returns></returns>
        private DateTime AdjustDateTimeUsingBasis(DateTime dtBase, DateTime tBase)
        {
            // Takes the date from dtBase and the time of day from tBase with zero milliseconds,
            // e.g. any basis day combined with 14:30:15.500 gives that day at 14:30:15.
            DateTime dt = new DateTime(dtBase.Year, dtBase.Month, dtBase.Day, tBase.Hour, tBase.Minute, tBase.Second, 0); // strip away ms value of passed in time value.
            return dt;
        }

        /// <summary>
        /// Method that reflects the logic of compute time span for byTimeSum and should be used everywhere else to make sure everything reconciles.
        /// does not take into consideration whether visit's encounter fee is non-static or not which should then use end-start
        /// </summary>
        /// <returns></returns>
        private TimeSpan ComputeTimeSpan(DateTime startVal, DateTime endVal, DateTime dtBasis)
        {
            // Both ends are moved onto the same basis date, so the dates they carry are ignored;
            // an end earlier in the day than the start gives a negative span, with no wrap past
            // midnight.
            DateTime t1 = AdjustDateTimeUsingBasis(dtBasis, startVal);
            DateTime t2 = AdjustDateTimeUsingBasis(dtBasis, endVal);

            // strip away seconds
            DateTime s1 = t1;
            DateTime s2 = t2;

            // Seconds are dropped from each end separately, so whole-minute boundaries are
            // counted: 09:00:50 to 09:01:10 gives 1 minute, while 09:00:10 to 09:00:50 gives zero.
            s1 = s1.Subtract(TimeSpan.FromSeconds((double)s1.Second));
            s2 = s2.Subtract(TimeSpan.FromSeconds((double)s2.Second));

            // compute span should be end - start value
            TimeSpan resSpan = s2.Subtract(s1);
            return resSpan;
        }

        /// <summary>
        /// Validate StartEndTime
        /// </summary>
        /// <param name="stime"></param>
        /// <param name="etime"></param>
        /// <param name="dtBasis"></param>
        /// <returns></returns>
        private bool ValidateStartEndTime(string stime, string etime, DateTime dtBasis)
        {
            bool b = false;
            // Parsing uses the current culture; if either string fails to parse, the result is
            // false. Only the time of day matters, because ComputeTimeSpan replaces the date with
            // dtBasis.
            if (DateTime.TryParse(stime, out DateTime dStime) && DateTime.TryParse(etime, out DateTime dEtime))
            {
                b = ValidateStartEndTime(dStime, dEtime, dtBasis);
            }
            return b;
        }

        /// <summary>
        /// Validate StartEndTime
        /// </summary>
        /// <param name="stime"></param>
        /// <param name="etime"></param>
        /// <param name="dtBasis"></param>
        /// <returns></returns>
        private bool ValidateStartEndTime(DateTime stime, DateTime etime, DateTime dtBasis)
        {
            // True only for a span of at least one minute: 10:00 to 10:00 gives false, and 10:00
            // to 09:30 (Hours 0, Minutes -30) gives false.
            TimeSpan segTime = ComputeTimeSpan(stime, etime, dtBasis);
            // perform some validations: times must be set and end must be after start.  Otherwise, error condition.
            if (segTime.Hours > 0 || (segTime.Hours == 0 && segTime.Minutes > 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// GetApplyDefaultStartEndTime
        /// </summary>
        /// <param name="strXml"></param>
        /// <returns></returns>
        public bool GetApplyDefaultStartEndTime(string strXml)
        {
            if (strXml != null)
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.LoadXml(strXml);
                XmlNode rootNode = xDoc.SelectSingleNode("/BillableTime"); // absolute path
                if (rootNode != null)
                {
                    XmlAttribute attrib = rootNode.Attributes["ApplyDefaultStartEnd"];
                    if (attrib != null)
                    {
                        // The comparison is exact and case-sensitive, so "true", a missing
                        // attribute, another root name or null XML all give false.
                        if (attrib.Value == "True")
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// FixBillTimeRecords
        /// </summary>
        /// <param name="defaultStartTime"></param>
        /// <param name="defaultEndTime"></param>
        /// <param name="dtBasis"></param>
        /// <param name="inxml"></param>
        /// <param name="outxml"></param>
        /// <param name="applyDefaultStartEndTime"></param>
        /// <returns></returns>
        public int FixBillTimeRecords(DateTime? defaultStartTime, DateTime? defaultEndTime, DateTime dtBasis, string inxml, out string outxml, bool applyDefaultStartEndTime)
        {
            // Return codes: 0 means nothing changed and outxml stays null, 1 means outxml holds
            // new or amended XML, and -1 means the times are invalid.
            int iRetCode = 0; // no change
            outxml = null;
            // case 1: there are bill time entries but start/end time records must be fixed: empty times set and validated, & invalid times, orphaned endtimes pairs requires missing start time for it to be valid
            if (inxml != null && inxml != string.Empty)
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(inxml);
                XmlElement rootElement = xdoc.DocumentElement;
                // GetElementsByTagName finds BillTime elements at any depth, not just direct
                // children of the root.
                XmlNodeList nlist = rootElement.GetElementsByTagName("BillTime");
                bool b = false;
                if (nlist != null)
                {
                    foreach (XmlNode n in nlist)
                    {
                        XmlNode stdodXml = n.SelectSingleNode("StartTime");
                        XmlNode etodXml = n.SelectSingleNode("EndTime");
                        XmlNode segTime = n.SelectSingleNode("SegTime");

                        // Segments lacking either a StartTime or an EndTime child are skipped
                        // unchanged.
                        if (stdodXml != null && etodXml != null)
                        {
                            XmlAttribute stimeValue = stdodXml.Attributes["value"];
                            XmlAttribute etimeValue = etodXml.Attributes["value"];
                            XmlAttribute segValue = segTime.Attributes["value"];

                            // When both times are set, each segment must validate; the first bad
                            // one ends the call with -1, leaving outxml as it was set by any
                            // earlier filled segment.
                            if (stimeValue != null && stimeValue.Value != string.Empty &&
                                etimeValue != null && etimeValue.Value != string.Empty)
                            {
                                b = ValidateStartEndTime(stimeValue.Value, etimeValue.Value, dtBasis);
                                if (!b)
                                {
                                    return -1;
                                }

                                continue;
                            }
                            else if (stimeValue != null && stimeValue.Value != string.Empty &&
                                    etimeValue != null && etimeValue.Value == string.Empty &&
                                    defaultEndTime != null && defaultEndTime.HasValue)
                            {
                                DateTime stime;
                                if (DateTime.TryParse(stimeValue.Value, out stime) == false)
                                {
                                    // An unparseable start time skips this segment instead of
                                    // failing the call.
                                    continue;
                                }

                                if (ValidateStartEndTime(stime, defaultEndTime.Value, dtBasis))
                                {
                                    TimeSpan segTimeSpan = ComputeTimeSpan(stime, defaultEndTime.Value, dtBasis);
                                    // TimeSpan.ToString formats the span as hh:mm:ss, e.g. 1 h 5
                                    // min becomes "01:05:00", which differs from the "1:5" form
                                    // written for created entries.
                                    segValue.Value = segTimeSpan.ToString();

                                    // The document is re-serialised after every filled segment, so
                                    // outxml always includes all fills so far. Because
                                    // ApplyDefaultStartEnd works on the string and not on xdoc,
                                    // the attribute is set again at the end of the method.
                                    outxml = xdoc.OuterXml;

                                    ApplyDefaultStartEnd(ref outxml, applyDefaultStartEndTime);

                                    iRetCode = 1;
                                    continue;
                                }
                                else
                                {
                                    // technically not using the default endtime field as appropriate time since it doesn't validate
                                    return -1;
                                }
                            }
                            else if (stimeValue != null && stimeValue.Value != string.Empty &&
                                    etimeValue != null && etimeValue.Value == string.Empty &&
                                    defaultEndTime == null)
                            {
                                return -1;

                            }
                        }
                    }

                }
            }
            else
            {
                // case 2: there are no previously configured bill time records, but default values are specified
                if (defaultStartTime.HasValue && defaultEndTime.HasValue)
                {
                    string xmlstring;
                    if (CreateDefaultStartEndTimeEntry(defaultStartTime.Value, defaultEndTime.Value, dtBasis, out xmlstring) == 0)
                    {
                        outxml = xmlstring;
                        ApplyDefaultStartEnd(ref outxml, applyDefaultStartEndTime);
                        iRetCode = 1;
                        return iRetCode;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else if ((defaultStartTime.HasValue && defaultEndTime == null) ||
                         (defaultStartTime == null && defaultEndTime.HasValue))
                {
                    return -1;
                }
                else if (defaultStartTime == null && defaultEndTime == null)
                {
                    return -1;
                }
            }

            // Only the segment-checking path reaches this point, with outxml set only if some
            // segment was filled.
            if (outxml != null)
            {
                ApplyDefaultStartEnd(ref outxml, applyDefaultStartEndTime);
            }
            return iRetCode;

        }


        /// <summary>
        /// Computes QuantityUnits based on total time segments
        /// </summary>
        /// <param name="qtyUnits"></param>
        public bool CalculateQtyUnits(VisitProcedure visitproc, out int qtyUnits)
        {
            // Returns false with qtyUnits 0 unless every condition below holds: the procedure is
            // performed, the visit has an insurance plan, and an allowed schedule period exists.
            qtyUnits = 0;
            FeeScheduleFee billTimeFee = null;
            if (visitproc.IsPerformed && visitproc.Visit.GetInsurancePlan() != null)
            {
                string relatedInsuranceUid;
                // The visit date is used as both the start and the end of the lookup range, and is
                // cast from its stored type, so it must hold a value here.
                FeeSchedulePeriod insSchedule = FeeSchedule.GetAllowedSchedulePeriod(
                   visitproc.Visit.GetInsurancePlan(),
                    (DateTime)visitproc.Visit.VisitDate, (DateTime)visitproc.Visit.VisitDate, out relatedInsuranceUid);

                if (insSchedule != null) // instead of patient, switched to Visit.GetInsurancePlan() for consistent lookup - ignoring possibly missing subscriber scenarios
                {
                    // establish the bill time fee for indirectly time-based billing
                    FeeScheduleFee insbillTimeFee = insSchedule.GetProcedureFeeScheduleFee(visitproc.ProcedureUid);
                    // A fee must also exist for this procedure in that schedule period.
                    if (insbillTimeFee != null)
                    {
                        PracticeSettingsFactory settingFactory = new PracticeSettingsFactory(visitproc.Context);
                        Neo.Core.IEntityObjectList<PracticeSettings> settings = settingFactory.FindAllObjects();
                        // Only the first PracticeSettings record is consulted, and its
                        // DisplaySBStartStopTimes flag must be true.
                        if (settings.Count > 0)
                        {
                            PracticeSettings setting = settings[0];
                            if (setting != null && setting.DisplaySBStartStopTimes == true)
                            {
                                billTimeFee = insbillTimeFee;

                                // The fee turns the bill time XML and start/end times into units;
                                // BillStartTime and BillEndTime are cast, so both must be set, and
                                // a null result means the fee gives no time-based units.
                                int? qu = billTimeFee.GetBillTimeUnitsIfAppropriate(visitproc.BillTimeXml, (DateTime)visitproc.BillStartTime, (DateTime)visitproc.BillEndTime);
                                if (qu != null)
                                {
                                    qtyUnits = (int)qu;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
