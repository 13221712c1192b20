/*
 * Maps one person's web login row. Each scalar property reads or writes a column of the entity row
 * through GetValue and SetValue, and Person resolves the PersonUid key. The security answers are
 * not a copied value but a live XML view over one column. PersonWebFactory is the ObjectFactory
 * that binds this type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A person's web login, one row for one, under the person's key.</summary>
    [PrimaryKey("PersonUid")]
    public class PersonWeb : EntityObject
    {
        public int ChartConsentVersion { get { return GetValue<int>(); } set { SetValue(value); } }
        public DateTime ExpirationDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool FacilityPortalWebAccess { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int IncorrectLoginCount { get { return GetValue<int>(); } set { SetValue(value); } }
        public DateTime IncorrectLoginDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool LimitedTimePassword { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Password { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The getter returns a view that reads and writes the row's PatientSecurityAnswerList
        /// column on every access. Of ignores the string GetValue returns and names the column
        /// after this property. The setter stores the assigned view's XML as it stands at that
        /// moment, so assigning another login's list copies its answers once, and null clears the
        /// column.
        /// </summary>
        public PatientPortalSecurityAnswers PatientSecurityAnswerList { get { return PatientPortalSecurityAnswers.Of(this, GetValue<string>()); } set { SetValue(PatientPortalSecurityAnswers.XmlOf(value)); } }
        public bool PatientWebAccess { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
        /// <summary>
        /// This is the key named by the class attribute and also the column Person resolves
        /// through, so a person has at most one web login row.
        /// </summary>
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int PracticeConsentVersion { get { return GetValue<int>(); } set { SetValue(value); } }
        public int ProductConsentVersion { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool ProviderWebAccess { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool RequireNew { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool SetPropertyIfDifferent { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string UserName { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool UserPRMWebAccess { get { return GetValue<bool>(); } set { SetValue(value); } }
    }

    public class PersonWebFactory : ObjectFactory<PersonWeb>
    {
        public PersonWebFactory(ObjectContext context) : base(context) { }
    }
}
