/*
 * Converts a deserialized FHIR R4 search bundle into the legacy document objects.
 * MapFhirR4BundleToDocumentInfo walks the bundle entries, keeps only DocumentReference resources,
 * and wraps each one in a DocumentInfo whose content comes from
 * MapFhirR4ToLegacyDocumentReference. That method fills each part of the legacy record through a
 * private mapper for that part. Every mapper returns null for null input, so any part absent from
 * the FHIR data stays null in the result instead of throwing. The class holds no state, so the
 * methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.WebServices.RestClients.CommonWell.Services;
using FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects;
using FrameworkBO.WebServices.RestClients.CommonWell.JsonPatientResponseObjects;

namespace FrameworkBO.WebServices.RestClients.CommonWell.Services
{
    /// <summary>
    /// Implementation of ICommonWellFhirMappingService that maps FHIR R4 JSON to Legacy JSON structures.
    /// </summary>
    public class CommonWellFhirMappingService : ICommonWellFhirMappingService
    {
        /// <summary>
        /// Maps FHIR R4 DocumentReference list to Legacy DocumentInfo array
        /// </summary>
        public DocumentInfo[] MapFhirR4BundleToDocumentInfo(CommonWellFhirR4Bundle fhirR4Bundle)
        {
            // A null bundle or a bundle with no entry array yields an empty array rather than
            // null, so callers can always enumerate the result.
            if (fhirR4Bundle?.entry == null)
            {
                return new DocumentInfo[0];
            }

            var resultList = new List<DocumentInfo>();

            foreach (var entry in fhirR4Bundle.entry)
            {
                // Entries with no resource or with any other resourceType are skipped, so the
                // result can be shorter than the entry array.
                if (entry.resource != null && entry.resource.resourceType == "DocumentReference")
                {
                    // The id falls back to the last URL segment when masterIdentifier or its value
                    // is missing; for example, a fullUrl of "DocumentReference/123" gives "123".
                    // Action becomes "current" when the FHIR status is null.
                    var documentInfo = new DocumentInfo
                    {
                        id = entry.resource.masterIdentifier?.value ?? ExtractIdFromUrl(entry.fullUrl),
                        content = MapFhirR4ToLegacyDocumentReference(entry.resource),
                        Action = entry.resource.status ?? "current"
                    };

                    resultList.Add(documentInfo);
                }
            }

            return resultList.ToArray();
        }

        /// <summary>
        /// Maps a single FHIR R4 DocumentReference to Legacy DocumentReference
        /// </summary>
        public DocumentReference MapFhirR4ToLegacyDocumentReference(FhirR4DocumentReference fhirR4DocRef)
        {
            // Returning null here keeps DocumentInfo.content null for a missing resource instead
            // of throwing.
            if (fhirR4DocRef == null)
            {
                return null;
            }

            // Location, mimeType, size, hash and the description all come from the first content
            // attachment only, and any later attachments are dropped. The description falls back
            // to type.text when that attachment has no title. The legacy class comes from the
            // first category only, while every security label becomes a confidentiality entry.
            var legacyDocRef = new DocumentReference
            {
                resourceType = fhirR4DocRef.resourceType,
                status = fhirR4DocRef.status,
                masterIdentifier = MapFhirR4ToLegacyIdentifier(fhirR4DocRef.masterIdentifier),
                identifier = fhirR4DocRef.identifier?.Select(MapFhirR4ToLegacyIdentifier).ToArray(),
                subject = MapFhirR4ToLegacySubject(fhirR4DocRef.subject),
                type = MapFhirR4ToLegacyDocumentType(fhirR4DocRef.type),
                author = fhirR4DocRef.author?.Select(MapFhirR4ToLegacyAuthor).ToArray(),
                custodian = MapFhirR4ToLegacyProvider(fhirR4DocRef.custodian),
                contained = fhirR4DocRef.contained?.Select(MapFhirR4ToLegacyContained).ToArray(),
                context = MapFhirR4ToLegacyContext(fhirR4DocRef.context),
                created = fhirR4DocRef.date,
                indexed = fhirR4DocRef.date, // FHIR R4 doesn't have indexed, use date as fallback
                primaryLanguage = fhirR4DocRef.language,
                location = fhirR4DocRef.content?.FirstOrDefault()?.attachment?.url,
                mimeType = fhirR4DocRef.content?.FirstOrDefault()?.attachment?.contentType,
                description = fhirR4DocRef.content?.FirstOrDefault()?.attachment?.title ?? fhirR4DocRef.type?.text,
                size = fhirR4DocRef.content?.FirstOrDefault()?.attachment?.size,
                hash = fhirR4DocRef.content?.FirstOrDefault()?.attachment?.hash,
                @class = fhirR4DocRef.category?.FirstOrDefault() != null ?
                    MapFhirR4ToLegacyCodeableConcept(fhirR4DocRef.category.First()) : null,
                confidentiality = fhirR4DocRef.securityLabel?.Select(sl =>
                    MapFhirR4SecurityLabelToLegacyCodeableConcept(sl)).ToArray()
            };

            return legacyDocRef;
        }

        #region Private Mapping Methods

        /// <summary>
        /// Returns everything after the last slash, or the whole string when there is no slash.
        /// </summary>
        private string ExtractIdFromUrl(string fullUrl)
        {
            if (string.IsNullOrEmpty(fullUrl))
            {
                return null;
            }

            // Extract ID from the last segment of the URL
            int lastSlash = fullUrl.LastIndexOf('/');
            if (lastSlash >= 0)
            {
                return fullUrl.Substring(lastSlash + 1);
            }

            return fullUrl;
        }

        /// <summary>
        /// The assigner is flattened from a reference object to its reference string.
        /// </summary>
        private Identifier MapFhirR4ToLegacyIdentifier(FhirR4Identifier fhirId)
        {
            if (fhirId == null)
            {
                return null;
            }

            return new Identifier
            {
                system = fhirId.system,
                assigner = fhirId.assigner?.reference
            };
        }

        private Subject MapFhirR4ToLegacySubject(FhirR4Subject fhirSubject)
        {
            if (fhirSubject == null)
            {
                return null;
            }

            // The legacy subject has a single reference field, so the identifier value is used
            // only when the FHIR reference is absent.
            return new Subject
            {
                reference = fhirSubject.reference ?? fhirSubject.identifier?.value
            };
        }

        private DocumentType MapFhirR4ToLegacyDocumentType(FhirR4CodeableConcept fhirConcept)
        {
            if (fhirConcept == null)
            {
                return null;
            }

            // Only the codings are carried over, each copied field by field. The concept text is
            // not kept on the type and instead serves as the description fallback above.
            return new DocumentType
            {
                coding = fhirConcept.coding?.Select(c => new Coding
                {
                    system = c.system,
                    code = c.code,
                    display = c.display
                }).ToArray()
            };
        }

        /// <summary>
        /// Authors and the custodian are both reduced to their reference string, and a null array
        /// element stays null in the mapped array.
        /// </summary>
        private Author MapFhirR4ToLegacyAuthor(FhirR4Reference fhirRef)
        {
            if (fhirRef == null)
            {
                return null;
            }

            return new Author
            {
                reference = fhirRef.reference
            };
        }

        private Provider MapFhirR4ToLegacyProvider(FhirR4Reference fhirRef)
        {
            if (fhirRef == null)
            {
                return null;
            }

            return new Provider
            {
                reference = fhirRef.reference
            };
        }

        private DocumentResponseObjects.Contained MapFhirR4ToLegacyContained(FhirR4Contained fhirContained)
        {
            if (fhirContained == null)
            {
                return null;
            }

            // The name is chosen by resource type. For example, an Organization whose JSON name is
            // a string gives that string. A Patient with given ["Ann","Marie"] and family "Lee"
            // gives "Ann Marie Lee" through DisplayName, which uses only the first name entry. Any
            // other type, or a name in an unexpected shape, leaves the name null.
            object displayName = null;
            if (fhirContained.resourceType == "Organization")
            {
                displayName = fhirContained.OrganizationName;
            }
            else if (fhirContained.resourceType == "Patient" || fhirContained.resourceType == "Practitioner")
            {
                displayName = fhirContained.DisplayName;
            }

            return new DocumentResponseObjects.Contained
            {
                resourceType = fhirContained.resourceType,
                _id = fhirContained.id,
                name = displayName
            };
        }

        private DocumentResponseObjects.DocumentContext MapFhirR4ToLegacyContext(FhirR4Context fhirContext)
        {
            if (fhirContext == null)
            {
                return null;
            }

            // The period is built only when present. facilityType is built only when it has
            // codings, so a facility type carrying only text maps to null.
            return new DocumentResponseObjects.DocumentContext
            {
                period = fhirContext.period == null ? null : new Period
                {
                    start = fhirContext.period.start,
                    end = fhirContext.period.end
                },
                facilityType = fhirContext.facilityType?.coding == null ? null : new FacilityType
                {
                    coding = fhirContext.facilityType.coding.Select(c => new Coding
                    {
                        system = c.system,
                        code = c.code,
                        display = c.display
                    }).ToArray()
                }
            };
        }

        private CodeableConcept MapFhirR4ToLegacyCodeableConcept(FhirR4Category fhirCategory)
        {
            if (fhirCategory == null)
            {
                return null;
            }

            // Categories and security labels share this shape, so both produce a CodeableConcept
            // with their codings copied and their text kept.
            return new CodeableConcept
            {
                coding = fhirCategory.coding?.Select(c => new Coding
                {
                    system = c.system,
                    code = c.code,
                    display = c.display
                }).ToArray(),
                text = fhirCategory.text
            };
        }

        private CodeableConcept MapFhirR4SecurityLabelToLegacyCodeableConcept(FhirR4SecurityLabel fhirSecLabel)
        {
            if (fhirSecLabel == null)
            {
                return null;
            }

            return new CodeableConcept
            {
                coding = fhirSecLabel.coding?.Select(c => new Coding
                {
                    system = c.system,
                    code = c.code,
                    display = c.display
                }).ToArray(),
                text = fhirSecLabel.text
            };
        }

        #endregion
    }
}
