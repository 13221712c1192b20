/*
 * Abstract base linking a person to an identity subject. It records the subject's FHIR resource
 * kind, a verification message and URL, and the user who last changed it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class RelPersonIdentitySubjectBase : EntityObject
    {
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelPersonIdentitySubjectUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SubjectUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Types Type { get { return GetValue<Types>(); } set { SetValue(value); } }
        public string VerificationMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public string VerificationUrl { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The values are set explicitly (FhirPerson 0, FhirPractitioner 1, FhirPatient 2), so
        /// reordering the names does not change them.
        /// </summary>
        public enum Types { FhirPerson = 0, FhirPractitioner = 1, FhirPatient = 2 }
    }
}
