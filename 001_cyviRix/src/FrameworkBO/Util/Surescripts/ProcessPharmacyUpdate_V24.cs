/*
 * Imports a pharmacy directory response into the master pharmacy table, with one stored-procedure
 * call for each Pharmacy element, and notes the work in that day's download job history.
 * ProcessInboundMessage selects the Pharmacy elements from the parsed response. For each one it
 * reads the attributes and parses the XML strings embedded in the phone, service-level and
 * specialty attributes. It builds GUIDs from the NCPDP ID, works out an active flag and calls
 * UpdateMasterPharmacy_V6R1. An error for one pharmacy is appended to the inherited error fields
 * and the loop goes on. The static UpdateDownloadPharmacyJobHistory overloads append a status
 * sentence to the JobInfo of the newest job history row started today for the pharmacy directory
 * download schedule.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using ApplicationServer.Interfaces;
using AppService.Caching;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Interfaces;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Database;
using Neo.Framework;

namespace FrameworkBO.Util.Surescripts
{
	/// <summary>
	/// _dbContext, _pharmacyResponseElement, m_oFormat, m_ErrorType and m_sErrorMessage are not
	/// declared here and are reached through ProcessPharmacyUpdate_V20.
	/// </summary>
	public class ProcessPharmacyUpdate_V24 : ProcessPharmacyUpdate_V20
	{
		public ProcessPharmacyUpdate_V24(IDBContext dbContext, string pharmacyResponse)
			: base(dbContext, pharmacyResponse)
		{
		}

		/// <summary>
		/// Version 24: adds more ServiceLevelCode data to the stored procedure and adds PartnerAccount.
		/// </summary>
		override public bool ProcessInboundMessage()
		{
			// The stored procedure runs directly through this context. The HasChanges check at the
			// end only covers entity changes tracked by this same context.
			using (ObjectContext objContext = _dbContext.GetObjectContext(this.GetType().ToString(), true))
			{
				// Stays true unless the nested Body path finds no pharmacies and the element
				// itself is a PharmacyResponse carrying the attribute.
				bool updateToLocalPharmacyList = true;
				ListPhoneTypeFactory oListPhoneTypeFactory = new ListPhoneTypeFactory(objContext);
				IEntityObjectList<ListPhoneType> aoPhoneType = oListPhoneTypeFactory.FindAllObjects();
				List<XElement> listOfPharmacies = _pharmacyResponseElement.XPathSelectElements("Body/PharmacyResponse/Pharmacy").OfType<XElement>().ToList();
				if (listOfPharmacies == null || listOfPharmacies.Count() <= 0)
				{
					//In version 10 of ElementaryMessage, Get Pharmacy is no longer allowed. The only way to GetPharmacy is by specifying an
					//empty LookupOData block, which will return all pharmacies. Occasionally, Surescripts will change the amount of pharmacies
					//on record by updating the PharmacyResponse tag to contain this attribute (updateToLocalPharmacyList) and indicating if 
					//the local pharmacy directory that is stored in MCM should be updated. If this is false, than we should ignore the
					//process of adding in new pharmacies or modifying existing datapath
					if (_pharmacyResponseElement.Name.LocalName.Equals("PharmacyResponse"))
					{
						updateToLocalPharmacyList = XUtil.GetAttributeValue(_pharmacyResponseElement, "updateToLocalPharmacyList", false);
					}
					// Fallback for when the element itself is the PharmacyResponse: its direct
					// Pharmacy children are read instead.
					listOfPharmacies = _pharmacyResponseElement.XPathSelectElements("Pharmacy").OfType<XElement>().ToList();
				}

				// Provide details on what was downloaded in MCM download Pharmacy panel details
				UpdateDownloadPharmacyJobHistory(_dbContext, listOfPharmacies.Count().ToString() + " pharmacies processed.");
				foreach (XElement entry in listOfPharmacies)
				{
					string ncpdpId = string.Empty;
					try
					{
						ncpdpId = XUtil.GetAttributeValue(entry, "NCPDPID", string.Empty);
						// Entries that fail this check are skipped without adding any error text.
						if (!DirectoryServiceUtil.IsNumeric(ncpdpId))
						{
							continue;
						}

						string organizationName = XUtil.GetAttributeValue(entry, "OrganizationName", string.Empty);
						string addressLine1 = XUtil.GetAttributeValue(entry, "AddressLine1", string.Empty);
						string addressLine2 = XUtil.GetAttributeValue(entry, "AddressLine2", string.Empty);
						string addressCity = XUtil.GetAttributeValue(entry, "City", string.Empty);
						string addressState = XUtil.GetAttributeValue(entry, "StateProvince", string.Empty);
						string addressPostalCode = XUtil.GetAttributeValue(entry, "PostalCode", string.Empty);
						string addressCountryCode = XUtil.GetAttributeValue(entry, "CountryCode", string.Empty);

						XElement phonesElement = null;
						List<XElement> lstTelephones = null;
						// The attribute may hold a whole <Phones> XML fragment. Only the
						// PhoneNumber of its first Phone is kept. A plain value that does not
						// start with "<Phones" leaves primaryTelephone empty.
						string primaryPhone = XUtil.GetAttributeValue(entry, "PrimaryTelephone", string.Empty);
						if (!string.IsNullOrEmpty(primaryPhone) && primaryPhone.StartsWith("<Phones"))
						{
							phonesElement = XElement.Parse(primaryPhone);
							lstTelephones = phonesElement.XPathSelectElements("Phone").ToList();
						}
						string primaryTelephone = string.Empty;
						if (lstTelephones != null && lstTelephones.Count() > 0)
						{
							primaryTelephone = XUtil.GetElementValue(lstTelephones.FirstOrDefault(), "PhoneNumber", string.Empty);
						}

						// Reset so a fax value without a <Phones> fragment cannot reuse the
						// primary phone list.
						lstTelephones = null;
						string faxPhone = XUtil.GetAttributeValue(entry, "Fax", string.Empty);
						if (!string.IsNullOrEmpty(faxPhone) && faxPhone.StartsWith("<Phones"))
						{
							phonesElement = XElement.Parse(faxPhone);
							lstTelephones = phonesElement.XPathSelectElements("Phone").ToList();
						}
						string fax = string.Empty;
						if (lstTelephones != null && lstTelephones.Count() > 0)
						{
							fax = XUtil.GetElementValue(lstTelephones.FirstOrDefault(), "PhoneNumber", string.Empty);
						}
						
						string email = XUtil.GetAttributeValue(entry, "ElectronicMail", string.Empty);

						// 
						// [xe2278]: 
						// 	"Availability at Pharmacy".
						// Xml: <Pharmacy ActiveStartTime="0001-01-01T08:00:00.0000000Z" ActiveEndTime="2099-12-31T08:00:00.0000000Z" />
						// Internal: Map "Available start" and "Available end" fields with the attributes.
						//
						DateTime activeStartTime = XUtil.GetAttributeValue(entry, "ActiveStartTime", DateTime.MinValue);
						// Missing times default to the widest range, so an absent window does not
						// on its own make the pharmacy inactive.
						DateTime activeEndTime = XUtil.GetAttributeValue(entry, "ActiveEndTime", DateTime.MaxValue);

						// Sums BitValue over every Service whose ePrescribe attribute is greater
						// than 0. For example, enabled services with BitValue 1 and 4 give 5.
						long serviceLevelCode = 0;
						string serviceLevel = XUtil.GetAttributeValue(entry, "ServiceLevel", string.Empty);
						if (!string.IsNullOrEmpty(serviceLevel))
						{
							var services = XElement.Parse(serviceLevel).XPathSelectElements("Service").ToList();
							for (int i = 0; i < services.Count(); i++)
							{
								var service = services.ElementAt(i);
								if (XUtil.HasAttribute(service, "ePrescribe") && XUtil.GetAttributeValue(service, "ePrescribe", 0) > 0)
								{
									try
									{
										// The cast and the addition run in a checked int context.
										// A total beyond the int range throws, and the error is
										// then recorded with the NCPDP ID. The sum reached so far
										// is kept, and the pharmacy is still written.
										serviceLevelCode = checked((int)serviceLevelCode + XUtil.GetAttributeValue(service, "BitValue", 0));
									}
									catch (OverflowException oe)
									{
										//
										// [xe2318]: Include NCPDP ID in error message.
										//
										DirectoryServiceUtil.FormatPharmacyDirectoryDownloadErrorMessage(ncpdpId,
										                                                                 service,
										                                                                 oe,
										                                                                 ref m_ErrorType,
										                                                                 ref m_sErrorMessage);
										// Leaves only the service loop. The rest of this pharmacy
										// is still processed and saved.
										break;
									}
								}
							}
						}

						string partnerAccount = XUtil.GetAttributeValue(entry, "PartnerAccount", string.Empty);
						string lastModifiedDate = XUtil.GetAttributeValue(entry, "LastModifiedDate", string.Empty);
						string crossStreet = XUtil.GetAttributeValue(entry, "CrossStreet", string.Empty);

						// 
						// D - Deleted
						//
						string recordChange = XUtil.GetAttributeValue(entry, "RecordChange", string.Empty);

						string npi = XUtil.GetAttributeValue(entry, "NPI", string.Empty);

						// Kept as "0"/"1" strings here and turned into booleans just before the
						// MailOrderEnabled and IsFaxOnly parameters are added. specialtyID is
						// never changed from 0.
						string isMailOrder = "0";
						string isFaxOnly = "0";
						long specialtyID = 0;
						// DirectorySpecialtyName holds XML. A Specialty child named MailOrder or
						// FaxPharmacySurescripts is enough to set the matching flag.
						string xmlSpecialty = XUtil.GetAttributeValue(entry, "DirectorySpecialtyName", string.Empty);
						if (!string.IsNullOrEmpty(xmlSpecialty))
						{
							XElement moSpecialty = XElement.Parse(xmlSpecialty);
							XElement specialty = moSpecialty.XPathSelectElement("Specialty[@Name=\"MailOrder\"]");
							if (specialty != null)
							{
								isMailOrder = "1";
							}
							specialty = moSpecialty.XPathSelectElement("Specialty[@Name=\"FaxPharmacySurescripts\"]");
							if (specialty != null)
							{
								isFaxOnly = "1";
							}
						}

						string stateLicenseNumber = XUtil.GetAttributeValue(entry, "StateLicenseNumber", string.Empty);
						string upIn = XUtil.GetAttributeValue(entry, "UPIN", string.Empty);
						string facilityId = XUtil.GetAttributeValue(entry, "FacilityID", string.Empty);
						string medicareNumber = XUtil.GetAttributeValue(entry, "MedicareNumber", string.Empty);
						string medicaidNumber = XUtil.GetAttributeValue(entry, "MedicaidNumber", string.Empty);
						string payerId = XUtil.GetAttributeValue(entry, "PayerID", string.Empty);
						string deaNumber = XUtil.GetAttributeValue(entry, "DEANumber", string.Empty);
						string hin = XUtil.GetAttributeValue(entry, "HIN", string.Empty);
						string mutuallyDefined = XUtil.GetAttributeValue(entry, "MutuallyDefined", string.Empty);
						string directAddress = XUtil.GetAttributeValue(entry, "DirectAddress", string.Empty);
						string organizationId = XUtil.GetAttributeValue(entry, "OrganizationID", string.Empty);
						string parentOrganizationId = XUtil.GetAttributeValue(entry, "ParentOrganizationID", string.Empty);

						//format of guid = '00000000-0000-0000-0001-000003840000'
						int iNcpdpPaddingCount = 12 - ncpdpId.Length;
						// The GUID ends in the NCPDP ID preceded by the padding for 12 minus its
						// length. The leading 1, 2 or 3 in the related GUIDs below tells apart the
						// address, phone and fax keys of the same pharmacy.
						Guid masterPharmacyUid = new Guid("00000000-0000-0000-0001-" + m_oFormat.GetZeroPad(iNcpdpPaddingCount) + ncpdpId);
						// Despite its name, this key exists only when AddressLine1 is present, and
						// it is what decides whether the address XML is built.
						Guid? phoneWorkUid = !string.IsNullOrEmpty(addressLine1) ? new Guid("10000000-0000-0000-0001-" + m_oFormat.GetZeroPad(iNcpdpPaddingCount) + ncpdpId) : (Guid?)null;
						Guid? phonePrimaryUid = !string.IsNullOrEmpty(primaryTelephone) ?
							new Guid("20000000-0000-0000-0001-" + m_oFormat.GetZeroPad(iNcpdpPaddingCount) + ncpdpId) : (Guid?)null;
						Guid? phoneFaxUid = !string.IsNullOrEmpty(fax) ?
							new Guid("30000000-0000-0000-0001-" + m_oFormat.GetZeroPad(iNcpdpPaddingCount) + ncpdpId) : (Guid?)null;

						// Active requires three things: bit 1 set in serviceLevelCode, the current
						// UTC time inside the start/end window, and RecordChange not equal to "D".
						// For example, a code of 5 can be active, while 4 is always inactive.
						bool inactive = true;
						//
						// [xe2278]: It's possible to have an out of range value. Therefore
						//	declare a long instead of ints.
						//
						if ((serviceLevelCode & 1) == 1 && activeStartTime.Ticks <= DateTime.Now.ToUniversalTime().Ticks && activeEndTime.Ticks >= DateTime.Now.ToUniversalTime().Ticks)
						{
							if (string.IsNullOrEmpty(recordChange) || !recordChange.Equals("D", StringComparison.OrdinalIgnoreCase))
							{
								inactive = false;
							}
						}

						if (string.IsNullOrEmpty(lastModifiedDate))
						{
							// The fallback is the current UTC time, formatted by DateTime.ToString
							// in the current culture.
							lastModifiedDate = DateTime.UtcNow.ToString();
						}

						string xmlAddress = string.Empty;
						if (phoneWorkUid != null)
						{
							//format: <address><line1/><line2/><city/><state/><zipcode/><addressunknown/></address>						
							xmlAddress = eRxMessageXML.AddressToXml(addressLine1, addressLine2, addressCity, addressState, addressPostalCode);
						}

						string xmlPhone = string.Empty;
						if (phonePrimaryUid != null)
						{
							// pt.Name is read directly, so a missing work phone type throws and is
							// reported through this pharmacy's catch block.
							ListPhoneType pt = oListPhoneTypeFactory.FindObject(SystemGuid.PhoneType_Work);
							//format: <phonenumber uid=\"\"\>(XXX)XXX-XXXX</phonenumber><phonetype code=\"\">name</phonetype><phoneext></phoneext>
							xmlPhone = eRxMessageXML.PhoneToXml(primaryTelephone, pt.Name, pt.PhoneTypeUid);
						}

						string xmlFax = string.Empty;
						if (phoneFaxUid != null)
						{
							ListPhoneType pt = oListPhoneTypeFactory.FindObject(SystemGuid.PhoneType_Fax);
							//format: <phonenumber uid=\"\"\>(XXX)XXX-XXXX</phonenumber><phonetype code=\"\">name</phonetype><phoneext></phoneext>
							xmlFax = eRxMessageXML.PhoneToXml(fax, pt.Name, pt.PhoneTypeUid);
						}

						// Empty optional strings are sent as DBNull. partnerAccount is sent even
						// when empty. The raw Pharmacy element goes in as DownloadXML.
						var spCommand = new DbObjectContextCommand("UpdateMasterPharmacy_V6R1");
						spCommand.CommandType = CommandType.StoredProcedure;
						spCommand.AddParameter("@masterPharmacyUid", masterPharmacyUid);
						spCommand.AddParameter("@pharmacyName", string.IsNullOrEmpty(organizationName) ? DBNull.Value : organizationName as object);
						spCommand.AddParameter("@address", string.IsNullOrEmpty(xmlAddress) ? DBNull.Value : xmlAddress as object);
						spCommand.AddParameter("@phone", string.IsNullOrEmpty(xmlPhone) ? DBNull.Value : xmlPhone as object);
						spCommand.AddParameter("@fax", string.IsNullOrEmpty(xmlFax) ? DBNull.Value : xmlFax as object);
						spCommand.AddParameter("@phoneOther", DBNull.Value);
						spCommand.AddParameter("@pharmacyClearinghouseUid", SystemGuid.PharmacyClearinghouseSureScriptsUid);
						spCommand.AddParameter("@NCPDPID", ncpdpId);
						spCommand.AddParameter("@inactive", inactive);
						spCommand.AddParameter("@serviceLevelCode", serviceLevelCode);
						spCommand.AddParameter("@partnerAccount", partnerAccount);
						spCommand.AddParameter("@NPI", string.IsNullOrEmpty(npi) ? DBNull.Value : npi as object);
						spCommand.AddParameter("@Email", string.IsNullOrEmpty(email) ? DBNull.Value : email as object);
						spCommand.AddParameter("@CrossStreet", string.IsNullOrEmpty(crossStreet) ? DBNull.Value : crossStreet as object);
						spCommand.AddParameter("@LastChangedDate", lastModifiedDate);
						spCommand.AddParameter("@SpecialtyID", specialtyID);
						spCommand.AddParameter("@FileID", DBNull.Value);
						spCommand.AddParameter("@StateLicenseNumber", string.IsNullOrEmpty(stateLicenseNumber) ? DBNull.Value : stateLicenseNumber as object);
						spCommand.AddParameter("@MedicareNumber", string.IsNullOrEmpty(medicareNumber) ? DBNull.Value : medicareNumber as object);
						spCommand.AddParameter("@MedicaidNumber", string.IsNullOrEmpty(medicaidNumber) ? DBNull.Value : medicaidNumber as object);
						spCommand.AddParameter("@PPONumber", DBNull.Value);
						spCommand.AddParameter("@PayerID", string.IsNullOrEmpty(payerId) ? DBNull.Value : payerId as object);
						spCommand.AddParameter("@BINLocationNumber", DBNull.Value);
						spCommand.AddParameter("@DEANumber", string.IsNullOrEmpty(deaNumber) ? DBNull.Value : deaNumber as object);
						spCommand.AddParameter("@HIN", string.IsNullOrEmpty(hin) ? DBNull.Value : hin as object);
						spCommand.AddParameter("@SecondaryCoverage", DBNull.Value);
						spCommand.AddParameter("@NAICCode", DBNull.Value);
						spCommand.AddParameter("@PromotionNumber", DBNull.Value);
						spCommand.AddParameter("@SocialSecurity", DBNull.Value);
						spCommand.AddParameter("@PriorAuthorization", DBNull.Value);
						spCommand.AddParameter("@MutuallyDefined", string.IsNullOrEmpty(mutuallyDefined) ? DBNull.Value : mutuallyDefined as object);
						spCommand.AddParameter("@ServiceLevelCodeXML", string.IsNullOrEmpty(serviceLevel) ? DBNull.Value : serviceLevel as object);
						spCommand.AddParameter("@SpecialtyTypeXML", string.IsNullOrEmpty(xmlSpecialty) ? DBNull.Value : xmlSpecialty as object);
						spCommand.AddParameter("@OrganizationID", string.IsNullOrEmpty(organizationId) ? DBNull.Value : organizationId as object);
						spCommand.AddParameter("@ParentOrganizationID", string.IsNullOrEmpty(parentOrganizationId) ? DBNull.Value : parentOrganizationId as object);
						spCommand.AddParameter("@DirectAddress", string.IsNullOrEmpty(directAddress) ? DBNull.Value : directAddress as object);
						spCommand.AddParameter("@DownloadXML", entry.ToString());

						bool isMailOrderEnabled = false;
						if (!string.IsNullOrEmpty(isMailOrder))
						{
							int iValue = 0;
							if (int.TryParse(isMailOrder, out iValue))
							{
								if (iValue > 0)
								{
									isMailOrderEnabled = true;
								}
							}
						}
						spCommand.AddParameter("@MailOrderEnabled", isMailOrderEnabled);

						bool isFaxOnlyEnabled = false;
						if (!string.IsNullOrEmpty(isFaxOnly))
						{
							int iValue = 0;
							if (int.TryParse(isFaxOnly, out iValue))
							{
								if (iValue > 0)
								{
									isFaxOnlyEnabled = true;
								}
							}
						}
						spCommand.AddParameter("@IsFaxOnly", isFaxOnlyEnabled);
						// The flag is only passed through. Every pharmacy is still sent to the
						// procedure either way.
						spCommand.AddParameter("@updateToLocalPharmacyList", updateToLocalPharmacyList);
						spCommand.Timeout = 3636;
						objContext.ExecuteNonQuery(spCommand);
					}
					catch (Exception ex)
					{
						// Messages build up one after another, separated by a line break. Each
						// gives the NCPDP ID and the full exception text, and the loop moves on to
						// the next pharmacy.
						if (!string.IsNullOrEmpty(m_sErrorMessage))
						{
							m_sErrorMessage += "\r\n";
						}
						m_sErrorMessage += string.Format("Import pharmacy error NCPDPID=\"{0}\"\r\n{1}", ncpdpId, ex.ToString());
						m_ErrorType = ProcessingErrorType.Application;
					}
				}

				// Rows written by the stored procedure have already been executed; this only
				// flushes changes tracked in the context.
				if (objContext.HasChanges)
				{
					objContext.SaveChanges(true, 3636);
				}
			}

			// True is returned even after per-pharmacy errors, so callers have to inspect
			// m_sErrorMessage and m_ErrorType.
			return true;
		}

		#region Helper functions
		/// <summary>
		/// Updates the history for downloading Pharmacies from Surescripts into MCM
		/// </summary>
		public static void UpdateDownloadPharmacyJobHistory(IDBContext dbContext, eRxPRVBRDOutbound ob)
		{
			// Null outbound messages, and messages that are neither pharmacy list nor pharmacy
			// update types, are ignored. Otherwise SendResponse becomes the status text.
			if (ob == null)
				return;

			// Only update job history for pharmacy rquests
			if (ob.eRxMessageTypeUid != SystemGuid.eRxMessageType_pharmacy_list
				&& ob.eRxMessageTypeUid != SystemGuid.eRxMessageType_pharmacy_update)
				return;

			UpdateDownloadPharmacyJobHistory(dbContext, ob.SendResponse);
		}

		/// <summary>
		/// Updates the history for downloading Pharmacies from Surescripts into MCM.
		/// </summary>
		public static void UpdateDownloadPharmacyJobHistory(IDBContext dbContext, string status)
		{
			// Does nothing without a context or a status, so callers may pass empty text.
			if (dbContext == null)
				return;

			if (string.IsNullOrEmpty(status))
				return;

			// Uses its own context and save, separate from any import context that is open at the
			// time.
			using (var objContext = dbContext.GetObjectContext("UpdateDownloadPharmacyJobHistory", true))
			{
				// Matches rows for the directory download schedule started at or after local
				// midnight today. The sort and the fetch limit of 1 pick the newest such row. When
				// there is none, nothing is written.
				DynamicQualifier Q = new DynamicQualifier();
				Q.AppendCondition("JobScheduleUid", DynamicQualifier.ComparisonType.Equals, SystemGuid.JobScheduleeRxServiceDownloadPharmacyDirectoryUID);
				Q.AppendCondition("DateStarted", DynamicQualifier.ComparisonType.GreaterThanOrEqual, DateTime.Now.Date);

				JobHistoryFactory factory = new JobHistoryFactory(objContext);
				FetchSpecification fs = new FetchSpecification(factory.EntityMap);
				fs.FetchLimit = 1;
				fs.Qualifier = Q.Qualifer;
				fs.SortOrderings = new PropertyComparer[1] { new PropertyComparer("DateStarted", SortDirection.Descending) };

				JobHistory jobHistory = factory.FindFirst(fs);
				if (jobHistory == null)
					return;

				string txt = (jobHistory.JobInfo ?? "").Trim();
				// A separator of ".  " is added unless the text is empty or already ends in "." or
				// "!". For example, "Started" becomes "Started.  120 pharmacies processed.", while
				// empty JobInfo becomes "  120 pharmacies processed."
				jobHistory.JobInfo = txt + ((txt.Length > 0 && !txt.EndsWith(".") && !txt.EndsWith("!")) ? ".  " : "  ") + status;

				objContext.SaveChanges();
			}
		}
		#endregion Helper functions
	}
}
