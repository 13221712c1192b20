/*
 * Writes a visit's direct-address fields and a three-part medication summary through the shared
 * writer. Each direct address is written only when its field is requested and the visit holds a
 * non-empty Guid for it. The medication summary opens one element, writes the current,
 * prescribed-today and discontinued tables in that order, then closes it, so each table lands
 * inside that element. The relationship lookup fetches the patient's relationships whose care type
 * is in a given Guid set.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;

namespace FrameworkBO.Util.DataFormatters
{
  public partial class VisitContentSource : ContentSourceBase
  {
    private void FormatProviderDirectAddresses()
    {
      // Only provider and service site for now - we don't need to loop through all.
      if (NeedsField(requestedFields, FieldNames.RenderingProviderDirectAddress.ToString()))
      {
        // An empty Guid skips the lookup, so nothing is written for that field.
        if (visit.RenderingProviderUid != Guid.Empty)
          FormatProviderDirectAddresses(FieldNames.RenderingProviderDirectAddress.ToString(), visit.RenderingProviderUid);
      }
      if (NeedsField(requestedFields, FieldNames.VisitServiceSiteDirectAddress.ToString()))
      {
        if (visit.ServiceSiteUid != Guid.Empty)
          FormatServiceSiteDirectAddresses(FieldNames.VisitServiceSiteDirectAddress.ToString(), visit.ServiceSiteUid);
      }
    }

    IEntityObjectList<PatientProviderRelationship> GetPatientProviderRelationships(Guid[] relationGuids) 
    {
      var qualifier = new DynamicQualifier();
      // The patient condition is ANDed with a grouped IN condition over the given care-type Guids.
      qualifier.AppendCondition("PatientUid", patient.PersonUid);
      qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);
      qualifier.AppendInCondition("ProviderCareTypeUid", relationGuids);
      qualifier.EndGroupCondition();
      var spec = new FetchSpecification(typeof(PatientProviderRelationship));
      spec.Qualifier = qualifier.Qualifer;
      return objectContext.GetLocalObjects<PatientProviderRelationship>(spec);
    }

    private void GetMedicationSummary()
    {
      // Returns before any element is opened, so an unrequested summary writes nothing at all.
      if (!NeedsMedicationSummary(null))
        return;
      // The same text is passed to all three tables, one per list.
      string noMedicationsMsg = SystemGuid.FormattingModelDefaultTextUid.ToString();
      writer.WriteStartElement(FieldNames.PatientMedicationSummary.ToString());

      GetCurrentMedicationSummary(noMedicationsMsg);
      GetPrescribedTodayMedicationSummary(noMedicationsMsg);
      GetDiscontinuedMedicationSummary(noMedicationsMsg);
      writer.WriteEndElement();
    }

    private void GetCurrentMedicationSummary(string noMedicationsMsg)
    {
      var medsToReturn = new List<MedicationSIG>();
      if (currentMeds != null)
      {
        foreach (RelPatientMedication relatedSig in currentMeds)
        {
          // A medication is kept if it was not entered from a visit, if that visit is not a
          // strike-out visit, or if the options allow struck-out visits to be shown.
          if ((relatedSig.EnteredFromVisit == null) || ((relatedSig.EnteredFromVisit.VisitTypeUid != SystemGuid.VisitType_StrikeOut)||(rpnOptions!=null && rpnOptions.ShowStruckOutVisits)))
          {
            var sig = relatedSig.MedicationSIG;
            if (sig != null)
            {
              // The status is taken as of the visit date. Only Active and OverridePermanent are
              // kept, and any other status is dropped silently.
              var sigStatus = sig.GetMedicationStatus(visit.VisitDate);
              switch (sigStatus)
              {
                case MedicationStatus.Active:
                case MedicationStatus.OverridePermanent:
                  medsToReturn.Add(sig);
                  break;

              }
            }
          }
        }
      }
      _visitFormatter.FormatMedicationSummaryTable(Prefix + FieldNames.PatientMedicationSummary.ToString() + "CurrentMed", medsToReturn.OrderBy(x => x.Name).ToList(), false, noMedicationsMsg);
    }

    private void GetPrescribedTodayMedicationSummary(string noMedicationsMsg)
    {
      var medsToReturn = new List<MedicationSIG>();
      if (visit.RelVisitMedicationVisit?.Count > 0)
      {
        var medGroupByName = visit.RelVisitMedicationVisit.GetSortedList("MedicationSIG.FullTextSIG", SortDirection.Ascending);
        // The list is sorted by full SIG text before grouping. Only the first entry of each
        // non-empty group is used.
        var groupedObjects = SetupRelVisitRelations(medGroupByName.ToList());
        for (int i = 0; i < groupedObjects.Count; i++)
        {
          if (groupedObjects[i].Any())
          {
            var med = groupedObjects[i][0];
            if (med.MedicationSIG != null)
            {
              // The entry is kept when it has no addendum notes or is itself an addendum.
              if (med.AddendumNotes == null || med.IsAddendum)
              {
                medsToReturn.Add(med.MedicationSIG);
              }
            }
          }
        }
      }
      _visitFormatter.FormatMedicationSummaryTable(Prefix + FieldNames.PatientMedicationSummary.ToString() + "PrescribedToday", medsToReturn.OrderBy(x => x.Name).ToList(), false, noMedicationsMsg);
    }

    private void GetDiscontinuedMedicationSummary(string noMedicationsMsg)
    {
      // If the discontinued list is null, the null is passed on unsorted. Unlike the other two
      // tables, this call passes true as its third argument.
      var meds = medsDiscontinuedThisVisit?.OrderBy(x => x.Name).ToList();
      _visitFormatter.FormatMedicationSummaryTable(Prefix + FieldNames.PatientMedicationSummary.ToString() + "DiscontinuedToday", meds, true, noMedicationsMsg);
    }
  }
}
