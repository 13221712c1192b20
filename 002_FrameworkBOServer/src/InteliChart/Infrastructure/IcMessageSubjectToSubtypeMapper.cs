/*
 * Maps a message subject string to a subtype Guid, using a JSON dictionary held in the product
 * parameter InteliChart.Message.SubjectToSubtypeMapping. The parameter is not read in the
 * constructor. Instead, LoadDictionary is handed to LazyLoadedDictionary as its loader, and
 * GetSubType looks subjects up through that dictionary.
 */
using FrameworkBO.Server.Caching;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.Caching;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public class IcMessageSubjectToSubtypeMapper : IIcMessageSubjectToSubtypeMapper
    {
        private readonly IProductParameterCache _productParameterCache;
        private readonly LazyLoadedDictionary<Guid> _subjects;

        public IcMessageSubjectToSubtypeMapper(IProductParameterCache productParameterCache)
        {
            _productParameterCache = productParameterCache;
            _subjects = new LazyLoadedDictionary<Guid>(LoadDictionary);
        }

        public Guid GetSubType(string subject)
        {
            return _subjects.GetValue(subject);
        }

        public Dictionary<string, Guid> CreateDictionary(string json = null)
        {
            // A missing or blank parameter gives an empty map rather than an error.
            if (string.IsNullOrWhiteSpace(json))
            {
                return new Dictionary<string, Guid>();
            }
            try
            {
                // Expects a flat object of subject to Guid text, such as {"Reminder":"<guid
                // text>"}. A JsonSerializationException, such as a value that is not a Guid,
                // yields an empty map; any other exception reaches the caller.
                return JsonConvert.DeserializeObject<Dictionary<string, Guid>>(json);
            }
            catch (JsonSerializationException)
            {
                return new Dictionary<string, Guid>();
            }
        }

        private Dictionary<string, Guid> LoadDictionary()
        {
            return CreateDictionary(GetJsonFromListProductParameters());
        }

        private string GetJsonFromListProductParameters()
        {
            return _productParameterCache.GetStringValue("InteliChart.Message.SubjectToSubtypeMapping");
        }
    }
}
