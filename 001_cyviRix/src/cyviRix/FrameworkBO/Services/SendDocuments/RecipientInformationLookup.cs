/*
 * Turns a recipient Uid into a RecipientInformation holding name, type, fax, email and address.
 * The entity lookup is chosen by the list/find table id. GetInformation returns null for an empty
 * Uid or an unrecognised table id. Each lookup method returns an object that carries only the Uid
 * when its factory finds nothing, and otherwise fills the fields from the entity. The combined
 * provider case tries the medical services provider first and falls back to the provider lookup
 * when no name came back.
 */
using Neo.Core;
using System;
using cyviRix.FrameworkBO.Interfaces.SendDocuments;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.SendDocuments
{
  public class RecipientInformationLookup : IRecipientInformationLookup
  {
    public RecipientInformation GetInformation(
      ObjectContext objectContext, 
      string listFindTableId, 
      Guid recipientUid)
    {
      // An empty Uid yields null, whereas a Uid that is simply not found yields an object with
      // only the Uid set.
      if (recipientUid==Guid.Empty)
      {
        return null;
      }
      
      switch (listFindTableId)
      {
        case nameof(MedicalServicesProvider):
          return MedicalServicesProvider(objectContext, recipientUid);

        case nameof(ViewProvider):
          return Provider(objectContext, recipientUid);
        
        // This id is matched as a literal string rather than through nameof.
        case "ViewFindProviderAndMedicalServicesProvider":
          return ProviderOrMedicalServicesProvider(objectContext, recipientUid);
        
        case nameof(ListServiceSite):
          return ServiceSite(objectContext, recipientUid);
        
        case nameof(ViewFindPatient):
          return Patient(objectContext, recipientUid);
        
        // Any other table id, including null, yields null.
        default:
          return null;
      }
    }

    public RecipientInformation MedicalServicesProvider(ObjectContext objectContext, Guid recipientUid)
    {
      RecipientInformation result = new RecipientInformation(recipientUid);

      ViewMedicalServicesProviderFactory medicalServicesProviderFactory = 
        new ViewMedicalServicesProviderFactory(objectContext);
      ViewMedicalServicesProvider msp = medicalServicesProviderFactory.FindObject(recipientUid);

      // When nothing is found, Name stays unset; ProviderOrMedicalServicesProvider uses that as
      // its signal to try the provider lookup.
      if (msp == null)
      {
        return result;
      }

      result.Name = msp.Name;
      result.Type = typeof(MedicalServicesProvider);
      result.FaxNumber = msp.PhoneNumberFax;
      // Email1 is used unless it is null or whitespace; otherwise Email2 is used as it is, even if
      // it is blank too.
      if (!string.IsNullOrWhiteSpace(msp.Email1))
      {
        result.Email = msp.Email1;
      }
      else
      {
        result.Email = msp.Email2;
      }

      // Only Address1 is null-checked; the other parts are concatenated as they are, so Address1
      // "10 Elm", an empty Address2, City "Town", State "ST" and Zip "12345" give "10 Elm, Town ST
      // 12345".
      if (msp.Address1!=null)
      {
        result.FullAddress = msp.Address1 + msp.Address2 + ", " + msp.City + " " + msp.State + "  " + msp.Zip;
      }
      return result;
    }

    public RecipientInformation Patient(ObjectContext objectContext, Guid recipientUid)
    {
      RecipientInformation result = new RecipientInformation(recipientUid);

      PatientFactory patientFactory = new PatientFactory(objectContext);
      Patient patient = patientFactory.FindObject(recipientUid);
      if (patient == null)
      {
        return result;
      }

      result.Name = patient.Person.FullName;
      result.Type = typeof(Patient);

      // Phones 1 to 4 are checked in order and the first fax-typed slot wins, even if its number
      // is empty; if no slot is a fax, FaxNumber stays unset.
      if (patient.Person.Phone1!=null && patient.Person.Phone1.PhoneTypeUid == SystemGuid.PhoneType_Fax)
      {
        result.FaxNumber = patient.Person.Phone1.PhoneNumber;
      }
      else if (patient.Person.Phone2 != null && patient.Person.Phone2.PhoneTypeUid == SystemGuid.PhoneType_Fax)
      {
        result.FaxNumber = patient.Person.Phone2.PhoneNumber;
      }
      else if (patient.Person.Phone3 != null && patient.Person.Phone3.PhoneTypeUid == SystemGuid.PhoneType_Fax)
      {
        result.FaxNumber = patient.Person.Phone3.PhoneNumber;
      }
      else if (patient.Person.Phone4 != null && patient.Person.Phone4.PhoneTypeUid == SystemGuid.PhoneType_Fax)
      {
        result.FaxNumber = patient.Person.Phone4.PhoneNumber;
      }

      if (patient.Person.Address1 != null && patient.Person.Address1.FullAddress!=null)
      {
        // Stored line breaks become two spaces so the address fits on one line.
        result.FullAddress = patient.Person.Address1.FullAddress.Replace("\r\n", "  ");
      }

      // Falls through Email1, Email2 and then EmailDirect.
      result.Email = GetPersonEmail(patient.Person);
      return result;
    }
    
    /// <summary>
    /// gets provider information using a ListFindTableId of ViewProvider
    /// </summary>
    public RecipientInformation Provider(ObjectContext objectContext, Guid recipientUid)
    {
      RecipientInformation result = new RecipientInformation(recipientUid);

      ProviderFactory providerFactory = new ProviderFactory(objectContext);
      Provider provider = providerFactory.FindObject(recipientUid);
      if (provider == null)
      {
        return result;
      }

      result.Name = provider.Person.FullName;
      result.Type = typeof(Provider);

      // Unlike in Patient and ServiceSite, a fax-typed slot with an empty number is skipped here,
      // so a later fax slot can supply the number.
      if (provider.Person.Phone1 != null && !string.IsNullOrEmpty(provider.Person.Phone1.PhoneNumber) && provider.Person.Phone1.PhoneTypeUid == SystemGuid.PhoneType_Fax)
      {
        result.FaxNumber = provider.Person.Phone1.PhoneNumber;
      }
      else if (provider.Person.Phone2 != null && !string.IsNullOrEmpty(provider.Person.Phone2.PhoneNumber) && provider.Person.Phone2.PhoneTypeUid == SystemGuid.PhoneType_Fax)
      {
        result.FaxNumber = provider.Person.Phone2.PhoneNumber;
      }
      else if (provider.Person.Phone3 != null && !string.IsNullOrEmpty(provider.Person.Phone3.PhoneNumber) && provider.Person.Phone3.PhoneTypeUid == SystemGuid.PhoneType_Fax)
      {
        result.FaxNumber = provider.Person.Phone3.PhoneNumber;
      }
      else if (provider.Person.Phone4 != null && !string.IsNullOrEmpty(provider.Person.Phone4.PhoneNumber) && provider.Person.Phone4.PhoneTypeUid == SystemGuid.PhoneType_Fax)
      {
        result.FaxNumber = provider.Person.Phone4.PhoneNumber;
      }

      if (provider.Person.Address1 != null && provider.Person.Address1.FullAddress!=null)
      {
        result.FullAddress = provider.Person.Address1.FullAddress.Replace("\r\n", "  ");
      }

      result.Email = GetPersonEmail(provider.Person);
      return result;
    }

    /// <summary>
    /// MSPs have priority over Providers. 
    /// </summary>
    public RecipientInformation ProviderOrMedicalServicesProvider(ObjectContext objectContext, Guid recipientUid)
    {
      // first check to see if a MSP exists with this Guid
      RecipientInformation result = MedicalServicesProvider(objectContext, recipientUid);
      // A medical services provider record whose Name is empty also falls through to the provider
      // lookup, and that result is returned even if it too is empty.
      if (result==null || string.IsNullOrEmpty(result.Name))
      {
        // if no MSP exist with this id then check Provider
        result = Provider(objectContext, recipientUid);
      }
      return result;
    }

    public RecipientInformation ServiceSite(ObjectContext objectContext, Guid recipientUid)
    {
      RecipientInformation result = new RecipientInformation(recipientUid);

      ListServiceSiteFactory serviceSiteFactory = new ListServiceSiteFactory(objectContext);
      ListServiceSite serviceSite = serviceSiteFactory.FindObject(recipientUid);
      if (serviceSite == null)
      {
        return result;
      }

      result.Name = serviceSite.Name;
      result.Type = typeof(ListServiceSite);

      // Same first-fax-slot rule as Patient, with no check for an empty number.
      if (serviceSite.Phone1!=null && serviceSite.Phone1.PhoneTypeUid == SystemGuid.PhoneType_Fax)
      {
        result.FaxNumber = serviceSite.Phone1.PhoneNumber;
      }
      else if (serviceSite.Phone2 != null && serviceSite.Phone2.PhoneTypeUid == SystemGuid.PhoneType_Fax)
      {
        result.FaxNumber = serviceSite.Phone2.PhoneNumber;
      }
      else if (serviceSite.Phone3 != null && serviceSite.Phone3.PhoneTypeUid == SystemGuid.PhoneType_Fax)
      {
        result.FaxNumber = serviceSite.Phone3.PhoneNumber;
      }
      else if (serviceSite.Phone4 != null && serviceSite.Phone4.PhoneTypeUid == SystemGuid.PhoneType_Fax)
      {
        result.FaxNumber = serviceSite.Phone4.PhoneNumber;
      }

      // Service sites have a single Address rather than Address1.
      if (serviceSite.Address!=null && serviceSite.Address.FullAddress!=null)
      {
        result.FullAddress = serviceSite.Address.FullAddress.Replace("\r\n", "  ");
      }

      // Same Email1-then-Email2 rule as MedicalServicesProvider.
      if (!string.IsNullOrWhiteSpace(serviceSite.Email1))
      {
        result.Email = serviceSite.Email1;
      }
      else
      {
        result.Email = serviceSite.Email2;
      }

      return result;
    }

    /// <summary>
    /// Returns the first of Email1 and Email2 that is not blank; otherwise EmailDirect as it is,
    /// which may itself be null or blank.
    /// </summary>
    private string GetPersonEmail(Person person)
    {
      if (!string.IsNullOrWhiteSpace(person.Email1))
      {
        return person.Email1;
      }
      if (!string.IsNullOrWhiteSpace(person.Email2))
      {
        return person.Email2;
      }
      return person.EmailDirect;
    }
  }
}
