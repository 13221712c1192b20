using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using AppService.Frameworks.Validation.Repositories;
using FrameworkBO.Server.Interfaces.FindControl;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace FrameworkBO.Server.FindControl
{
    /// <summary>
    /// Validates item DTOs coming from find-control edit screens against the control's
    /// ValidationConfig, adding rules that are required by default or looked up from the
    /// required-fields repository; all errors collect in one ValidationResults instead of stopping
    /// at the first.
    /// </summary>
    public class FindControlValidationService : IFindControlValidationService
    {
        protected readonly IRequiredFieldsRepository _requiredFieldsRepository;

        public FindControlValidationService(IRequiredFieldsRepository requiredFieldsRepository)
        {
            _requiredFieldsRepository = requiredFieldsRepository;
        }
        
        /// <summary>
        /// Proveruje da li je data vrednost propisno popunjena u skladu sa vrednostima u konfiguraciji.
        /// </summary>
        public void ValidateField(string columnName, string fieldValue,
            FindControlValidationRulesDto col, ValidationResults validationResults,
            ListFindControlBehavior find, ObjectContext objectContext, Guid itemPk)
        {
            
            // A null IsRequired means no rule, so an empty value passes here; the remaining checks
            // run only when the value is non-empty.
            if (col.IsRequired !=null )
            {
                if (col.IsRequired.Value && string.IsNullOrEmpty(fieldValue))
                {
                    validationResults.Errors.Add(new ValidationResult($"Field '{columnName}' is required"));
                }
            }

            if (!string.IsNullOrEmpty(fieldValue))
            {
                if (!String.IsNullOrEmpty(col.RegExp))
                {
                    // Only non-empty values reach the pattern check, so an empty optional field
                    // never fails its RegExp.
                    if (!Regex.IsMatch(fieldValue, col.RegExp, RegexOptions.Compiled))
                    {
                        validationResults.Errors.Add(new ValidationResult($"`{columnName}' is incorrect pattern"));
                    }
                }
                
                
                // A MinLength or MaxLength of zero or below counts as unset and is skipped.
                if (col.MinLength != null && col.MinLength.Value > 0)
                {
                    if (fieldValue.Length < col.MinLength.Value)
                    {
                        validationResults.Errors.Add(new ValidationResult($"Length of '{columnName}' must be minimum {col.MinLength.Value}"));
                    }
                }

                if (col.MaxLength != null && col.MaxLength.Value > 0)
                {
                    if (fieldValue.Length > col.MaxLength.Value)
                    {
                        validationResults.Errors.Add(new ValidationResult($"Length of '{columnName}' must be maximum {col.MaxLength.Value}"));
                    }
                }

  
                // Max and Min only apply when the whole value parses as Int32; "12.5", "abc" or a
                // value past Int32 range skips both checks without an error.
                if (col.Max!=null && Int32.TryParse(fieldValue, out var intMax))
                {
                    if (intMax > col.Max)
                    {
                        validationResults.Errors.Add(new ValidationResult($"Length of '{columnName}' must be maximum {col.Max}"));
                    }
                }       
                
                if (col.Min!=null && Int32.TryParse(fieldValue, out var intMin))
                {
                    if (intMin < col.Min)
                    {
                        validationResults.Errors.Add(new ValidationResult($"Length of '{columnName}' must be minimum {col.Min}"));
                    }
                }       
                
                if (col.IsUnique)
                {
                    // The uniqueness lookup uses the map of BusinessObject, even when
                    // GetColumnConfigWithValidationRequired built the rules from
                    // EditBusinessObject.
                    var m = ObjectContext.EntityMapFactory.GetMap(find.BusinessObject);

                    var df = new DynamicQualifier();
                    var specification = new FetchSpecification(m);

       
                    // Matches on equality of columnName with the raw value, so the column name
                    // must also be an attribute of that entity.
                    df.AppendCondition(columnName, fieldValue);
                    specification.Qualifier = df.Qualifer;

                    var obj = objectContext.GetObject(specification);

                    // Column 0 of the row is compared as the key. On create (itemPk empty) any
                    // match is a duplicate; on update, a match is a duplicate only when it is
                    // another row. Example: editing item A, where the lookup finds A itself, adds
                    // no error.
                    if (obj != null && (itemPk == Guid.Empty || (itemPk != Guid.Empty && obj.Row[0].ToString() != itemPk.ToString())))
                    {
                        validationResults.Errors.Add(new ValidationResult("An\u00A0item\u00A0with\u00A0this\u00A0name\u00A0already\u00A0exists,\u00A0each\u00A0item\u00A0must\u00A0have\u00A0a\u00A0unique\u00A0name"));
                    }
                }
            }
        }

        /// <summary>
        /// Validira da li dati objekat zadovoljava validaciona pravila definisana za njegov FIND kontrol.
        /// </summary>
        /// <param name="requiredByDefault">Opisuje koja polja su podrazumevano required, prosledjuje se iz pojedinacnih servisa po potrebi.</param>
        /// <param name="objectsIncludedInStructure">Definise kompleksne objekte koji zajedno sa FIND kontrolom cine jedan entitet. Npr. za pregled FIND kontrola mesta stanovanja osobe (ViewFindAddress) ovaj objekat ukazuje i na osobu kojoj mesto stanovanja pripada (ViewPerson), tj. ova dva objekta zajedno stvaraju jedan entitet.</param>
        /// <param name="useNameInStructure">Govori da li je potrebno da se za validaciju kompleksnih objekata (opisanih u prethodnom parametru) takodje koristi i naziv objekta u validacionoj strukturi, u slucaju potrebe.</param>
        public ValidationResults ValidateItemDto(ObjectContext objectContext, JObject itemDto, ListFindControlBehavior find,
            Guid itemPk = default(Guid), List<string> requiredByDefault = null, List<ObjectIncludedInStructure> objectsIncludedInStructure = null, bool useNameInStructure = false)
        {
            var validationResults = new ValidationResults();
            return ValidateItemDto(objectContext, itemDto, find, validationResults, itemPk, requiredByDefault, objectsIncludedInStructure, useNameInStructure);
        }

        /// <summary>
        /// Recursive worker that threads one ValidationResults through included objects and the
        /// linked Corporation, so errors from every level end up in a single result.
        /// </summary>
        private ValidationResults ValidateItemDto(ObjectContext objectContext, JObject itemDto, ListFindControlBehavior find, ValidationResults validationResults,
            Guid itemPk = default(Guid), List<string> requiredByDefault = null, List<ObjectIncludedInStructure> objectsIncludedInStructure = null, bool useNameInStructure = false)
        {
            var cols = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(find.ColumnsConfig);
            var columnsConfigValidation = GetColumnConfigWithValidationRequired(find, requiredByDefault, objectsIncludedInStructure);

            //validiraj ukljucene objekte (objekte koji cine kompleksni entitet zajedno sa find kontrolom)
            if (objectsIncludedInStructure != null)
            {
                foreach (var objectCombined in objectsIncludedInStructure)
                {
                    var findControlBehavior = GetFindControlBehavior(objectContext, objectCombined.FindControlId);
                    // Included objects are validated against their own find control with no
                    // requiredByDefault, so the default Name/FirstName/LastName list applies
                    // there. The nested JObject comes from the property named after the business
                    // object, and a missing or null property is validated as an empty object.
                    validationResults = ValidateItemDto(objectContext, itemDto.GetValue(objectCombined.BusinessObjectName) as JObject ?? new JObject(), findControlBehavior, validationResults, itemPk, null, null, objectCombined.UseNameInValidationStructure);
                }
            }
            
            //validiraj sva polja
            if (cols.PrimaryKey == "CorporationUid" && find.EditBusinessObject != "Corporation")
            {
                // When the record is keyed by CorporationUid but is not itself a Corporation, the
                // nested "Corporation" object is also validated against the ViewCorporation find
                // control.
                var corporationFindControlBehavior = GetFindControlBehavior(objectContext, "ViewCorporation");
                validationResults = ValidateItemDto(objectContext, itemDto.GetValue("Corporation") as JObject ?? new JObject(), corporationFindControlBehavior, validationResults, itemPk);
            }
            if (columnsConfigValidation != null)
            {
                foreach (var col in columnsConfigValidation.ColumnsValidation)
                {
                    var columnName = col.ColumnName;
                    string fieldValue;
                    // For corporation-linked records the Name column is read from the nested
                    // Corporation object, not from the top level; a missing object or property
                    // becomes "" so the required check can fire.
                    if (cols.PrimaryKey == "CorporationUid" && find.EditBusinessObject != "Corporation" && columnName == "Name")
                    {
                        fieldValue = !(itemDto["Corporation"] is JObject) || itemDto["Corporation"][columnName] == null
                            ? ""
                            : itemDto["Corporation"][columnName].ToString();
                    }
                    else
                    {
                        // A missing property becomes "", so IsRequired reports it while the other
                        // rules skip it.
                        fieldValue = itemDto[columnName] == null ? "" : itemDto[columnName].ToString();    
                    }

                    ValidateField(columnName, fieldValue, col, validationResults, find, objectContext, itemPk);
                }
            }

            return validationResults;
        }

        /// <summary>
        /// Dohvata ValidationStructure u skladu sa definicijom ValidationConfiga, a u skladu sa validacionim pravilima FIND kontrola,
        /// kao i dodatnim pravilima koja se prosledjuju u parametru requiredByDefault i objectsIncludedInStructure.
        /// </summary>
        /// <param name="requiredByDefault">Opisuje koja polja su podrazumevano required, prosledjuje se iz pojedinacnih servisa po potrebi.</param>
        /// <param name="objectsIncludedInStructure">Definise kompleksne objekte koji zajedno sa FIND kontrolom cine jedan entitet. Npr. za pregled FIND kontrola mesta stanovanja osobe (ViewFindAddress) ovaj objekat ukazuje i na osobu kojoj mesto stanovanja pripada (ViewPerson), tj. ova dva objekta zajedno stvaraju jedan entitet.</param>
        public FindControlValidationConfigDto GetColumnConfigWithValidationRequired(ListFindControlBehavior find, List<string> requiredByDefault = null, List<ObjectIncludedInStructure> objectsIncludedInStructure = null)
        {
            var findTableUiId = find.FindTableUid.ToString();
            // The editable business object takes precedence, and BusinessObject is the fallback
            // when none is set.
            var map = ObjectContext.EntityMapFactory.GetMap(find.EditBusinessObject ?? find.BusinessObject);
            var columnsConfig = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(find.ColumnsConfig);
            var columnsValidation = find.ValidationConfig == null ?null: JsonConvert.DeserializeObject<FindControlValidationConfigDto>(find.ValidationConfig);

            // Without a ValidationConfig there are no rules at all, and even the default required
            // fields and repository lookups are not applied.
            if (columnsValidation == null)
            {
                return null;
            }
            
            if (columnsValidation.ColumnsValidation == null)
            {
                columnsValidation.ColumnsValidation = new List<FindControlValidationRulesDto>();
            }

            // Set default required columns
            GetValidationRulesWithValidationRequired(columnsValidation.ColumnsValidation?.Select(o => o.ColumnName).Concat(map.Attributes).ToList() ?? new List<string>(), findTableUiId, columnsValidation.ColumnsValidation, requiredByDefault);
            
            // Set default required columns for corporation
            if (columnsConfig.PrimaryKey == "CorporationUid" && find.EditBusinessObject != "Corporation")
            {
                var corporationMap = ObjectContext.EntityMapFactory.GetMap("Corporation");
                GetValidationRulesWithValidationRequired(corporationMap.Attributes, findTableUiId, columnsValidation.ColumnsValidation, requiredByDefault);
            }
            
            // Set default required columns for related objects
            if (objectsIncludedInStructure != null)
            {
                foreach (var objectCombined in objectsIncludedInStructure)
                {
                    var relatedObjMap = ObjectContext.EntityMapFactory.GetMap(objectCombined.BusinessObjectName);
                    // Passing the included object lets the repository rules be stored under
                    // "BusinessObjectName.column" when that object asks for prefixed names.
                    GetValidationRulesWithValidationRequired(relatedObjMap.Attributes, findTableUiId, columnsValidation.ColumnsValidation, requiredByDefault, objectCombined);
                }
            }

            return columnsValidation;
        }

        /// <summary>
        /// Dohvata sva validaciona pravila u skladu sa default pravilima definisanim u klasama za konkretne kontrole.
        /// </summary>
        /// <param name="requiredByDefault">Opisuje koja polja su podrazumevano required, prosledjuje se iz pojedinacnih servisa po potrebi.</param>
        /// <param name="objectIncludedInStructure">Nulable objekat koji ukazuje da se radi o validaciji kompleksnih objekata, uzima u obzir i sam objekat prilikom validacije.</param>
        private List<FindControlValidationRulesDto> GetValidationRulesWithValidationRequired(IList<string> columns, string findTableUiId, IList<FindControlValidationRulesDto> columnsValidation, List<string> requiredByDefault = null, ObjectIncludedInStructure objectIncludedInStructure = null)
        {
            // Set default columns that are always required
            if (requiredByDefault == null)
            {
                // When no list is passed, Name, FirstName and LastName are always required.
                requiredByDefault =  new List<string>() {"Name", "FirstName", "LastName"};
            }
            
            foreach (var col in columns)
            {
                if (requiredByDefault.Exists(o=> o == col))
                {
                    SetColumnIsRequired(columnsValidation, col);
                }

                var columnNameForValidationStructure = objectIncludedInStructure != null && objectIncludedInStructure.UseNameInValidationStructure? $"{objectIncludedInStructure.BusinessObjectName}.{col}" : col ;
                
                // Lookup whether columns are required
                if (_requiredFieldsRepository.CanLookupRequiredFields)
                {
                    // Any column starting with "Address" is expanded into eight address parts.
                    // Each part is looked up by its bare name and stored under a prefix; for
                    // ViewFindPerson the prefix is the column, e.g. "Address" + "City" gives
                    // "Address.City".
                    if (col.StartsWith("Address"))
                    {
                        var addressRootPropertyName = "";
                        if (findTableUiId == "ViewFindPerson")
                        {
                            addressRootPropertyName = $"{col}.";
                        }
                        else if (objectIncludedInStructure?.FindControlId == "ViewFindPerson")
                        {
                            addressRootPropertyName = objectIncludedInStructure.UseNameInValidationStructure ? $"{objectIncludedInStructure.BusinessObjectName}.{col}." : $"{col}.";
                        }
                        SetColumnIfIsRequired(columnsValidation, findTableUiId, "Address1", $"{addressRootPropertyName}Address1");
                        SetColumnIfIsRequired(columnsValidation, findTableUiId, "Address2", $"{addressRootPropertyName}Address2");
                        SetColumnIfIsRequired(columnsValidation, findTableUiId, "Country", $"{addressRootPropertyName}Country");
                        SetColumnIfIsRequired(columnsValidation, findTableUiId, "City", $"{addressRootPropertyName}City");
                        SetColumnIfIsRequired(columnsValidation, findTableUiId, "State", $"{addressRootPropertyName}State");
                        SetColumnIfIsRequired(columnsValidation, findTableUiId, "CountyName", $"{addressRootPropertyName}CountyName");
                        SetColumnIfIsRequired(columnsValidation, findTableUiId, "CountyCode", $"{addressRootPropertyName}CountyCode");
                        SetColumnIfIsRequired(columnsValidation, findTableUiId, "Zip", $"{addressRootPropertyName}Zip");
                    }
                    else if (col.StartsWith("Phone"))
                    {
                            // For phone columns the repository is asked about the column as a
                            // whole, and then both PhoneType and PhoneNumber become required
                            // together.
                            if (_requiredFieldsRepository.GetRequiredField(findTableUiId,col))
                            {
                                SetColumnIsRequired(columnsValidation, $"{columnNameForValidationStructure}.PhoneType");
                                SetColumnIsRequired(columnsValidation, $"{columnNameForValidationStructure}.PhoneNumber");
                            }
                    }
                    else
                    {
                        SetColumnIfIsRequired(columnsValidation, findTableUiId, col, columnNameForValidationStructure);
                    }
                }
            }
            
            return columnsValidation.ToList();
        }

        private void SetColumnIfIsRequired(IList<FindControlValidationRulesDto> columnsValidation, string findTableUiId, string colName, string columnNameForValidationStructure)
        {
            if (_requiredFieldsRepository.GetRequiredField(findTableUiId, colName))
            {
                SetColumnIsRequired(columnsValidation, columnNameForValidationStructure);
            }
        }

        /// <summary>
        /// Adds a required rule for a column that has none, or turns on IsRequired on its existing
        /// rule.
        /// </summary>
        private void SetColumnIsRequired(IList<FindControlValidationRulesDto> columnsValidation, string colName)
        {
            if (columnsValidation != null)
            {
                var columnValidation = columnsValidation.FirstOrDefault(a => a.ColumnName == colName);
                if (columnValidation == null)
                {
                    columnsValidation.Add(new FindControlValidationRulesDto() {ColumnName = colName, IsRequired = true});
                }
                else
                {
                    columnValidation.IsRequired = true;
                }
            }
            else
            {
                // This assigns only the local parameter, so the caller's list stays null.
                columnsValidation = new List<FindControlValidationRulesDto>()
                {
                    new FindControlValidationRulesDto() {ColumnName = colName, IsRequired = true}
                };
            }
        }

        
        /// <summary>
        /// Dohvatanje konfiguracije FIND kontrola (Find Control) u skladu sa definisanom konfiguracijom u okviru BO listFindControlBehavior. 
        /// </summary>
        private ListFindControlBehavior GetFindControlBehavior(ObjectContext objectContext, string Id)
        {
            var f = new ListFindControlBehaviorFactory(objectContext);

            // Only active behaviours are considered, and null is returned when no active behaviour
            // has the Id.
            return f.FindFirst("Inactive = 0 and Id = {0}", Id);
        }
    }
}
