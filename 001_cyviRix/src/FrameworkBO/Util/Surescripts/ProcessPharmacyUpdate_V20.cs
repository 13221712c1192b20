/*
 * Imports a pharmacy directory response into the database, one stored-procedure call per pharmacy.
 * The constructor parses the response XML once. ProcessInboundMessage finds the Pharmacy elements,
 * reads each one's attributes, sums the bit values of its service and specialty fragments, builds
 * UIDs from its NCPDPID, decides whether it is inactive, and runs UpdateMasterPharmacy_V4R6 inside
 * one object context. A failure for one pharmacy is added to the shared error text and error type
 * and the loop moves on, so callers read ErrorType and getErrorMessage after the call. Dispose
 * only drops the references to the parsed XML and the formatter.
 */
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Util;
using System.Xml.XPath;
using System.Xml.Linq;
using Neo.Core;
using System.Collections.Generic;
using Neo.Database;
using cyviRix.Framework.Interfaces;
using System;
using ApplicationServer.Interfaces;
using System.Linq;

namespace FrameworkBO.Util.Surescripts
{
  /// <summary>
  /// Each instance holds one parsed response. The order of calls is: construct,
  /// ProcessInboundMessage, read the error state, then Dispose.
  /// </summary>
  public class ProcessPharmacyUpdate_V20 : IeRxProcessInbound, IDisposable
  {
    /// <summary>
    /// Supplies the object context that ProcessInboundMessage opens and disposes on each call.
    /// </summary>
    protected IDBContext _dbContext;
    protected XElement _pharmacyResponseElement;

    /// <summary>
    /// Instantiate class.
    /// </summary>
    public ProcessPharmacyUpdate_V20(IDBContext dbContext, string pharmacyResponse)
    {
      _dbContext = dbContext;
      // Malformed XML makes the constructor throw, so an instance always has a parsed root
      // element.
      _pharmacyResponseElement = XElement.Parse(pharmacyResponse);
      m_erxOutbound = null;
      m_sErrorMessage = string.Empty;
      m_ErrorType = ProcessingErrorType.None;
      m_oFormat = new formatting();
    }

    #region =============== Properties ================

    /// <summary>
    /// Only stored and returned through eRxOutbound; the import neither reads nor sets it.
    /// </summary>
    protected IEntityObject m_erxOutbound;

    /// <summary>
    /// Gathers error text across all pharmacies in a message; entries are separated by CRLF.
    /// </summary>
    protected string m_sErrorMessage;
    /// <summary>
    /// Stays None until an error is recorded; each later error overwrites the earlier type.
    /// </summary>
    protected ProcessingErrorType m_ErrorType;

    /// <summary>
    /// Used only to pad the NCPDPID when the deterministic UIDs are built.
    /// </summary>
    protected formatting m_oFormat;

    public ProcessingErrorType ErrorType
    {
      get { return m_ErrorType; }
    } 

    #endregion // ========= Properties ===========

    #region =============== Method ================

