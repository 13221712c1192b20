/*
 * Builds display text for a visit document: the addendum and cancellation history of observation
 * orders and procedures, the cosigner's signature and approval status, and phone lists for a
 * patient's providers and corporations. The two FormatAddendumHistory overloads walk each item and
 * pass every text fragment through FormatAddendumNotesString. That method indents each fragment
 * with tableSeparator, wraps it in <italic> tags and ends it with newlineInXml.
 * FormatProviderPhones keeps only relationships active at generateAsOf (or now) and gathers the
 * providers and corporations that have a phone of the requested type. It then writes them as one
 * element through the GetPhoneNumbers and BuildPhonesString overloads. All of this relies on class
 * fields such as newlineInXml, tableSeparator, cosigners, _fieldName and generateAsOf.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.IO;
using System.ServiceModel;
using FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using Neo;
using Neo.Core;
using Neo.Database;
using SendGrid.Helpers.Mail;
using PatientClinicalReferral = cyviRix.Prm.BusinessObject.PatientClinicalReferral;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
	public partial class VisitContentSource : ContentSourceBase
	{
		/// <summary>
		/// A null or empty list returns "". A deleted order writes its vitals in UI order, then its
		/// appended header and history if IsAddendum, then its Notes split into stripped text and
		/// delete marker, then its deleted text. A non-deleted addendum writes its vitals, its
		/// appended header and history when AddendumNotes has text, and then its Notes split into
		/// addendum string and final notes. Orders that are neither deleted nor addenda add
		/// nothing.
		/// </summary>
		private string FormatAddendumHistory(IEntityObjectList<ObservationOrder> orb)
		{
			StringBuilder addendumNotes = new StringBuilder();
			if (orb == null || orb.Count == 0)
				return addendumNotes.ToString();
			string noteText = string.Empty;
			string finalNotes = string.Empty;
			for (int i = 0; i < orb.Count; i++)
			{
				IEntityObject eo = orb[i];
				if ((bool)eo.GetProperty("IsDelete"))
				{
					// 1st. Vitals
					var vitals = ExtractVitals((ObservationOrder)eo, "Vitals", "");
					// Sorting is done only when there are vitals; an empty list goes straight to
					// the loop, which then writes nothing.
					if (vitals.Count > 0) {
						vitals = SortVitalsBasedOnUIOrder(vitals);
					}
					foreach(var vital in vitals)
					{
						// Vitals go one tab in (useTwoTabs false), so they stand above the note
						// lines, which are written two tabs in.
						FormatAddendumNotesString(vital, null, false, addendumNotes);
					}
					// 2nd. Addendum by text
					if ((bool)eo.GetProperty("IsAddendum"))
					{
						// First. Appended string
						FormatAddendumNotesString(ExtractAddendumAppendedText(eo),null, true, addendumNotes);
						// Second. Addendum Notes
						addendumNotes.Append(ExtractAddendumNotesHistoryText(eo));
					}
					// When Cancel Before Question still consider as Addendumm/
					// Not correct but for display purpose only.
					if (!eo.IsDBNullValue("Notes"))
					{
						// Notes is written as two parts, the text with the delete marker removed
						// and then the marker text itself; either part is skipped when it extracts
						// as empty.
						string cancelededNote = (string) eo.GetProperty("Notes");
						FormatAddendumNotesString(StripDeleteString(cancelededNote), null, true, addendumNotes); // Stripped Original Note	
						FormatAddendumNotesString(ExtractDeleteString(cancelededNote), null, true, addendumNotes);	// Cancellation String Note (before)
					}
					// Written whether or not Notes exists; an empty result adds nothing because
					// FormatAddendumNotesString ignores empty input.
					FormatAddendumNotesString(ExtractAddendumDeletedText(eo), null, true, addendumNotes); // No Cancellation from Notes (after)
				}
				else if ((bool)eo.GetProperty("IsAddendum"))
				{
					// 1st. Vitals
					var vitals = ExtractVitals((ObservationOrder)eo, "Vitals", "");
					if (vitals.Count > 0) {
						vitals = SortVitalsBasedOnUIOrder(vitals);
					}
					foreach(var vital in vitals)
					{
						FormatAddendumNotesString(vital, null, false, addendumNotes);
					}
					
					// 2nd. Addendum by text
					if (!eo.IsDBNullValue("AddendumNotes") && eo.GetProperty("AddendumNotes").ToString().Length > 0)
					{
						// First. Appended string
						FormatAddendumNotesString(ExtractAddendumAppendedText(eo),null, true, addendumNotes);
						// Second. Addendum Notes
						addendumNotes.Append(ExtractAddendumNotesHistoryText(eo));
					} 
					// Fourth. Final Notes
					if (!eo.IsDBNullValue("Notes"))
					{
						// A null Notes value or a null string becomes "", and surrounding
						// whitespace is trimmed before the length check.
						noteText = (eo.GetProperty("Notes"))?.ToString()?.Trim() ?? string.Empty;
						if (noteText.Length > 0)
						{
							// The addendum part of the notes is written first, then the remainder
							// under the "Final Notes:  " title; a note with no addendum part gives
							// only the Final Notes line.
							finalNotes = StripAddendumString(noteText);
							string addendumStr = ExtractAddendumString(noteText);
							if (addendumStr.Length > 0)
								FormatAddendumNotesString(addendumStr, null, true, addendumNotes);	// Addendum String Note (current)
							if (finalNotes.Length > 0)
								FormatAddendumNotesString(finalNotes, "Final Notes:  ", true, addendumNotes); // No Addendum from Notes (current)
						}
					}
				}
			}
			// The closing newline is added only when something was written, so an empty history
			// stays "".
			if (addendumNotes.Length > 0)
				addendumNotes.Append(newlineInXml);
			return addendumNotes.ToString();
		}
		
		/// <summary>
		/// Same flow as the ObservationOrder overload, but each deleted or addendum procedure
		/// starts with a "Name:" line instead of vitals and uses typed properties where they exist.
		/// </summary>
		private string FormatAddendumHistory(IEntityObjectList<VisitProcedure> procedures)
		{
			StringBuilder addendumNotes = new StringBuilder();
			if (procedures == null || procedures.Count == 0)
				return addendumNotes.ToString();
			string name = string.Empty;
			string noteText = string.Empty;
			string finalNotes = string.Empty;
			for (int i = 0; i < procedures.Count; i++)
			{
				VisitProcedure procedure = procedures[i];
				name = procedure.Name;
				if (procedure.IsDelete)
				{
					// The name header is written even when no note lines follow it.
					FormatAddendumNotesString(name + ":", null, false, addendumNotes);	// Name
					if (procedure.IsAddendum)
					{
						// First. Appended string
						FormatAddendumNotesString(ExtractAddendumAppendedText(procedure),null, true, addendumNotes);
						// Second. Addendum Notes
						addendumNotes.Append(ExtractAddendumNotesHistoryText(procedure));
					}
					// When Cancel Before Question still consider as Addendumm/
					// Not correct but for display purpose only.
					if (!procedure.IsDBNullValue("Notes"))
					{
						string cancelededNote = procedure.Notes;
						FormatAddendumNotesString(StripDeleteString(cancelededNote), null, true, addendumNotes); // Stripped Original Note	
						FormatAddendumNotesString(ExtractDeleteString(cancelededNote), null, true, addendumNotes);	// Cancellation String Note (before)
					}
					FormatAddendumNotesString(ExtractAddendumDeletedText(procedure), null, true, addendumNotes); // No Cancellation from Notes (after)
				}
				else if (procedure.IsAddendum)
				{
					FormatAddendumNotesString(name + ":", null, false, addendumNotes);	// Name
					// 2nd. Addendum by text
					if (!procedure.IsDBNullValue("AddendumNotes") && procedure.GetProperty("AddendumNotes").ToString().Length > 0)
					{
						// First. Appended string
						FormatAddendumNotesString(ExtractAddendumAppendedText(procedure),null, true, addendumNotes);
						// Second. Addendum Notes
						addendumNotes.Append(ExtractAddendumNotesHistoryText(procedure));
					}
					// Fourth. Final Notes
					if (!procedure.IsDBNullValue("Notes"))
					{
						noteText = (procedure.Notes?.Trim() ?? string.Empty);
						if (noteText.Length > 0)
						{
							finalNotes = StripAddendumString(noteText);
							string addendumStr = ExtractAddendumString(noteText);
							if (addendumStr.Length > 0)
								FormatAddendumNotesString(addendumStr, null, true, addendumNotes);	// Addendum String Note (current)
							if (finalNotes.Length > 0)
								FormatAddendumNotesString(finalNotes, "Final Notes:  ", true, addendumNotes); // No Addendum from Notes (current)
						}
					}
				}
			}
			if (addendumNotes.Length > 0)
				addendumNotes.Append(newlineInXml);
			return addendumNotes.ToString();
		}

		/// <summary>
		/// Returns without writing anything on null or empty input, which lets callers pass
		/// extraction results unchecked. Example: input "x", title "Final Notes:  " and useTwoTabs
		/// true give tableSeparator, tableSeparator, Final Notes:  &lt;italic&gt;x&lt;/italic&gt;,
		/// then newlineInXml.
		/// </summary>
		private void FormatAddendumNotesString(string input, string title, bool useTwoTabs, StringBuilder output)
		{
			if (input == null || input.Length == 0)
				return;
			output.Append(tableSeparator);
			if (useTwoTabs)
				output.Append(tableSeparator);
			if (title != null && title.Length > 0)
				output.Append(title);
			output.Append("<italic>" + input + "</italic>");
			output.Append(newlineInXml);
		}

		/// <summary>
		/// Reads only cosigners[0]. When it is approved and has a signature with a non-empty uid
		/// and bytes, a signature element is written, followed by an "Approved by" status with the
		/// modification time. Otherwise a "Waiting Approval by" status is written. The caller's
		/// attributes list is reused as alternating name and value entries.
		/// </summary>
		private void FormatCosignFields(List<string> attributes)
		{
			StringBuilder name = new StringBuilder();
			Person person;
			VisitCoSign cosigner = cosigners[0];

			if (cosigner.IsApproved == VisitCoSign.IsApproveds.Approved)
			{
				ProviderSignature signature = cosigner.CosignSignature;
				if(signature != null && signature.ProviderSignatureUid != Guid.Empty && signature.Signature != null)
				{
					// Clearing drops any attributes left by an earlier element, so only these
					// name/value pairs reach FormatElement.
					attributes.Clear();
					attributes.Add("ProviderName");
					attributes.Add(cosigner.Cosign.FullName);
					attributes.Add("Uid");
					attributes.Add(signature.ProviderSignatureUid.ToString());
					attributes.Add("Encoded");
					attributes.Add("true");
					attributes.Add("Format");
					if (signature.IsImage)
					{
						attributes.Add("bitmap");
					}
					else
					{
						attributes.Add("ink");
					}
					attributes.Add("version");
					attributes.Add("1.0");
					attributes.Add("Length");
					// Length is the byte count of the raw signature, not the length of the Base64
					// text written as the element value.
					attributes.Add((signature.Signature.Length).ToString());
					FormatElement(VisitContentSource.FieldNames.VisitCosignSignature.ToString(),
						Convert.ToBase64String(signature.Signature), attributes);
				}

				// The name is built as "First Middle Last Suffix, Prefix", with empty parts
				// skipped. Example: Ann, no middle name, Lee, suffix MD and no prefix give "Ann
				// Lee MD".
				name.Length = 0;
				person = cosigner.Cosign;
				if (person.FirstName != null && person.FirstName.Length > 0)
				{
					name.Append(person.FirstName);
				}
				if (person.MiddleName != null && person.MiddleName.Length > 0)
				{
					name.Append(" " + person.MiddleName);
				}
				name.Append(" " + person.LastName);
				if (person.Suffix != null && person.Suffix.Length > 0)
				{
					name.Append(" " + person.Suffix);
				}
				if (person.Prefix != null && person.Prefix.Length > 0)
				{
					name.Append(", " + person.Prefix);
				}

				// The cosign record's LastModifiedDate, formatted with dateFormatNumbersTime, is
				// shown as the approval time.
				FormatElement(VisitContentSource.FieldNames.VisitCosignStatus.ToString(),
						"Approved by: " + name.ToString() + " on " + cosigner.LastModifiedDate.ToString(dateFormatNumbersTime));
			}
			else
			{
				name.Length = 0;
				person = cosigner.Cosign;
				// Unlike the approved branch, FirstName is appended without a check; a null string
				// appends nothing to a StringBuilder.
				name.Append(person.FirstName);
				if (person.MiddleName != null && person.MiddleName.Length > 0)
				{
					name.Append(" " + person.MiddleName);
				}
				name.Append(" " + person.LastName);
				if (person.Suffix != null && person.Suffix.Length > 0)
				{
					name.Append(" " + person.Suffix);
				}
				if (person.Prefix != null && person.Prefix.Length > 0)
				{
					name.Append(", " + person.Prefix);
				}

				// The waiting status carries no date, and no signature element is written in this
				// branch.
				FormatElement(VisitContentSource.FieldNames.VisitCosignStatus.ToString(),
						"Waiting Approval by: " + name.ToString());
			}
		}

		private void FormatProviderPhones(List<PatientProviderRelationship> relationships, string fieldName, string phoneType, bool includeRelationshipName)
		{
			// A null list skips this return (null == 0 is false), but validRelationships is then
			// null and nothing is written, so null and empty behave alike.
			if (relationships?.Count == 0)
			{
				return;
			}

			List<Tuple<Provider, string>> providersWithPhoneNumbers = new List<Tuple<Provider, string>>();
			List<Tuple<Corporation, string>> corporationsWithPhoneNumbers = new List<Tuple<Corporation, string>>();

			// A generateAsOf equal to DateTime.MinValue counts as unset, and the current time is
			// used instead.
			DateTime activeDateTime = generateAsOf > DateTime.MinValue ? generateAsOf : DateTime.Now;
			// Keeps relationships that have a provider or a medical services provider uid and
			// whose care type window contains activeDateTime. A MinValue start or end counts as an
			// open bound, so a relationship with both bounds at MinValue is always active.
			var validRelationships = relationships?.Where(delegate(PatientProviderRelationship ppr)
			{
				if (ppr.ProviderUid != Guid.Empty || ppr.MedicalServicesProviderUid != Guid.Empty)
				{
					return (ppr.CareTypeActiveFrom.DateTime == DateTime.MinValue || ppr.CareTypeActiveFrom.DateTime <= activeDateTime)
						&& (ppr.CareTypeActiveUntil.DateTime == DateTime.MinValue || ppr.CareTypeActiveUntil.DateTime >= activeDateTime); 
				}
				return false;
			}).ToList();

			if (validRelationships?.Count > 0)
			{
				// A relationship with both uids set falls into both lists, so its provider and its
				// corporation can each be listed.
				IEnumerable<PatientProviderRelationship> proRelationships = validRelationships.Where(ppr => ppr.ProviderUid != Guid.Empty);
				IEnumerable<PatientProviderRelationship> mspRelationships = validRelationships.Where(ppr => ppr.MedicalServicesProviderUid != Guid.Empty);

				if (proRelationships.Count() > 0)
				{
					// Providers are made distinct and ordered by display name. The care type shown
					// comes from the first relationship whose ProviderUid matches the provider's
					// PersonUid.
					proRelationships.Select(pro => pro.Provider).Distinct().OrderBy(pro => pro.Person.FullDisplayName).ToList()
					.ForEach(delegate (Provider provider)
					{
						List<string> phoneNumbers = GetPhoneNumbers(provider.Person, phoneType);

						if (phoneNumbers?.Count > 0)
						{
							PatientProviderRelationship proRel = proRelationships.First(pro => pro.ProviderUid == provider.PersonUid);
							providersWithPhoneNumbers.Add(Tuple.Create(provider, proRel.ProviderCareType.Name));
						}
					});
				}

				if (mspRelationships.Count() > 0)
				{
					// Corporations are ordered by name and then made distinct; Distinct keeps
					// first occurrences, so the name order survives.
					mspRelationships.Select(msp => msp.MedicalServicesProvider.Corporation).OrderBy(msp => msp.Name).Distinct().ToList()
					.ForEach(delegate (Corporation corporation)
					{
						List<string> phoneNumbers = GetPhoneNumbers(corporation, phoneType);

						if (phoneNumbers?.Count > 0)
						{
							PatientProviderRelationship mspRel = mspRelationships.First(msp => msp.MedicalServicesProviderUid == corporation.CorporationUid);
							corporationsWithPhoneNumbers.Add(Tuple.Create(corporation, mspRel.ProviderCareType.Name));
						}
					});
				}
			}

			int numProvidersWithPhones = providersWithPhoneNumbers.Count + corporationsWithPhoneNumbers.Count;
			if (numProvidersWithPhones > 0)
			{
				string phoneNumbers = "";
				// With exactly one entry, only its phones and optional care type are written,
				// without the person or corporation name.
				if (numProvidersWithPhones == 1)
				{
					List<string> phones = new List<string>();
					if (providersWithPhoneNumbers.Count > 0)
					{
						Tuple<Provider, string> provTuple = providersWithPhoneNumbers.First();
						string careTypeName = includeRelationshipName ? provTuple.Item2 : "";
						phoneNumbers = BuildPhonesString(provTuple.Item1.Person, phoneType, careTypeName, false);
					}
					else
					{
						Tuple<Corporation, string> corpTuple = corporationsWithPhoneNumbers.First();
						string careTypeName = includeRelationshipName ? corpTuple.Item2 : "";
						phoneNumbers = BuildPhonesString(corpTuple.Item1, phoneType, careTypeName, false);
					}
				}
				else
				{
					// With several entries, each carries its name, and every entry is followed by
					// newlineInXml so entries sit on separate lines.
					providersWithPhoneNumbers.ForEach(delegate (Tuple<Provider, string> providerRel)
					{
						string careTypeName = includeRelationshipName ? providerRel.Item2 : "";
						phoneNumbers += BuildPhonesString(providerRel.Item1.Person, phoneType, careTypeName, true) + newlineInXml;
					});
					corporationsWithPhoneNumbers.ForEach(delegate (Tuple<Corporation, string> corpRel)
					{
						string careTypeName = includeRelationshipName ? corpRel.Item2 : "";
						phoneNumbers += BuildPhonesString(corpRel.Item1, phoneType, careTypeName, true) + newlineInXml;
					});
					// Drops the final separator. Example: entries A and B give A, newline, B,
					// newline, and then A, newline, B after the cut.
					phoneNumbers = phoneNumbers.Substring(0, phoneNumbers.Length - newlineInXml.Length);
				}
				FormatElementNoPrefix(fieldName, phoneNumbers);
			}
		}
		/// <summary>
		/// Checks the four phone slots in order Phone1 to Phone4; null slots are skipped by the
		/// List overload.
		/// </summary>
		private static List<string> GetPhoneNumbers(Person person, string phoneType)
		{
			List<Phone> phones = new List<Phone>() { person.Phone1, person.Phone2, person.Phone3, person.Phone4 };
			return GetPhoneNumbers(phones, phoneType);
		}
		private static List<string> GetPhoneNumbers(Corporation corporation, string phoneType)
		{
			List<Phone> phones = new List<Phone>() { corporation.Phone1, corporation.Phone2, corporation.Phone3, corporation.Phone4 };
			return GetPhoneNumbers(phones, phoneType);
		}
		private static List<string> GetPhoneNumbers(List<Phone> phones, string phoneType)
		{
			List<string> phoneNumbers = new List<string>();
			// PhoneType is matched case-insensitively; phones or types that are null are skipped,
			// and duplicate numbers are kept in slot order.
			phones.ForEach(phone => { if (phone?.PhoneType?.Equals(phoneType, StringComparison.OrdinalIgnoreCase) == true) phoneNumbers.Add(phone.PhoneNumber); });
			return phoneNumbers;
		}
		private static string BuildPhonesString(Person person, string phoneType, string provCareTypeName, bool includePersonName)
		{
			List<string> phones = GetPhoneNumbers(person, phoneType);
			string name = includePersonName ? person.FullDisplayName : "";
			return BuildPhonesString(phones, name, provCareTypeName);
		}
		private static string BuildPhonesString(Corporation corporation, string phoneType, string provCareTypeName, bool includeCorpName)
		{
			List<string> phones = GetPhoneNumbers(corporation, phoneType);
			string name = includeCorpName ? corporation.Name : "";
			return  BuildPhonesString(phones, name, provCareTypeName);
		}
		/// <summary>
		/// Every phone is followed by a suffix holding the care type and/or name plus
		/// &lt;newline/&gt;, and then the last newlineInXml.Length characters are cut. Example:
		/// phones P1 and P2 with care type C and name N join to P1 (C - N)&lt;newline/&gt;P2 (C -
		/// N)&lt;newline/&gt; before that cut.
		/// </summary>
		private static string BuildPhonesString(List<string> phones, string entityName, string provCareTypeName)
		{
			string fullPhones = "";
			if (!string.IsNullOrEmpty(provCareTypeName))
			{
				if (!string.IsNullOrEmpty(entityName))
				{
					string entityString = " (" + provCareTypeName + " - " + entityName + ")<newline/>";
					fullPhones = string.Join(entityString, phones) + entityString;
				}
				else
				{
					string entityString = " (" + provCareTypeName + ")<newline/>";
					fullPhones = string.Join(entityString, phones) + entityString;
				}
				fullPhones = fullPhones.Substring(0, fullPhones.Length - newlineInXml.Length);
			}
			else if (!string.IsNullOrEmpty(entityName))
			{
				string entityString = " (" + entityName + ")<newline/>";
				fullPhones = string.Join(entityString, phones) + entityString;
				fullPhones = fullPhones.Substring(0, fullPhones.Length - newlineInXml.Length);
			}
			else
			{
				// With neither care type nor name, the phones are joined by newlineInXml with no
				// suffix and no trailing separator.
				fullPhones = string.Join(newlineInXml, phones);
			}
			return fullPhones;
		}

		/// <summary>
		/// Chooses text by the exact runtime type, compared with ==, so subclasses and other types
		/// give "". Diagnoses and procedures read the property named by _fieldName, and medications
		/// are formatted through FormatMedication with their delete flag.
		/// </summary>
		private string ExtractVisitItemName(IEntityObject eo)
		{
			if (eo.GetType() == typeof(VisitCC)) 
			{
				return eo.GetProperty<string>("CCSymptomName");
			}
			else if (eo.GetType() == typeof(VisitHpi)) 
			{
				return eo.GetProperty("CCSymptomName")?.ToString() + " : " + eo.GetProperty("HpiCategoryName")?.ToString() + " - " + eo.GetProperty("HpiName")?.ToString();
			}
			else if (eo.GetType() == typeof(VisitRos)) 
			{
				return eo.GetProperty<string>("RosSymptomName");
			}
			else if (eo.GetType() == typeof(VisitPE)) 
			{
				int bilateralityValue = 0;
				VisitPE vpe = (VisitPE)eo;
				// Bilaterality is shown only when it is set to something other than NotSet; its
				// enum name is placed directly before the description name.
				if (vpe.BilateralityValueNull.HasValue && vpe.BilateralityValue != VisitPE.BilateralityValues.NotSet) 
				{
					bilateralityValue = (short)eo.GetProperty("BilateralityValue");
				}
				string bilateralityEnum = "";
				if (bilateralityValue > 0)
					bilateralityEnum = ((VisitPE.BilateralityValues)Enum.ToObject(typeof(VisitPE.BilateralityValues), bilateralityValue)).ToString();
				// The result has the form Parent/System : Symptom - BilateralityDescription, and
				// missing properties appear as empty parts.
				return eo.GetProperty("PEParentSystemName")?.ToString()+ "/" + eo.GetProperty("PESystemName")?.ToString() + " : " + eo.GetProperty("PESymptomName")?.ToString() + " - " + bilateralityEnum + eo.GetProperty("PEDescriptionName")?.ToString();
			}
			else if (eo.GetType() == typeof(VisitDiagnosis)) 
			{
				return eo.GetProperty<string>(_fieldName);
			}
			else if (eo.GetType() == typeof(VisitProcedure))
 			{
				return eo.GetProperty<string>(_fieldName);
			}
			else if (eo.GetType() == typeof(RelVisitMedication)) 
			{
				RelVisitMedication med = (RelVisitMedication) eo;
				return FormatMedication(med.MedicationSIG, med, med.IsDelete);
			}
			return "";
		}

		/// <summary>
		/// Parses AddendumNotes, after TranslateXmlSpecialCharacters, as XML children of a detached
		/// AddendumNotes element and reads the first direct Appended child. Example: a _fieldName
		/// attribute Smith and Date D give "(Appended By 'Smith' D)". Returns "" when there is no
		/// text or no Appended node.
		/// </summary>
		private string ExtractAddendumAppendedText(IEntityObject eo)
		{
			StringBuilder appendedText = new StringBuilder();
			if (!eo.IsDBNullValue("AddendumNotes") && 
			    eo.GetProperty("AddendumNotes").ToString().Length > 0)
			{
				// Parse the appended DateTime by DfName
				XmlDocument doc = new XmlDocument();
				// The node is never added to the document; it only serves as a parent so that
				// setting InnerXml parses the fragment and SelectNodes can search its children.
				XmlNode parent = doc.CreateNode(XmlNodeType.Element, "AddendumNotes", null);
				parent.InnerXml = TranslateXmlSpecialCharacters(eo.GetProperty("AddendumNotes").ToString());
				XmlNodeList appended = parent.SelectNodes("Appended");
				XmlNode appnode = null;
				if (appended.Count > 0)
				{
					/*
					 * Appended
					 */
					appnode = appended[0];
					appendedText.Append("(Appended By ");
					// The attribute name comes from _fieldName, the same field that selects the
					// name property for diagnoses and procedures; when it is missing, the quoted
					// part is left out.
					XmlAttribute att = appnode.Attributes[this._fieldName];
					if (att != null)
					{
						appendedText.Append("'");
						appendedText.Append(att.Value);
						appendedText.Append("' ");
					}
					att = appnode.Attributes["Date"];
					if (att != null)
					{
						appendedText.Append(att.Value);
					}
					appendedText.Append(")");
				}
			}
			return appendedText.ToString();
		}
	}
}
