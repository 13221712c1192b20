/*
 * Builds an XML description of one superbill: it loads the superbill and its service site, then
 * writes the service date, the site, the patient, the providers, the diagnoses, the procedures and
 * the insurance fields through a single XmlTextWriter. The first Load overload writes into a
 * writer supplied by the caller, with no wrapper element. The second sets up its own output, wraps
 * the content in a Superbill element, and leaves the finished text for Save. The patient, provider
 * and responsible-party parts are delegated to nested content sources, which share this object's
 * writer, object context, requested fields, field parameters and RPN options. Nothing is written
 * when LoadData reports failure.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Util.ChartAccess;

namespace FrameworkBO.Util.DataFormatters
{
  public class SuperbillContentSource:ContentSourceBase
  {
    public SuperbillContentSource() :
      base()
    {
    }

    #region IContentSource Members

    /// <summary>
    /// Nested entry point: output goes straight into the caller's writer at its current position,
    /// so the elements become part of the caller's document. The data argument is ignored.
    /// </summary>
    public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext objectContext, string fieldsRequestedDocument, Guid superbillUid, string data, string fieldParameters)
    {
      this.writer = inWriter;
      Prefix = prefix;
      this.fieldParameters = fieldParameters;
      // When LoadData returns false, for example because UseContextObjects is set, the caller's
      // writer receives nothing.
      if(LoadData(objectContext, superbillUid, fieldsRequestedDocument))
        FormatElements();
    }

    /// <summary>
    /// Standalone entry point: the superbill's elements end up inside a Superbill element that
    /// carries its uid and external id as attributes.
    /// </summary>
    public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid superbillUid, string data, string inFieldParameters)
    {
      fieldParameters = inFieldParameters;
      if (LoadData(context, superbillUid, fieldsRequestedDocument))
      {
        // Output is set up only after a successful load, so a failed load leaves no Superbill
        // element.
        InitializeOutput();

        writer.WriteStartElement("Superbill");
        writer.WriteAttributeString("SuperbillUid", superbill.SuperbillUid.ToString());
        writer.WriteAttributeString("ExternalId", superbill.ExternalID);

        FormatElements();
        writer.WriteEndElement();
      }
    }

    /// <summary>
    /// Returns an empty string when no writer has been assigned; otherwise it returns whatever
    /// TerminateOutput produces for the buffered output.
    /// </summary>
    public override string Save()
    {
      if (writer == null)
        return "";

      return TerminateOutput();

    }

    /// <summary>
    /// Navigation from a superbill always yields null, whatever the arguments.
    /// </summary>
    public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, RestrictedPatient restrictedPatientInfo)
    {
      List<Guid> uids = new List<Guid>();
      return null;
    }

    #endregion

    /// <summary>
    /// Fetches the superbill and resolves its service site into the fields shared by the Format
    /// methods. It returns true only when a fetch took place and produced a superbill.
    /// </summary>
    protected bool LoadData(ObjectContext context, Guid superbillUid, string fields)
    {
      bool loaded = false;
      requestedFields = fields;

      // A context that is already held takes precedence over the one passed in, so repeated loads
      // keep using the first context.
      if (objectContext == null)
        objectContext = context;

      // With UseContextObjects set, nothing is fetched and loaded stays false, so neither Load
      // overload formats anything.
      if (!UseContextObjects)
      {
        SuperbillFactory factory = new SuperbillFactory(objectContext);
        IEntityObjectList<Superbill> entityList = (IEntityObjectList<Superbill>)factory.FetchEntityList("LoadSuperbill", new object[] { "@guid", superbillUid });
        superbill = entityList[0];

        // The superbill's own default service site wins. Only when that uid is empty is the
        // aggregate superbill's site used. When both are empty, serviceSite keeps its previous
        // value.
        if (superbill.DefaultServiceSiteUid != Guid.Empty)
          serviceSite = objectContext.GetLocalObject<ListServiceSite>(superbill.DefaultServiceSiteUid);
        else if (superbill.SuperbillAggregateSuperbill.ServiceSiteUid != Guid.Empty)
          serviceSite = objectContext.GetLocalObject<ListServiceSite>(superbill.SuperbillAggregateSuperbill.ServiceSiteUid);

        loaded = superbill != null;
      }
      return loaded;
    }



    /// <summary>
    /// The call order fixes the element order in the XML: service date, site name and address,
    /// patient, providers, diagnoses, procedures, then insurance fields. All of these read
    /// superbill and serviceSite, so LoadData must have succeeded first.
    /// </summary>
    protected void FormatElements()
    {
      this.FormatDateNode("ServiceDate", superbill.ServiceDateStart);
      if (serviceSite != null)
      {
        this.FormatElement("ServiceSiteName", serviceSite.Name);
        FormatAddress("ServiceSite", serviceSite.Address);
      }

      this.FormatPatient(superbill.Patient);
      this.FormatProviders();
      this.FormatICDCodes();
      this.FormatHCPCSCodesSuperbill();
      this.FormatInsuranceFields();
    }

    private void FormatPatient(Patient patient)
    {
      if (patient != null)
      {
        PatientContentSource patSource = new PatientContentSource();
        patSource.UseContextObjects = UseContextObjects;
        patSource.RPNOptions = rpnOptions;
        // The patient block is written with an empty prefix and is keyed by the patient's
        // PersonUid.
        patSource.Load(writer, "", objectContext, requestedFields, patient.PersonUid, null, fieldParameters);
      }
    }

    /// <summary>
    /// The claiming provider is always written. The rendering provider is written only when its uid
    /// is set and differs from the claiming one. For example, when both uids are the same, only the
    /// Claiming block appears.
    /// </summary>
    void FormatProviders()
    {
      ProviderContentSource source = new ProviderContentSource();
      source.UseContextObjects = UseContextObjects;
      source.RPNOptions = rpnOptions;
      // The same source instance is reused for both loads. NestedCall is set once, before either
      // load.
      source.NestedCall = true;
      source.Load(writer, "Claiming", objectContext, requestedFields, superbill.DefaultClaimingProviderUid, null, fieldParameters);
      if (superbill.DefaultClaimingProviderUid != superbill.DefaultRenderingProviderUid && superbill.DefaultRenderingProviderUid != Guid.Empty)
      {
        source.Load(writer, "Rendering", objectContext, requestedFields, superbill.DefaultRenderingProviderUid, null, fieldParameters);
      }
    }

    /// <summary>
    /// Diagnoses are listed in ascending DisplayOrder. The ICD10Payer attribute is true only when
    /// the carrier of account insurance 1 has an ICD10Date on or before the service start date,
    /// comparing dates only. If that date falls on the same day as the service, the result is true.
    /// </summary>
    private void FormatICDCodes()
    {
      if (superbill != null)
      {
        bool ICD10Payer = false;

        InsuranceCarrier IC = null;
        // Each link in the insurance chain is checked before it is followed, so a missing
        // insurance, plan or carrier leaves IC null and ICD10Payer false.
        if (superbill.GetAccountInsurance(1) != null)
        {
          if (superbill.GetAccountInsurance(1).PersonInsurancePlan != null)
          {
            if (superbill.GetAccountInsurance(1).PersonInsurancePlan.InsurancePlan != null)
            {
              IC = superbill.GetAccountInsurance(1).PersonInsurancePlan.InsurancePlan.InsuranceCarrier;
            }
          }
        }

        if (IC != null)
        {
          // If there is a date populated in the ICD10 date, use the ICD10 code in place of ICD9
          ICD10Payer = IC.ICD10Date.HasValue && IC.ICD10Date.DateTime.Date <= superbill.ServiceDateStart.DateTime.Date;
        }

        IEntityObjectList<SuperbillDiagnosis> dxList = superbill.SuperbillDiagnosisSuperbill.GetSortedList("DisplayOrder", Neo.Core.SortDirection.Ascending);
        // if there is supposed to be a Diagnoses node, write one out with the child Diagnosis nodes
        if (dxList.Count > 0)
        {
          writer.WriteStartElement("Diagnoses");
          writer.WriteAttributeString("ICD10Payer", ICD10Payer.ToString());

          foreach (SuperbillDiagnosis dx in dxList)
          {
            IDiagnosis code = dx.Diagnosis;
            writer.WriteStartElement("Diagnosis");
            writer.WriteAttributeString("DisplayOrder", dx.DisplayOrder.ToString());
            if (ICD10Payer)
            {
              // The element keeps the name ICD9Code even when it holds the ICD-10 code.
              this.FormatElement("ICD9Code", code.Code10);
            }
            else
            {
              this.FormatElement("ICD9Code", code.Code9);
            }
            writer.WriteEndElement();
          }

          writer.WriteEndElement();
        }
      }
    }


    /// <summary>
    /// Writes one Procedure per active, non-void superbill procedure. The Procedures wrapper is
    /// written whenever any procedures exist, so if all of them are inactive or void it comes out
    /// empty.
    /// </summary>
    private void FormatHCPCSCodesSuperbill()
    {
      IEntityObjectList<SuperbillProcedure> procedures = superbill.SuperbillProcedureSuperbill.GetReadOnlyList();
      List<string> renderedModifiers = new List<string>();

      if (procedures.Count > 0)
      {
        writer.WriteStartElement("Procedures");
        foreach (SuperbillProcedure sProc in procedures)
        {
          if (!sProc.Inactive && !sProc.IsVoid)
          {
            renderedModifiers.Clear();
            ListProcedure procedure = sProc.Procedure;
            writer.WriteStartElement("Procedure");
            if (sProc.DontClaim)
              writer.WriteAttributeString("DoNotClaim", "True");

            FormatElement("CPT", procedure.Code);
            FormatDateNode("FromDate", sProc.ProcedureServiceDateStart);
            FormatDateNode("ToDate", sProc.ProcedureServiceDateEnd);
            FormatElement("Unit", sProc.Units.ToString());
            FormatElement("ProcedureCharge", sProc.ProcedureCharge.ToString("G"));
            

            // EPSDT, Emergency and the place-of-service code are superbill-wide values, repeated
            // inside every procedure.
            if(superbill.EPSDT)
              FormatElement("EPSDT", "True");

            if (superbill.Emergency)
              FormatElement("Emergency", "True");

            if (serviceSite != null && serviceSite.ServiceSiteTypeUid != Guid.Empty && serviceSite.ServiceSiteType != null)
              FormatElement("ServiceSitePOS", serviceSite.ServiceSiteType.ANSICode);

            if (sProc.SuperbillProcedureModifierSuperbillProcedure.Count > 0)
            {
              writer.WriteStartElement("Modifiers");
              // Modifiers are numbered from 1 in ascending DisplayOrder, so three modifiers become
              // Modifier1, Modifier2 and Modifier3.
              int modifierNumber = 1;
              foreach (SuperbillProcedureModifier sModifier in sProc.SuperbillProcedureModifierSuperbillProcedure.GetSortedList("DisplayOrder", Neo.Core.SortDirection.Ascending))
              {
                FormatElement("Modifier" + modifierNumber.ToString(), sModifier.ProcedureModifier.ANSICode);
                ++modifierNumber;
              }
              writer.WriteEndElement();
            }

            // RelatedDiagnoses appears whenever the superbill has any diagnosis, even if every
            // pointer is zero. Each positive pointer from 1 to 24 is written in slot order as its
            // number, not as a code, so pointers 2, 0 and 1 give RelatedDiagnosis 2 and then 1.
            if (superbill.SuperbillDiagnosisSuperbill.Count > 0)
            {
                writer.WriteStartElement("RelatedDiagnoses");

                if (sProc.DiagnosisPointer1 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer1.ToString());

                if (sProc.DiagnosisPointer2 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer2.ToString());

                if (sProc.DiagnosisPointer3 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer3.ToString());

                if (sProc.DiagnosisPointer4 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer4.ToString());

                if (sProc.DiagnosisPointer5 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer5.ToString());

                if (sProc.DiagnosisPointer6 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer6.ToString());

                if (sProc.DiagnosisPointer7 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer7.ToString());

                if (sProc.DiagnosisPointer8 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer8.ToString());

                if (sProc.DiagnosisPointer9 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer9.ToString());

                if (sProc.DiagnosisPointer10 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer10.ToString());

                if (sProc.DiagnosisPointer11 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer11.ToString());

                if (sProc.DiagnosisPointer12 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer12.ToString());

                if (sProc.DiagnosisPointer13 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer13.ToString());

                if (sProc.DiagnosisPointer14 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer14.ToString());

                if (sProc.DiagnosisPointer15 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer15.ToString());

                if (sProc.DiagnosisPointer16 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer16.ToString());

                if (sProc.DiagnosisPointer17 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer17.ToString());

                if (sProc.DiagnosisPointer18 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer18.ToString());

                if (sProc.DiagnosisPointer19 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer19.ToString());

                if (sProc.DiagnosisPointer20 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer20.ToString());

                if (sProc.DiagnosisPointer21 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer21.ToString());

                if (sProc.DiagnosisPointer22 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer22.ToString());

                if (sProc.DiagnosisPointer23 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer23.ToString());

                if (sProc.DiagnosisPointer24 > 0)
                    FormatElement("RelatedDiagnosis", sProc.DiagnosisPointer24.ToString());

                writer.WriteEndElement();
              }
            writer.WriteEndElement();
          }
        }
        
        writer.WriteEndElement();
      }
    }

    /// <summary>
    /// Writes the guarantor's gender initial, the responsible-party block, and then the plan, payer
    /// and relationship fields. Each value is written only when both its uid and its loaded object
    /// are present, so a missing link silently drops the elements that depend on it.
    /// </summary>
    private void FormatInsuranceFields()
    {
      if (superbill.AccountUid != Guid.Empty && superbill.Account != null)
      {
        Account acct = superbill.Account;
        if (acct.AccountResponsiblePartyUid != Guid.Empty && acct.AccountResponsibleParty != null)
        {
          AccountResponsibleParty guar = acct.AccountResponsibleParty;
          if (guar.IsPerson && guar.Person != null)
          {
            if (guar.Person.Gender != null)
              FormatElement("AccountResponsibleGenderInitial", guar.Person.Gender.Name.Substring(0, 1));

            AccountResponsibleContentSource source = new AccountResponsibleContentSource();
            source.UseContextObjects = UseContextObjects;
            source.RPNOptions = rpnOptions;
            // The responsible-party source is keyed by the party's AccountResponsiblePartyUid and
            // written with an empty prefix.
            source.Load(writer, "", objectContext, requestedFields, guar.AccountResponsiblePartyUid, null, fieldParameters);
          }
        }

        if (acct.AccountPeriodAccount != null && acct.AccountPeriodAccount.Count > 0)
        {
          // The period that covers the service dates is chosen, and only the first account
          // insurance in that period supplies the plan fields.
          AccountPeriod accountPeriod = GetAccountPeriod(acct, superbill.ServiceDateStart, superbill.ServiceDateEnd);
          if (accountPeriod != null && accountPeriod.AccountInsuranceAccountPeriod != null && accountPeriod.AccountInsuranceAccountPeriod.Count > 0)
          {
            AccountInsurance ai = accountPeriod.AccountInsuranceAccountPeriod[0];
            if (ai.PersonInsurancePlanUid != Guid.Empty && ai.PersonInsurancePlan != null)
            {
              FormatElement("InsurancePlanName", ai.PersonInsurancePlan.InsurancePlanName);
              FormatElement("InsurancePlanMemberID", ai.PersonInsurancePlan.PlanMemberID);
              FormatElement("InsurancePlanGroupID", ai.PersonInsurancePlan.PlanGroupID);

              InsurancePlan plan = ai.PersonInsurancePlan.InsurancePlan;

              if (plan != null && plan.InsuranceCarrierUid != Guid.Empty && plan.InsuranceCarrier != null)
              {
                if (plan.InsuranceCarrier.CorporationUid != Guid.Empty && plan.InsuranceCarrier.Corporation != null)
                {
                  FormatElement("InsurancePayerName", plan.InsuranceCarrier.Corporation.Name);
                  FormatElement("InsurancePayerExternalId", plan.InsuranceCarrier.ExternalID);                  
                }
                if (plan.InsuranceCarrier.AccountTypeUid != Guid.Empty && plan.InsuranceCarrier.AccountType != null)
                {
                  FormatElement("InsuranceAccountType", plan.InsuranceCarrier.AccountType.ANSICode);
                }
              }
              if (ai.RelationshipUid != Guid.Empty && ai.Relationship != null)
              {
                // The relationship name is lowercased before it is written.
                FormatElement("RelationToInsured", ai.Relationship.Name.ToLower());
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// With exactly one period, that period is returned whatever its dates. Otherwise periods are
    /// scanned newest EffectiveDate first, and the first one that started on or before start and
    /// has no ExpirationDate, or expires after end, is taken. For example, if the newer of two
    /// qualifying periods expires before end, the older one is tried next. If none match, the
    /// result is null.
    /// </summary>
    private AccountPeriod GetAccountPeriod(Account account, DateTime start, DateTime end)
    {
      AccountPeriod retVal = null;

      int count = account.AccountPeriodAccount.Count;
      if (count == 1)
      {
        retVal = account.AccountPeriodAccount[0];
      }
      else
      {
        IEntityObjectList<AccountPeriod> periods = account.AccountPeriodAccount.GetSortedList("EffectiveDate", Neo.Core.SortDirection.Descending);

        foreach (AccountPeriod period in periods)
        {
          if (period.EffectiveDate <= start)
            if (period.IsDBNullValue("ExpirationDate") || period.ExpirationDate > end)
            {
              retVal = period;
              break;
            }
        }
      }

      return retVal;
    }

    /// <summary>
    /// Set by LoadData and read by every Format method.
    /// </summary>
    cyviRix.Prm.BusinessObject.Superbill superbill;
    cyviRix.Prm.BusinessObject.ListServiceSite serviceSite;

    /// <summary>
    /// Passed unchanged to each nested content source.
    /// </summary>
    string fieldParameters;
    /// <summary>
    /// Holds the requested-fields document from the latest LoadData. It is forwarded to the nested
    /// sources so that they apply the same field request.
    /// </summary>
    string requestedFields = "";
  }
}
