/*
 * Answers whether a form field is required by checking a set of "form.column" keys built from an
 * XML product parameter in the database. The first lookup that finds the shared cache empty loads
 * the set. It does so under a static lock with a second cache check, so concurrent callers load it
 * only once. The set is then cached with the options built in the constructor. Lookups need a
 * database context with both server and database set, or GetRequiredField throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using AppService.Caching.InMemory;
using AppService.Frameworks.Validation.Repositories;
using Microsoft.Extensions.Caching.Memory;

namespace FrameworkBO.Server.Common
{
    public class RequiredFieldsRepository : IRequiredFieldsRepository
    {
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IDralanoCache _dralanoCache;
        private readonly MemoryCacheEntryOptions _cacheItemPolicy;
        /// <summary>
        /// Serves both as the cache key for the field set and as the ParameterName searched in the
        /// database.
        /// </summary>
        private const string RequiredFields = "RequiredFields";

        public RequiredFieldsRepository(IAppServerDbContext dbContextProvider, IDralanoCache dralanoCache)
        {
            _dbContextProvider = dbContextProvider;
            _dralanoCache = dralanoCache;
            _cacheItemPolicy = new MemoryCacheEntryOptions()
            {
                AbsoluteExpiration = new DateTimeOffset(DateTime.UtcNow.AddMinutes(5)),
            };
        }

        /// <summary>
        /// This gets the required fields from the db and caches them for 5 minutes.
        /// </summary>
        public bool GetRequiredField(string formName, string field, bool defaultValue)
        {
            if (!CanLookupRequiredFields)
            {
                throw new Exception("Cannot lookup dynamic required fields. DBContext is incomplete.");
            }

            var requiredFieldsAndCounts = _dralanoCache.Get<HashSet<string>>(RequiredFields);
            if (requiredFieldsAndCounts == null)
            {
                lock (FieldsLock)
                {
                    // Re-read inside the lock because another thread may have loaded and cached
                    // the set while this one waited.
                    requiredFieldsAndCounts = _dralanoCache.Get<HashSet<string>>(RequiredFields);

                    if (requiredFieldsAndCounts == null)
                    {
                        using (var objectContext = _dbContextProvider.GetDefaultObjectContext("ModelMetadata"))
                        {
                            var parameterFactory = new ListProductParameterFactory(objectContext);
                            var parameter = parameterFactory.FindFirst("ParameterName = {0}", RequiredFields);
                            if (parameter == null || parameter.XMLValue == null)
                            {
                                // Nothing is cached on this path, so every call repeats the
                                // database query until the parameter exists.
                                return defaultValue;
                            }

                            var doc = XDocument.Parse(parameter.XMLValue);
                            // Each Control element with a parent and a non-blank ColumnName yields
                            // the parent's Name joined to the ColumnName. For example, ColumnName
                            // "LastName" under an element named "Patient" gives
                            // "Patient.LastName". Duplicates collapse in the set.
                            requiredFieldsAndCounts = new HashSet<string>(doc.Descendants("Control")
                                .Where(x => x.Parent != null && !string.IsNullOrWhiteSpace(x.GetAttributeValue<string>("ColumnName")))
                                .Select(y => GetFullFieldName(y.Parent.GetAttributeValue<string>("Name"), y.GetAttributeValue<string>("ColumnName"))));
                            _dralanoCache.Add(RequiredFields, requiredFieldsAndCounts, _cacheItemPolicy);
                        }
                    }
                }
            }
            
            // The configured set can only turn a field on: with defaultValue true the answer is
            // always true. With the set holding "Patient.LastName" and a default of false,
            // (Patient, LastName) gives true and (Patient, Email) gives false. Matching is
            // case-sensitive.
            return requiredFieldsAndCounts.Contains(GetFullFieldName(formName, field)) || defaultValue;
        }

        public bool CanLookupRequiredFields
        {
            get
            {
                return _dbContextProvider.DBContext != null
                    && !string.IsNullOrWhiteSpace(_dbContextProvider.DBContext.Server)
                    && !string.IsNullOrWhiteSpace(_dbContextProvider.DBContext.Database);
            }
        }

        /// <summary>
        /// locks over lookup/monkeying
        /// </summary>
        private static readonly object FieldsLock = new object();

        /// <summary>
        /// Set building and lookup both build their keys here, so the stored keys and the probe
        /// keys share one format.
        /// </summary>
        private static string GetFullFieldName(string form, string field)
        {
            return $"{form}.{field}";
        }
    }
}
