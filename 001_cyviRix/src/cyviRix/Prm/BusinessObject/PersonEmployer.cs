/*
 * Records one employment of a person: employer, department, status, industry, occupation, and
 * start and end dates, each stored as a named value on the entity base. Employer,
 * EmploymentStatus, Industry, Occupation and Person are reached through matching Uid keys.
 * Person.PersonEmployerPerson gathers these rows through the same PersonUid field. DisplayOrder is
 * a plain stored integer.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PersonEmployer : EntityObject
    {
        public Guid PersonEmployerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Department { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public Employer Employer { get { return GetRelatedObject<Employer>("EmployerUid"); } set { SetRelatedObject("EmployerUid", value); } }
        public Guid EmployerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListEmploymentStatus EmploymentStatus { get { return GetRelatedObject<ListEmploymentStatus>("EmploymentStatusUid"); } set { SetRelatedObject("EmploymentStatusUid", value); } }
        public Guid EmploymentStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// EndDate and StartDate are NeoDate values stored apart from EndFuzzyDate and
        /// StartFuzzyDate, so nothing here keeps the exact and fuzzy forms in step.
        /// </summary>
        public NeoDate EndDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored as the string that TimeFrame.XmlOf produces and rebuilt with TimeFrame.Of, as
        /// with StartFuzzyDate.
        /// </summary>
        public TimeFrame EndFuzzyDate { get { return TimeFrame.Of(this, GetValue<string>()); } set { SetValue(TimeFrame.XmlOf(value)); } }
        public ListIndustry Industry { get { return GetRelatedObject<ListIndustry>("IndustryUid"); } set { SetRelatedObject("IndustryUid", value); } }
        public Guid IndustryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListMisc Occupation { get { return GetRelatedObject<ListMisc>("OccupationUid"); } set { SetRelatedObject("OccupationUid", value); } }
        public Guid OccupationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public NeoDate StartDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public TimeFrame StartFuzzyDate { get { return TimeFrame.Of(this, GetValue<string>()); } set { SetValue(TimeFrame.XmlOf(value)); } }
    }

    public class PersonEmployerFactory : ObjectFactory<PersonEmployer>
    {
        /// <summary>
        /// Forwards the context to the base factory only.
        /// </summary>
        public PersonEmployerFactory(ObjectContext context) : base(context) { }
    }
}
