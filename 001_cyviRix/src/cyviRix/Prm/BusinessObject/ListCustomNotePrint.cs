using System;
using cyviRix.Framework.Xml;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCustomNotePrint : EntityObject
    {
        public Guid CustomNotePrintUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ParametersXml { get { return GetValue<string>(); } set { SetValue(value); } }

        /// <summary>The print parameters this row keeps as XML (new parameters when it keeps none).</summary>
        public CustomNoteParameters LoadParametersFromXml()
        {
            return string.IsNullOrEmpty(ParametersXml) ? new CustomNoteParameters() : ParametersXml.FromXmlString<CustomNoteParameters>();
        }

        /// <summary>
        /// What a custom note (chart) print includes: the templates per part (uids of ListFormattingTemplate), the
        /// header and page numbering, the stricken items to include and where attachments go.
        /// </summary>
        [Serializable]
        public class CustomNoteParameters
        {
            public string CustomNoteName;
            public Guid ProviderUid;
            public Guid headerTemplate;
            public string pageNumberLocation;
            public string pageNumberStyle;
            public bool excludeLogo;
            public string alternateHeaderRoot;
            public Guid alternateHeaderUid;
            public Guid summaryTemplate;
            public Guid visitTemplate;
            public Guid visitTemplatesDefinedIn;
            public Guid appointmentTemplate;
            public Guid attachmentTemplate;
            public Guid messageTemplate;
            public Guid resultsTemplate;
            public Guid onlyVisitUid;
            public Guid onlyAppointmentUid;
            public bool includeStrickenVisits;
            public bool includeStrickenMessages;
            public bool includeStrickenAttachments;
            public bool outputToFile;
            public bool embedAttachments;
            public string outputFolder;
            public bool isEHIExtract;
            public Guid batchProcessDetailUid;
        }
    }

    public class ListCustomNotePrintFactory : ObjectFactory<ListCustomNotePrint>
    {
        public ListCustomNotePrintFactory(ObjectContext context) : base(context) { }
    }
}