    /// <summary>
    /// Processes the pharmacy update.
    /// </summary>
    /// <returns>bool: true - success</returns>
    public virtual bool ProcessInboundMessage()
    {

      using (ObjectContext oc = _dbContext.GetObjectContext(GetType().ToString(), true))
      {
        ListPhoneTypeFactory fPhoneType = null;
        IEntityObjectList<ListPhoneType> eolPhoneType = null;
        List<XElement> pharmacies = null;
        // Starts as true; only the root-level PharmacyResponse fallback can change it, and the one
        // value is passed to every pharmacy's command.
        bool updateToLocalPharmacyList = true;

        try
        {
          fPhoneType = new ListPhoneTypeFactory(oc);
          eolPhoneType = fPhoneType.FindAllObjects();

          // The path is relative to the root, so it matches a document whose root wraps
          // Body/PharmacyResponse.
          pharmacies = _pharmacyResponseElement.XPathSelectElements("Body/PharmacyResponse/Pharmacy").OfType<XElement>().ToList();
          if (pharmacies == null || pharmacies.Count() <= 0)
          {
            // When the root itself is PharmacyResponse, its attribute overrides the default; if
            // the attribute is absent the default is false.
            if (_pharmacyResponseElement.Name.LocalName.Equals("PharmacyResponse"))
            {
              updateToLocalPharmacyList = XUtil.GetAttributeValue(_pharmacyResponseElement, "updateToLocalPharmacyList", false);
            }
            // Fallback shape: Pharmacy elements directly under the root. If none are found the
            // loop does nothing and the method still returns true.
            pharmacies = _pharmacyResponseElement.XPathSelectElements("Pharmacy").OfType<XElement>().ToList();
          }

          foreach (XElement pharmacy in pharmacies)
          {
            XElement xItem, xElem;
            List<XElement> xItems;
            string ncpdpID = string.Empty;
            try
            {
              ncpdpID = XUtil.GetAttributeValue<string>(pharmacy, "NCPDPID", string.Empty);
              // A pharmacy whose NCPDPID fails IsNumeric is skipped without recording any error.
              if (!(DirectoryServiceUtil.IsNumeric(ncpdpID)))
              {
                continue;
              }

              string organizationName = XUtil.GetAttributeValue<string>(pharmacy, "OrganizationName", string.Empty);
              string addressLine1 = XUtil.GetAttributeValue<string>(pharmacy, "AddressLine1", string.Empty);
              string addressLine2 = XUtil.GetAttributeValue<string>(pharmacy, "AddressLine2", string.Empty);
              string city = XUtil.GetAttributeValue<string>(pharmacy, "City", string.Empty);
              string state = XUtil.GetAttributeValue<string>(pharmacy, "State", string.Empty);
              string zipCode = XUtil.GetAttributeValue<string>(pharmacy, "Zip", string.Empty);
              string phonePrimary = XUtil.GetAttributeValue<string>(pharmacy, "PhonePrimary", string.Empty);
              string fax = XUtil.GetAttributeValue<string>(pharmacy, "Fax", string.Empty);
              string email = XUtil.GetAttributeValue<string>(pharmacy, "Email", string.Empty);
              // A missing start or end falls back to MinValue or MaxValue, so an absent bound does
              // not narrow the active window.
              DateTime activeStartTime = XUtil.GetAttributeValue<DateTime>(pharmacy, "ActiveStartTime", DateTime.MinValue);
              DateTime activeEndTime = XUtil.GetAttributeValue<DateTime>(pharmacy, "ActiveEndTime", DateTime.MaxValue);

              long serviceLevel = 0;
              // The attribute holds an XML fragment that is parsed separately. Malformed fragment
              // text throws, and the per-pharmacy catch records it, so that pharmacy is not
              // imported.
              string ServiceLevel = XUtil.GetAttributeValue<string>(pharmacy, "ServiceLevel", string.Empty);
              if (!string.IsNullOrEmpty(ServiceLevel))
              {
                xItems = XElement.Parse(ServiceLevel).XPathSelectElements("Service").ToList<XElement>();
                for (int ix = 0; ix < xItems.Count(); ix++)
                {
                  xItem = xItems.ElementAt(ix);

                  // A service counts only when ePrescribe is present and positive. For example,
                  // services with BitValue 1 and 4, both with ePrescribe="1", give serviceLevel 5.
                  if (XUtil.HasAttribute(xItem, "ePrescribe") && XUtil.GetAttributeValue<int>(xItem, "ePrescribe", 0) > 0)
                  {
                    try
                    {
                      // The checked context also covers the int cast. On overflow the error is
                      // recorded and the summing stops, but the pharmacy is still saved with the
                      // partial sum.
                      serviceLevel = checked((int)serviceLevel + XUtil.GetAttributeValue<int>(xItem, "BitValue", 0));
                    }
                    catch (OverflowException ex)
                    {
                      DirectoryServiceUtil.FormatPharmacyDirectoryDownloadErrorMessage(ncpdpID, xItem, ex, ref m_ErrorType, ref m_sErrorMessage);
                      break;
                    }
                  }
                }
              }

              string partnerAccount = XUtil.GetAttributeValue<string>(pharmacy, "PartnerAccount", string.Empty);
              string LastModifiedDate = XUtil.GetAttributeValue<string>(pharmacy, "LastModifiedDate", string.Empty);
              string crossStreet = XUtil.GetAttributeValue<string>(pharmacy, "CrossStreet", string.Empty);
              string recordChange = XUtil.GetAttributeValue<string>(pharmacy, "RecordChange", string.Empty);
              string nPI = XUtil.GetAttributeValue<string>(pharmacy, "NPI", string.Empty);
              
              // These "0"/"1" strings are turned into the MailOrderEnabled and IsFaxOnly booleans
              // further down.
              string MailOrder = "0";
              string fPharmacy = "0";

              long specialtyID = 0;
              string specialtyType = XUtil.GetAttributeValue<string>(pharmacy, "SpecialtyType", string.Empty);
              if (!string.IsNullOrEmpty(specialtyType))
              {
                xItem = XElement.Parse(specialtyType);
                // A Specialty named MailOrder sets the mail-order flag, and one named
                // FaxPharmacySurescripts sets the fax-only flag.
                xElem = xItem.XPathSelectElement("Specialty[@Name=\"MailOrder\"]");
                if (xElem != null)
                {
                  MailOrder = "1";
                }

                xElem = xItem.XPathSelectElement("Specialty[@Name=\"FaxPharmacySurescripts\"]");
                if (xElem != null)
                {
                  fPharmacy = "1";
                }

                // Every Specialty adds its BitValue, whatever its name. For example, BitValues 2
                // and 8 give specialtyID 10.
                xItems = xItem.XPathSelectElements("Specialty").ToList<XElement>();
                for (int ix = 0; ix < xItems.Count(); ix++)
                {
                  // Reusing xItem is fine here because the fragment root is not needed once its
                  // selections have been taken.
                  xItem = xItems.ElementAt(ix);

                  try
                  {
                    specialtyID = checked((int)specialtyID + XUtil.GetAttributeValue<int>(xItem, "BitValue", 0));
                  }
                  catch (OverflowException ex)
                  {
                    DirectoryServiceUtil.FormatPharmacyDirectoryDownloadErrorMessage(ncpdpID, xItem, ex, ref m_ErrorType, ref m_sErrorMessage);
                    break;
                  }
                }
              }
              string fileID = XUtil.GetAttributeValue<string>(pharmacy, "FileID", string.Empty);
              string stateLicenseNumber = XUtil.GetAttributeValue<string>(pharmacy, "StateLicenseNumber", string.Empty);
              string medicareNumber = XUtil.GetAttributeValue<string>(pharmacy, "MedicareNumber", string.Empty);
              string medicaidNumber = XUtil.GetAttributeValue<string>(pharmacy, "MedicaidNumber", string.Empty);
              string ppoNumber = XUtil.GetAttributeValue<string>(pharmacy, "PPONumber", string.Empty);
              string payerID = XUtil.GetAttributeValue<string>(pharmacy, "PayerID", string.Empty);
              string bINLocationNumber = XUtil.GetAttributeValue<string>(pharmacy, "BINLocationNumber", string.Empty);
              string dEANumber = XUtil.GetAttributeValue<string>(pharmacy, "DEANumber", string.Empty);
              string hIN = XUtil.GetAttributeValue<string>(pharmacy, "HIN", string.Empty);
              string secondaryCoverage = XUtil.GetAttributeValue<string>(pharmacy, "SecondaryCoverage", string.Empty);
              string nAICCode = XUtil.GetAttributeValue<string>(pharmacy, "NAICCode", string.Empty);
              string promotionNumber = XUtil.GetAttributeValue<string>(pharmacy, "PromotionNumber", string.Empty);
              string socialSecurity = XUtil.GetAttributeValue<string>(pharmacy, "SocialSecurity", string.Empty);
              string priorAuthorization = XUtil.GetAttributeValue<string>(pharmacy, "PriorAuthorization", string.Empty);
              string mutuallyDefined = XUtil.GetAttributeValue<string>(pharmacy, "MutuallyDefined", string.Empty);
              string directAddress = XUtil.GetAttributeValue<string>(pharmacy, "DirectAddress", string.Empty);
              string organizationID = XUtil.GetAttributeValue<string>(pharmacy, "OrganizationID", string.Empty);
              string parentOrganizationID = XUtil.GetAttributeValue<string>(pharmacy, "ParentOrganizationID", string.Empty);

              // The last GUID group is 12 characters long, so the NCPDPID is prefixed with
              // GetZeroPad of the remaining length; a 7-digit NCPDPID gives a length of 5.
              int ncpdpIdEmbeddedLength = 12 - ncpdpID.Length;
              // The same NCPDPID always yields the same UIDs. The address, phone and fax UIDs
              // differ from the master UID only in their first group, and each is created only
              // when its source field is non-empty.
              Guid masterPharmacyUid = new Guid("00000000-0000-0000-0001-" + m_oFormat.GetZeroPad(ncpdpIdEmbeddedLength) + ncpdpID);
              Guid? addressUid = !string.IsNullOrEmpty(addressLine1) ? new Guid("10000000-0000-0000-0001-" + m_oFormat.GetZeroPad(ncpdpIdEmbeddedLength) + ncpdpID) : (Guid?)null;
              Guid? phoneUid = !string.IsNullOrEmpty(phonePrimary) ? new Guid("20000000-0000-0000-0001-" + m_oFormat.GetZeroPad(ncpdpIdEmbeddedLength) + ncpdpID) : (Guid?)null;
              Guid? faxUid = !string.IsNullOrEmpty(fax) ? new Guid("30000000-0000-0000-0001-" + m_oFormat.GetZeroPad(ncpdpIdEmbeddedLength) + ncpdpID) : (Guid?)null;
              // A pharmacy is active only when bit 0 of serviceLevel is set, the current UTC time
              // lies inside the window, and RecordChange is not "D" in any case. For example,
              // serviceLevel 5 with RecordChange "A" is active, while serviceLevel 4 is inactive.
              bool inactive = true;
              if ((serviceLevel & 0x1) == 0x1)
              {
                if (activeStartTime.Ticks <= DateTime.Now.ToUniversalTime().Ticks
                  && activeEndTime.Ticks >= DateTime.Now.ToUniversalTime().Ticks)
                {
                  if (string.IsNullOrEmpty(recordChange) || !recordChange.Equals("D", StringComparison.OrdinalIgnoreCase))
                  {
                    inactive = false;
                  }
                }
              }

              if (string.IsNullOrEmpty(LastModifiedDate))
              {
                // A missing date is replaced with the current UTC time, formatted by the current
                // culture's default DateTime format.
                LastModifiedDate = DateTime.UtcNow.ToString();
              }

              string addressXml = string.Empty;
              if (addressUid.HasValue)
              {
                // Address XML is built only when AddressLine1 is present. City, state and zip are
                // dropped without it.
                addressXml = eRxMessageXML.AddressToXml(addressLine1, addressLine2, city, state, zipCode);
              }

              string phoneXml = string.Empty;
              if (phoneUid.HasValue)
              {
                // The phone-type row is looked up through the same context; its name and UID are
                // embedded in the phone XML.
                ListPhoneType phoneType = fPhoneType.FindObject(SystemGuid.PhoneType_Work);
                phoneXml = eRxMessageXML.PhoneToXml(phonePrimary, phoneType.Name, phoneType.PhoneTypeUid);
              }

              string faxXml = string.Empty;
              if (faxUid.HasValue)
              {
                ListPhoneType phoneType = fPhoneType.FindObject(SystemGuid.PhoneType_Fax);
                faxXml = eRxMessageXML.PhoneToXml(fax, phoneType.Name, phoneType.PhoneTypeUid);
              }

              // A new command is built and run for each pharmacy; no batching takes place.
              DbObjectContextCommand dbCmd1 = new DbObjectContextCommand("UpdateMasterPharmacy_V4R6");

              dbCmd1.CommandType = System.Data.CommandType.StoredProcedure;

              dbCmd1.AddParameter("@masterPharmacyUid", masterPharmacyUid);

              // Empty strings are sent as DBNull throughout, so the procedure receives NULL
              // instead of ''.
              dbCmd1.AddParameter("@pharmacyName", string.IsNullOrEmpty(organizationName) ? (object)DBNull.Value : organizationName);

              dbCmd1.AddParameter("@address", string.IsNullOrEmpty(addressXml) ? (object)DBNull.Value : addressXml);
              dbCmd1.AddParameter("@phone", string.IsNullOrEmpty(phoneXml) ? (object)DBNull.Value : phoneXml);
              dbCmd1.AddParameter("@fax", string.IsNullOrEmpty(faxXml) ? (object)DBNull.Value : faxXml);

              // The other-phone parameter is always NULL.
              dbCmd1.AddParameter("@phoneOther", DBNull.Value);

              dbCmd1.AddParameter("@pharmacyClearinghouseUid", SystemGuid.PharmacyClearinghouseSureScriptsUid);
              dbCmd1.AddParameter("@NCPDPID", ncpdpID);
              dbCmd1.AddParameter("@inactive", inactive);
              dbCmd1.AddParameter("@serviceLevelCode", serviceLevel);
              // Unlike most fields, partnerAccount and LastModifiedDate are passed as they are, so
              // an empty partnerAccount arrives as ''.
              dbCmd1.AddParameter("@partnerAccount", partnerAccount);
              dbCmd1.AddParameter("@NPI", string.IsNullOrEmpty(nPI) ? (object)DBNull.Value : nPI);

              dbCmd1.AddParameter("@Email", string.IsNullOrEmpty(email) ? (object)DBNull.Value : email);

              dbCmd1.AddParameter("@CrossStreet", string.IsNullOrEmpty(crossStreet) ? (object)DBNull.Value : crossStreet);

              dbCmd1.AddParameter("@LastChangedDate", LastModifiedDate);

              dbCmd1.AddParameter("@SpecialtyID", specialtyID);
              dbCmd1.AddParameter("@FileID", string.IsNullOrEmpty(fileID) ? (object)DBNull.Value : fileID);
              dbCmd1.AddParameter("@StateLicenseNumber", string.IsNullOrEmpty(stateLicenseNumber) ? (object)DBNull.Value : stateLicenseNumber);
              dbCmd1.AddParameter("@MedicareNumber", string.IsNullOrEmpty(medicareNumber) ? (object)DBNull.Value : medicareNumber);
              dbCmd1.AddParameter("@MedicaidNumber", string.IsNullOrEmpty(medicaidNumber) ? (object)DBNull.Value : medicaidNumber);
              dbCmd1.AddParameter("@PPONumber", string.IsNullOrEmpty(ppoNumber) ? (object)DBNull.Value : ppoNumber);
              dbCmd1.AddParameter("@PayerID", string.IsNullOrEmpty(payerID) ? (object)DBNull.Value : payerID);
              dbCmd1.AddParameter("@BINLocationNumber", string.IsNullOrEmpty(bINLocationNumber) ? (object)DBNull.Value : bINLocationNumber);
              dbCmd1.AddParameter("@DEANumber", string.IsNullOrEmpty(dEANumber) ? (object)DBNull.Value : dEANumber);
              dbCmd1.AddParameter("@HIN", string.IsNullOrEmpty(hIN) ? (object)DBNull.Value : hIN);
              dbCmd1.AddParameter("@SecondaryCoverage", string.IsNullOrEmpty(secondaryCoverage) ? (object)DBNull.Value : secondaryCoverage);
              dbCmd1.AddParameter("@NAICCode", string.IsNullOrEmpty(nAICCode) ? (object)DBNull.Value : nAICCode);
              dbCmd1.AddParameter("@PromotionNumber", string.IsNullOrEmpty(promotionNumber) ? (object)DBNull.Value : promotionNumber);
              dbCmd1.AddParameter("@SocialSecurity", string.IsNullOrEmpty(socialSecurity) ? (object)DBNull.Value : socialSecurity);
              dbCmd1.AddParameter("@PriorAuthorization", string.IsNullOrEmpty(priorAuthorization) ? (object)DBNull.Value : priorAuthorization);
              dbCmd1.AddParameter("@MutuallyDefined", string.IsNullOrEmpty(mutuallyDefined) ? (object)DBNull.Value : mutuallyDefined);
              dbCmd1.AddParameter("@ServiceLevelCodeXML", string.IsNullOrEmpty(ServiceLevel) ? (object)DBNull.Value : ServiceLevel);
              dbCmd1.AddParameter("@SpecialtyTypeXML", string.IsNullOrEmpty(specialtyType) ? (object)DBNull.Value : specialtyType);
              dbCmd1.AddParameter("@OrganizationID", string.IsNullOrEmpty(organizationID) ? (object)DBNull.Value : organizationID);
              dbCmd1.AddParameter("@ParentOrganizationID", string.IsNullOrEmpty(parentOrganizationID) ? (object)DBNull.Value : parentOrganizationID);
              dbCmd1.AddParameter("@DirectAddress", string.IsNullOrEmpty(directAddress) ? (object)DBNull.Value : directAddress);
              // The whole Pharmacy element is serialized and sent along with the extracted fields.
              dbCmd1.AddParameter("@DownloadXML", pharmacy.ToString());

              bool MailOrderEnabled = false;
              if (!string.IsNullOrEmpty(MailOrder))
              {
                int mErx = 0;
                // MailOrder is only ever "0" or "1", so this is true exactly when a MailOrder
                // specialty was found.
                if (Int32.TryParse(MailOrder, out mErx) && mErx > 0)
                {
                  MailOrderEnabled = true;
                }
              }
              dbCmd1.AddParameter("@MailOrderEnabled", MailOrderEnabled);

              bool IsFaxOnly = false;
              if (!string.IsNullOrEmpty(fPharmacy))
              {
                int fErx = 0;
                // Same conversion as above: true exactly when a FaxPharmacySurescripts specialty
                // was found.
                if (Int32.TryParse(fPharmacy, out fErx) && fErx > 0)
                {
                  IsFaxOnly = true;
                }
              }
              dbCmd1.AddParameter("@IsFaxOnly", IsFaxOnly);
              dbCmd1.AddParameter("@updateToLocalPharmacyList", updateToLocalPharmacyList);

              dbCmd1.Timeout = 3636;

              // This runs inside the per-pharmacy try, so a database error for one pharmacy is
              // recorded and the next pharmacy is still processed.
              oc.ExecuteNonQuery(dbCmd1);
            }
            catch (Exception ex)
            {
              // The separator is added only between entries, so the message has no leading
              // newline.
              if (!string.IsNullOrEmpty(m_sErrorMessage))
              {
                m_sErrorMessage += "\r\n";
              }
              // ncpdpID is still empty if the failure happened before the attribute was read.
              m_sErrorMessage += string.Format("Import pharmacy error NCPDPID=\"{0}\"\r\n{1}", ncpdpID, ex.ToString());
              m_ErrorType = ProcessingErrorType.ImportPharmacyError;
              continue;
            }
            finally
            {
              // Clears the per-iteration locals so none carry over to the next pharmacy.
              xItem = null;
              xElem = null;
              xItems = null;
            }
          }
        }
        finally
        {
          // Runs even when an exception escapes the loop setup, such as the phone-type lookup or
          // the XPath selection; that exception then propagates out of the method.
          pharmacies = null;
          eolPhoneType = null;
          fPhoneType = null;
        }

        // Saves only when the context reports tracked changes.
        if (oc.HasChanges)
        {
          oc.SaveChanges(true, 3636);
        }
      }

      // Returns true even when pharmacies failed or were skipped; failures show only through
      // ErrorType and getErrorMessage.
      return true;
    } // ProcessInboundMessage

    public string getErrorMessage()
    {
      // Empty when no error was recorded during processing.
      return m_sErrorMessage;
    } // getErrorMessage

    public string getRequestType()
    {
      // A fixed request-type code, independent of the message contents.
      return ("PRVBRD");
    } // getRequestType

    /// <summary>
    /// Starts as null from the constructor; this class only stores the value and hands it back.
    /// </summary>
    public IEntityObject eRxOutbound
    {
      get { return m_erxOutbound; }
      set { m_erxOutbound = value; }
    } // eRxOutbound

    #endregion // =========== Method ===========

    #region IDisposable Members

    /// <summary>
    /// Does not dispose _dbContext. ProcessInboundMessage must run before this, because it
    /// dereferences the parsed element.
    /// </summary>
    public void Dispose()
    {
      _pharmacyResponseElement = null;
      m_oFormat = null;
    }

    #endregion
  }
}
