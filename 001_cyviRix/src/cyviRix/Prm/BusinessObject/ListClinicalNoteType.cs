/*
 * Maps a clinical note type row that has both a ClinicalNoteTypeUid and a separate Uid column,
 * plus a name and an external ID. This type has no factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListClinicalNoteType : EntityObject
    {
        public Guid ClinicalNoteTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
