/*
 * Both print methods return the document as a byte array and read through an IDBContext, while
 * PrepareOneChart works in an ObjectContext instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using FrameworkBO.FormattingTemplates;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject;
using Neo.Core;
using cyviRix.FrameworkBO.Util;
using static cyviRix.Prm.BusinessObject.ListCustomNotePrint;

namespace FrameworkBO.Server.Interfaces.DocumentGeneration
{
    /// <summary>
    /// Builds a custom chart print for a patient; ServerCustomChartPrint is the server's implementation.
    /// </summary>
    public interface ICustomChartPrint
    {
        byte[] PrintPatientChartFromPortal(IDBContext dbContext, CustomNoteParameters parms, Guid patientUid, Guid visitUid, string disclosure);
        /// <summary>
        /// The two PrintOneChart overloads differ only in the disclosure string.
        /// </summary>
        byte[] PrintOneChart(IDBContext dbContext, CustomNoteParameters parms, Guid patientUid, Guid visitUid, string disclosure);
        byte[] PrintOneChart(IDBContext dbContext, CustomNoteParameters parms, Guid patientUid, Guid visitUid);
        /// <summary>
        /// Returns void, so its result can only end up in the PrmServerTextControl passed in or in
        /// the context.
        /// </summary>
        void PrepareOneChart(ObjectContext context, CustomNoteParameters parms, Guid patientUid, PrmServerTextControl textControl, Guid visitUid);
    }
}
