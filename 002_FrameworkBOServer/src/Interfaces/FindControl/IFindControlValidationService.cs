/*
 * Declares validation for find control items. It validates single fields and whole JSON item DTOs,
 * and builds the column configuration that marks which fields must be validated as required.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using AppService.Frameworks.Validation.Repositories;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Neo.Core;
using Neo.Core.Qualifiers;
using FrameworkBO.Server.FindControl;

namespace FrameworkBO.Server.Interfaces.FindControl
{
    public interface IFindControlValidationService
    {
        /// <summary>
        /// Adds its findings to the validationResults the caller passes in and returns nothing.
        /// This lets several field checks collect into one result set.
        /// </summary>
        void ValidateField(string columnName, string fieldValue, FindControlValidationRulesDto col, ValidationResults validationResults, ListFindControlBehavior find, ObjectContext objectContext, Guid itemPk);
        /// <summary>
        /// Returns a new ValidationResults for the whole JObject. itemPk, requiredByDefault,
        /// objectsIncludedInStructure and useNameInStructure are optional. The two lists here are
        /// the same kinds that GetColumnConfigWithValidationRequired accepts.
        /// </summary>
        ValidationResults ValidateItemDto(ObjectContext objectContext, JObject itemDto, ListFindControlBehavior find, Guid itemPk = default(Guid), List<string> requiredByDefault = null, List<ObjectIncludedInStructure> objectsIncludedInStructure = null, bool useNameInStructure = false);
        FindControlValidationConfigDto GetColumnConfigWithValidationRequired(ListFindControlBehavior find, List<string> requiredByDefault = null, List<ObjectIncludedInStructure> objectsIncludedInStructure = null);
    }
}
