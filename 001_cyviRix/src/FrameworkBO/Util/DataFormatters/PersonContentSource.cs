/*
 * Writes a person's first employment record through the base class's FormatElement, naming each
 * element by adding a suffix to the caller's type string. Only the first PersonEmployerPerson
 * entry is read. Each part is written only when its data is present: the employer, status,
 * occupation and date range. For dates, exact values win over fuzzy ones.
 */
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;
using Neo.Framework;
using Neo.Core;

namespace FrameworkBO.Util.DataFormatters
{
    /// <summary>
    /// Provides common properties for formatting content based on the person object.
    /// </summary>
    public abstract class PersonContentSource : ContentSourceBase
    {
        /// <summary>
        /// Every element name is type plus a fixed suffix, so a type of "X" gives "XEmployer",
        /// "XEmploymentStatus", "XOccupation", "XEmployedFrom" and "XEmployedTo".
        /// </summary>
        protected void FormatEmploymentInfo(Person person,string type)
        {
            List<string> attributes = new List<string>();

            if (person.PersonEmployerPerson != null && person.PersonEmployerPerson.Count > 0)
            {
                // Any employers after index 0 are ignored.
                PersonEmployer personEmployer = person.PersonEmployerPerson[0];
                if (personEmployer.Employer != null && personEmployer.Employer.Corporation != null)
                {
                    FormatElement(type + "Employer", personEmployer.Employer.Corporation.Name);
                }
                if (personEmployer.EmploymentStatus != null)
                {
                    // The list is cleared before use and holds flat name/value pairs:
                    // "SelectedGuid" with the status uid, then "MappedValue" with the looked-up
                    // value.
                    attributes.Clear();
                    attributes.Add("SelectedGuid");
                    attributes.Add(personEmployer.EmploymentStatus.EmploymentStatusUid.ToString());
                    string employmentStatus = FindMappedValue(type + "EmploymentStatus", personEmployer.EmploymentStatus.EmploymentStatusUid);
                    // An empty lookup result leaves the MappedValue pair out, so the element has
                    // only SelectedGuid.
                    if (employmentStatus.Length > 0)
                    {
                        attributes.Add("MappedValue");
                        attributes.Add(employmentStatus);
                    }
                    FormatElement(type + "EmploymentStatus", personEmployer.EmploymentStatus.Name, attributes);
                }
                // An empty OccupationUid means there is no occupation, so the Occupation element
                // is skipped.
                if (personEmployer.OccupationUid != Guid.Empty)
                {
                    FormatElement(type + "Occupation", personEmployer.Occupation.Name);
                }
                if (!personEmployer.IsDBNullValue("StartDate"))
                {
                    // An exact StartDate wins; the fuzzy date is used only when StartDate is DB
                    // null and the fuzzy date has a value.
                    FormatElement(type + "EmployedFrom", personEmployer.StartDate.ToShortDateString());
                }
                else if(!personEmployer.IsDBNullValue("StartFuzzyDate"))
                {
                    if (personEmployer.StartFuzzyDate.FuzzyDate.HasValue)
                        FormatElement(type + "EmployedFrom", personEmployer.StartFuzzyDate.FuzzyDate.Value.ToShortDateString());
                }

                    // The end date follows the same order as the start date. If neither date is
                    // set, no EmployedTo element is written.
                    if (!personEmployer.IsDBNullValue("EndDate"))
                    {
                        FormatElement(type + "EmployedTo", personEmployer.EndDate.ToShortDateString());
                    
                }
                else if (!personEmployer.IsDBNullValue("EndFuzzyDate"))
                {
                    if (personEmployer.EndFuzzyDate.FuzzyDate.HasValue)
                        FormatElement(type + "EmployedTo", personEmployer.EndFuzzyDate.FuzzyDate.Value.ToShortDateString());
                }
            }
        }
    }
}
