/*
 * Maps extra information for a patient visit: the patient and visit keys and notes held as HTML
 * text.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ASLVAdditionalInformation : EntityObject
    {
        public Guid ASLVAdditionalInformationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string NotesHTML { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
