/*
 * Writes one observation order as XML through the writer inherited from ContentSourceBase,
 * covering its dates, result rating, providers, attachments and observation table, and lists a
 * patient's order uids for navigation. Both Load methods first call LoadData, which takes the
 * order from the context's loaded objects or from a stored-procedure fetch and keeps it in the
 * order field. FormatElements then writes the order's fields and hands providers and attachment
 * groups to nested content sources that share the same writer and context. The standalone Load
 * wraps the output in a PatientResults element and Save returns the text, while the writer-taking
 * Load appends to the caller's document. Navigate reads filter keys from a query string and caps
 * how many uids it returns.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Neo.Core;
using Neo.Framework;
using cyviRix.Framework;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.Framework.Xml;
using System.Linq;
using cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters;

namespace FrameworkBO.Util.DataFormatters
{
    class ResultsTrackingContentSource : ContentSourceBase
    {
        #region Instance Variables

        /// <summary>
        /// Element names used for output; their ToString names become XML element names, so
        /// renaming a member changes the output.
        /// </summary>
        public enum FieldNames
        {
            Description,
            Notes,
            OrderDate,
            ResultsLinkedDate,
            RelatedProcedure,
            Laboratory,
            Template,
            AttachmentType,
            ApprovedDate,
            ResultsRating,
            ResultedDate,
            CollectedDate,
            ReceivedDate,
            PerformedDate,
            Observations,
            Header,
            Row,
            Column,
            List,
            Item
        }
        /// <summary>
        /// The order being rendered; LoadData sets it, and every formatting step reads it after
        /// LoadData has confirmed it is non-null.
        /// </summary>
        private ObservationOrder order;
        /// <summary>
        /// Built by each Load before FormatElements, because FormatObservations writes its table
        /// through it.
        /// </summary>
        private ResultsTrackingFormatter _resultsTrackingFormatter;
        /// <summary>
        /// Keys searched for in the Navigate query string, each with a leading space; when a
        /// Current…Only flag is present, PrepareUidList ignores the matching provider list.
        /// </summary>
        private const String maxAllowedQuery = " MaxAllowed=";
        private const String currentOrderingProviderOnly = " CurrentOrderingProviderOnly ";
        private const String orderingProviderList = " OrderingProviders=";
        private const String currentApprovingProviderOnly = " CurrentApprovingProviderOnly ";
        private const String approvingProviderList = " ApprovingProviders=";
        private const String attachmentTypesList = " AttachmentTypes=";
        private const String laboratoryList = " Laboratories=";
        private const String observationTypesList = " ObservationTypes=";
        /// <summary>
        /// The field request document that LoadData keeps, so nested provider and attachment
        /// sources receive the same request.
        /// </summary>
        private string requestedFields = "";

        #endregion

        public ResultsTrackingContentSource()
            : base()
        {
        }

        #region IContentSourceBase Members
        public override void Load(XmlTextWriter inWriter, String prefix, ObjectContext objectContext, string fieldsRequestedDocument, Guid resultsUid, string data, string fieldParameters)
        {
            // Without template parameters nothing is written and no formatter is created.
            if (TemplateParameters == null)
                return;

            writer = inWriter;
            Prefix = prefix;

            // The formatter shares this source's prefix and the caller's writer, so the
            // observation table lands inside the caller's document.
            _resultsTrackingFormatter = new ResultsTrackingFormatter(new FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos.FormatterInfoDto
            { 
                prefix = Prefix, writer = writer
            });

            // The document is parsed only after an order is found, and XElement.Parse throws if it
            // is not well-formed XML.
            if (LoadData(objectContext, resultsUid, fieldsRequestedDocument))
            {
                FormatElements(XElement.Parse(fieldsRequestedDocument));
            }
        }
        public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid resultsUid, string data, string fieldParameters)
        {
            if (TemplateParameters == null)
                return;

            if (LoadData(context, resultsUid, fieldsRequestedDocument))
            {
                // InitializeOutput comes first so that a writer exists for the wrapper element and
                // for the formatter built below.
                this.InitializeOutput();
                writer.WriteStartElement("PatientResults");
                _resultsTrackingFormatter = new ResultsTrackingFormatter(new FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos.FormatterInfoDto { prefix = Prefix, writer = writer });
                FormatElements(XElement.Parse(fieldsRequestedDocument));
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
            // Only navigation from a Patient root is handled; any other root gets null rather than
            // an empty list.
            if (fromRootObject == typeof(Patient).Name)
            {
                List<Guid> nav = new List<Guid>();

                ObservationOrderFactory observationOrderFactory = new ObservationOrderFactory(context);

                int desiredMax = Int32.MaxValue;
                // Example: "X MaxAllowed=5 Y" finds the key at 1, so the number starts at 13 and
                // ends at the space at 14, and desiredMax becomes 5. If no space follows the
                // number, desiredMax stays Int32.MaxValue, and a non-numeric value makes
                // Int32.Parse throw.
                if (querySpecification.Contains(maxAllowedQuery))
                {
                    int desiredMaxStart = querySpecification.IndexOf(maxAllowedQuery);
                    int desiredMaxEnd = -1;
                    if (desiredMaxStart > 0)
                    {
                        desiredMaxStart += maxAllowedQuery.Length;
                        desiredMaxEnd = querySpecification.IndexOf(' ', desiredMaxStart);
                    }
                    if (desiredMaxEnd > 0)
                    {
                        desiredMax = Int32.Parse(querySpecification.Substring(desiredMaxStart, desiredMaxEnd - desiredMaxStart));
                    }
                }

                // Each filter becomes a raw uid-list string or null; either provider filter is
                // null when its current-provider-only flag appears.
                string orderingProvider = PrepareUidList(querySpecification, currentOrderingProviderOnly, orderingProviderList);
                string approvingProvider = PrepareUidList(querySpecification, currentApprovingProviderOnly, approvingProviderList);
                string attachmentType = PrepareUidList(querySpecification, null, attachmentTypesList);
                string laboratory = PrepareUidList(querySpecification, null, laboratoryList);
                string observationType = PrepareUidList(querySpecification, null, observationTypesList);

                // The five filter strings go unchanged into the stored-procedure parameters, null
                // where a key was absent or overridden.
                IEntityObjectList<ObservationOrder> observationOrders = observationOrderFactory.FetchEntityList(
                    "LoadObservationOrderUidsDesired",
                    new object[] 
                    {
                        "@PatientUid", fromUid, 
                        "@OrderingProviderUids", orderingProvider,
                        "@ApprovingProviderUids", approvingProvider,
                        "@AttachmentTypeUids", attachmentType,
                        "@LaboratoryUids", laboratory,
                        "@ObservationTypeUids", observationType

                    });

                if (observationOrders != null && observationOrders.Count > 0)
                {
                    // When more orders come back than are allowed, the last desiredMax are kept in
                    // fetch order; for example, 8 orders with MaxAllowed=5 keep indices 3 to 7.
                    if (desiredMax < observationOrders.Count)
                    {
                        for (int i = observationOrders.Count - desiredMax; i < observationOrders.Count; i++)
                        {
                            nav.Add(observationOrders[i].ObservationOrderUid);
                        }
                    }
                    else
                    {
                        foreach (ObservationOrder observationOrder in observationOrders)
                        {
                            nav.Add(observationOrder.ObservationOrderUid);
                        }
                    }
                }

                return nav;
            }

            return null;
        }
        #endregion

        #region Helper methods

        bool LoadData(ObjectContext context, Guid resultsUid, string fields)
        {
            // The inherited objectContext is filled only when unset, so a context already held
            // stays in use for nested loads, while the order itself is looked up in the context
            // passed here.
            if (objectContext == null)
                objectContext = context;

            // With context objects, the order comes from objects already loaded in the context
            // instead of from a fetch.
            if (UseContextObjects)
            {
                // lookup the order from cache
                FetchSpecification spec = new FetchSpecification(typeof(ObservationOrder));
                spec.Qualifier = Qualifier.Format("ObservationOrderUid={0}", resultsUid);
                order = (ObservationOrder)context.GetLocalObject(spec);
            }
            else
            {
                ObservationOrderFactory factory = new ObservationOrderFactory(context);

                // Otherwise the stored procedure is queried by uid, and only the first row is
                // used.
                IEntityObjectList<ObservationOrder> orders = factory.FetchEntityList("LoadResultsTrackingCS",
                    "@ObservationOrderUid", resultsUid.ToString());
                
                if (orders != null && orders.Count > 0)
                    order = orders[0];
            }

            // With no order, neither Load writes anything.
            if (order == null)
                return false;

            requestedFields = fields;


            return true;
        }

        /// <summary>
        /// Writes the scalar fields first, each only when it has a value, then nested providers and
        /// attachment groups, then the observation table; the order of these calls is the order of
        /// elements in the output.
        /// </summary>
        protected void FormatElements(XElement fieldDefinition)
        {
            // The observation name is written twice, once as Description and again as Template
            // below.
            if (!string.IsNullOrEmpty(order?.Observation?.Name))
            {
                FormatElement(FieldNames.Description.ToString(), order.Observation.Name);
            }

            if (!string.IsNullOrEmpty(order.Notes))
            {
                FormatElement(FieldNames.Notes.ToString(), order.Notes);

            }

            if(order.OrderDateTime != null)
                FormatDateNode(FieldNames.OrderDate.ToString(),((DateTime) order.OrderDateTime));

            if (!string.IsNullOrEmpty(order?.Laboratory?.Name))
            {
                FormatElement(FieldNames.Laboratory.ToString(), order.Laboratory.Name);
            }

            if (!string.IsNullOrEmpty(order?.Observation?.Name))
            {
                FormatElement(FieldNames.Template.ToString(), order.Observation.Name);
            }

            if(!string.IsNullOrEmpty(order?.AttachmentType?.Name))
            {
                FormatElement(FieldNames.AttachmentType.ToString(), order.AttachmentType.Name);
            }

            if (order.ApproveDate != null)
            {
                FormatDateNode(FieldNames.ApprovedDate.ToString(), (DateTime)order.ApproveDate);
            }

            if (order.ResultDateTime != null)
            {
                FormatDateNode(FieldNames.ResultedDate.ToString(), (DateTime)order.ResultDateTime);
            }

            if (order.ExtractDateTime != null)
            {
                FormatDateNode(FieldNames.CollectedDate.ToString(), (DateTime)order.ExtractDateTime);
            }

            if (order.ReceiveDateTime != null)
            {
                FormatDateNode(FieldNames.ReceivedDate.ToString(), (DateTime)order.ReceiveDateTime);
            }

            if (order.PerformDateTime != null)
            {
                FormatDateNode(FieldNames.PerformedDate.ToString(), (DateTime)order.PerformDateTime);
            }

            // ResultsLinkedDate is the latest LastModifiedDate across linked attachment groups;
            // with none, it stays MinValue and no element is written.
            DateTime linkedDate = DateTime.MinValue;
            if (order.RelAttachmentGroupObservationOrder?.Any() == true)
            {
                foreach (RelAttachmentGroup relAttachmentGroup in order.RelAttachmentGroupObservationOrder)
                {
                    if (linkedDate.CompareTo(relAttachmentGroup.LastModifiedDate) < 0)
                        linkedDate = relAttachmentGroup.LastModifiedDate;
                }
            }
            if (linkedDate.CompareTo(DateTime.MinValue) > 0)
            {
                FormatDateNode(FieldNames.ResultsLinkedDate.ToString(), linkedDate);
            }

            // With Code "X1" and ShortDescription "Panel" this writes "(X1) Panel"; without a code
            // only the description is written, and without a description nothing is written.
            if (order.VisitProcedure?.Procedure?.ShortDescription != null)
            {
                if (order.VisitProcedure.Procedure.Code != null)
                {
                    FormatElement(FieldNames.RelatedProcedure.ToString(), $"({order.VisitProcedure.Procedure.Code}) {order.VisitProcedure.Procedure.ShortDescription}");
                }
                else
                {
                    FormatElement(FieldNames.RelatedProcedure.ToString(), order.VisitProcedure.Procedure.ShortDescription);
                }
            }

            // A and AB both map to Abnormal; any other code, including null, writes no
            // ResultsRating element.
            switch (order.AbnormalFlagCode)
            {
                case "L":
                    FormatElement(FieldNames.ResultsRating.ToString(), "Low Abnormal"); break;
                case "H":
                    FormatElement(FieldNames.ResultsRating.ToString(), "High Abnormal"); break;
                case "A":
                case "AB":
                    FormatElement(FieldNames.ResultsRating.ToString(), "Abnormal"); break;
                case "N":
                    FormatElement(FieldNames.ResultsRating.ToString(), "Normal"); break;
            }

            // One nested provider source serves both roles, told apart by the Ordering and
            // Approving prefixes, and it shares this writer, context and field request.
            ProviderContentSource pcs = new ProviderContentSource();
            pcs.UseContextObjects = this.UseContextObjects;
            pcs.NestedCall = true;
            if (order.OrderProviderUid != Guid.Empty)
                pcs.Load(writer, "Ordering", objectContext, requestedFields, order.OrderProviderUid, null, null);
            // The approving provider is written only when its person's full name is loaded,
            // whereas the ordering provider needs only a non-empty uid.
            if (order.ApproveProvider != null && order.ApproveProvider.Person != null && order.ApproveProvider.Person.FullName != null)
                 pcs.Load(writer, "Approving", objectContext, requestedFields, order.ApproveProviderUid, null, null);

            if (order.RelAttachmentGroupObservationOrder?.Any() == true)
            {
                AttachmentContentSource acs = new AttachmentContentSource();
                acs.UseContextObjects = this.UseContextObjects;
                acs.NestedCall = true;
                foreach (RelAttachmentGroup relAttachmentGroup in order.RelAttachmentGroupObservationOrder)
                {
                    // Template parameters are copied to the attachment source before each load,
                    // with one load per linked attachment group.
                    acs.TemplateParameters = TemplateParameters;
                    acs.Load(writer, "", objectContext, requestedFields, relAttachmentGroup.AttachmentGroupUid, null, null);
                }
            }
            FormatObservations(fieldDefinition);
        }

        private void FormatObservations(XElement fieldDefinition)
        {
            // Rows follow DisplayOrder; with no observation values nothing is written and the
            // field document is not searched.
            IEntityObjectList<ObservationValue> observations = order.ObservationValueObservationOrder.GetSortedList("DisplayOrder");

            if (!observations.Any())
                return;

            XElement xObservationColumn = fieldDefinition.GetElementsWithAttribute(_fieldName, "Observations").FirstOrDefault();

            // If the request document has no matching Observations element, the whole rendering
            // stops with an ApplicationException instead of skipping the table.
            if (xObservationColumn == null)
            {
                throw new ApplicationException("Could not find the Observations Element");
            }

            // An Observations element with no children falls back to the built-in seven-column
            // layout.
            if (!xObservationColumn.HasElements)
            {
                xObservationColumn = PrepareObservationColumnsInfoXml();
            }
            // The property attribute of each Column produces one cell per observation, in column
            // order.
            IEnumerable<XElement> columns = xObservationColumn.Elements("Column");
            List<List<KeyValuePair<string, string>>> table = new List<List<KeyValuePair<string, string>>>();

            observations.ToList().ForEach(value =>
            {
                var observationList = this.FormatXmlFormattedObservations(value, columns);
                table.Add(observationList);
            });

            if (!table.Any())
                return;

            _resultsTrackingFormatter.FormatObservations(FieldNames.Observations.ToString(), xObservationColumn, table);
        }

        /// <summary>
        /// Each default column pairs a display name with the ObservationValue property read for it;
        /// the first column uses _fieldName for both.
        /// </summary>
        private XElement PrepareObservationColumnsInfoXml()
        {
            XElement xColumns = new XElement("Observations");
            xColumns.Add(new XElement("Column", new XAttribute("name", _fieldName), new XAttribute("property", _fieldName)));
            xColumns.Add(new XElement("Column", new XAttribute("name", "Value"), new XAttribute("property", "ObservationValue")));
            xColumns.Add(new XElement("Column", new XAttribute("name", "Units"), new XAttribute("property", "MeasurementUnits")));
            xColumns.Add(new XElement("Column", new XAttribute("name", "H / L"), new XAttribute("property", "AbnormalFlagCode")));
            xColumns.Add(new XElement("Column", new XAttribute("name", "Lower Limit"), new XAttribute("property", "StringMin")));
            xColumns.Add(new XElement("Column", new XAttribute("name", "Upper Limit"), new XAttribute("property", "StringMax")));
            xColumns.Add(new XElement("Column", new XAttribute("name", "Notes"), new XAttribute("property", "Notes")));
            return xColumns;
        }

        /// <summary>
        /// Builds one table row by reading each column's property as a string, replacing null or
        /// empty with a single space so every row has one entry per column.
        /// </summary>
        private List<KeyValuePair<string, string>> FormatXmlFormattedObservations(ObservationValue value, IEnumerable<XElement> columns)
        {
            List<KeyValuePair<string, string>> obsList = new List<KeyValuePair<string, string>>();
            foreach (XElement column in columns)
            {
                string property = column.GetAttributeValue("property");
                string propertyValue = value.GetProperty<string>(property);
                if (String.IsNullOrEmpty(propertyValue))
                    propertyValue = " ";
                obsList.Add(new KeyValuePair<string, string>(property, propertyValue));
            }
            return obsList;
        }

        /// <summary>
        /// Returns the text after useList up to the next space or the end; for example, "
        /// Laboratories=a,b MaxAllowed=3" gives "a,b". Returns null when the key is absent, or when
        /// currentOnly is given and found.
        /// </summary>
        private string PrepareUidList(string querySpecification, String currentOnly, string useList)
        {
            string uidList = null;
            if((currentOnly == null || !querySpecification.Contains(currentOnly)) &&
            querySpecification.Contains(useList))
            {
                int uStart = querySpecification.IndexOf(useList) + useList.Length;
                // If no space follows the key, the list runs to the end of the query.
                int uEnd = querySpecification.IndexOf(" ", uStart);
                if (uEnd < 0)
                    uEnd = querySpecification.Length;
                uidList = querySpecification.Substring(uStart, uEnd - uStart);
            }
            return uidList;
        }
        #endregion
    }
}
