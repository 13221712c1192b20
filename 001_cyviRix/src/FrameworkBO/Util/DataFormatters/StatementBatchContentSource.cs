/*
 * Provides a statement content source that writes no fields, because FormatElements is empty.
 * LoadData accepts any non-empty uid when UseContextObjects is off and rejects every call
 * otherwise, without reading the context or the field request. The standalone Load wraps its
 * output in a Statement element carrying the uid and Save returns the text, while the
 * writer-taking Load adds nothing to the caller's document. Navigate answers only for a
 * StatementBatch root.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Neo.Core;
using Neo.Framework;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework;
using cyviRix.Framework.Xml;

namespace FrameworkBO.Util.DataFormatters
{
    class StatementBatchContentSource : ContentSourceBase
    {
        #region Instance Variables

        public enum FieldNames
        {
            CaseNumber,
            CaseName,
            CaseStartDate,
            CaseEndDate,
            CaseAuthorizationCode,
            CaseTypeName,
            CasePhaseName,
            CaseModules,
            CaseModule,
            Header,
            Column,
            Row,
            TextLine,
            CaseEduForms,
            CaseEduForm,
            Notes,
            CaseModuleDetail
        }
        #endregion

        public StatementBatchContentSource()
            : base()
        {
        }

        #region IContentSourceBase Members
        public override void Load(XmlTextWriter inWriter, String prefix, ObjectContext context, string fieldsRequestedDocument, Guid inCaseUid, string data, string fieldParameters)
        {
            writer = inWriter;
            Prefix = prefix;

            // objectContext is filled only when unset, so a context already held takes precedence
            // over the passed one when LoadData is called.
            if (objectContext == null)
                objectContext = context;

            if (LoadData(objectContext, inCaseUid, fieldsRequestedDocument))
            {
                FormatElements();
            }
        }
        public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid inCaseUid, string data, string fieldParameters)
        {
            // This path gives LoadData the passed context and fills objectContext only after
            // LoadData succeeds.
            if (LoadData(context, inCaseUid, fieldsRequestedDocument))
            {
                if (objectContext == null)
                    objectContext = context;

                this.InitializeOutput();

                writer.WriteStartElement("Statement");
                // The uid passed in is written as the StatementUid attribute even though no field
                // elements follow.
                writer.WriteAttributeString("StatementUid", inCaseUid.ToString());

                FormatElements();

                writer.WriteEndElement();

            }

        }

        public override string Save()
        {
            // if we never called InitializeOutput it's null
            // meaning we didn't build it so just return an empty string....
            if (writer == null)
                return "";

            return this.TerminateOutput();
        }

        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, RestrictedPatient restrictedPatientInfo)
        {
            // A StatementBatch root always gets an empty list; any other root gets null.
            if (fromRootObject == "StatementBatch")
            {
                List<Guid> nav = new List<Guid>();

                return nav;
            }

            return null;
        }
        #endregion

        #region Helper methods

        protected bool LoadData(ObjectContext context, Guid inCaseUid, string fields)
        {
            // An empty uid or context-object mode makes both Load methods write nothing.
            if (inCaseUid == Guid.Empty)
                return false;

            if (UseContextObjects)
                return false;

            return true;
        }

        protected void FormatElements()
        {
        }
        #endregion
    }
}
