/*
 * Reads and updates product parameter rows through Neo object contexts. Each lookup has a raw
 * form, suffixed 2, that returns the ListProductParameter entity, and a DTO form that calls the
 * raw form and passes any hit through Map, while a miss stays null. Lookups by key or by name skip
 * inactive rows and come in synchronous and awaitable variants. SetGuidValue is the only writer,
 * and it saves through the caller's context.
 */
using System;
using System.Threading.Tasks;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.ProductParameters
{
    public class ProductParameterUtility
    {
        /// <summary>
        /// Finds the row by key without the Inactive filter that the readers apply, so an inactive
        /// parameter can still be updated here.
        /// </summary>
        public static void SetGuidValue(ObjectContext objectContext, Guid productParameterUid, Guid guidValue)
        {
            var factory = new ListProductParameterFactory(objectContext);
            ListProductParameter parameter = factory.FindObject(productParameterUid);
            if (parameter == null)
            {
                // An unknown key returns without saving and without an exception, so callers
                // cannot tell a skipped update from a done one.
                return;
            }

            parameter.GuidValue = guidValue;

            objectContext.SaveChanges();
        }

        public static ListProductParameter Read2(ObjectContext objectContext, Guid productParameterUid)
        {
            var factory = new ListProductParameterFactory(objectContext);
            // The Inactive=0 clause hides deactivated rows, so a deactivated key reads as missing
            // and gives null.
            ListProductParameter productParameter = factory.FindFirst("ProductParameterUid={0} AND Inactive=0", productParameterUid);
            return productParameter;
        }

        public static ProductParameterDto Read(ObjectContext objectContext, Guid productParameterUid)
        {
            ListProductParameter listProductParameter = Read2(objectContext, productParameterUid);
            // Null passes through unmapped, because Map dereferences its argument.
            return listProductParameter != null ? Map(listProductParameter) : null;
        }

        public static ListProductParameter ReadByName2(ObjectContext objectContext, string productParameterName)
        {
            var factory = new ListProductParameterFactory(objectContext);
            // If several active rows share a name, only the first row the query finds is returned.
            ListProductParameter productParameter = factory.FindFirst("ParameterName={0} AND Inactive=0", productParameterName);
            return productParameter;
        }

        public static ProductParameterDto ReadByName(ObjectContext objectContext, string productParameterName)
        {
            ListProductParameter listProductParameter = ReadByName2(objectContext, productParameterName);
            return listProductParameter != null ? Map(listProductParameter) : null;
        }

        /// <summary>
        /// Builds the same qualifier as Read2 but fetches a single object through the async
        /// context; ConfigureAwait(false) keeps the continuation off the caller's synchronization
        /// context.
        /// </summary>
        public static async Task<ListProductParameter> ReadAsync2(IObjectContextAsync objectContext, Guid productParameterUid)
        {
            var fetchSpecification = new FetchSpecification<ListProductParameter>
                                     {
                                         Qualifier = Qualifier.Format("ProductParameterUid={0} AND Inactive=0", productParameterUid)
                                     };
            ListProductParameter lpp = await objectContext.GetObjectAsync(fetchSpecification).ConfigureAwait(false);
            return lpp;
        }

        public static async Task<ProductParameterDto> ReadAsync(IObjectContextAsync objectContext, Guid productParameterUid)
        {
            ListProductParameter lpp = await ReadAsync2(objectContext, productParameterUid).ConfigureAwait(false);
            return lpp == null ? null : Map(lpp);
        }

        /// <summary>
        /// Async counterpart of ReadByName2, with the same name and Inactive=0 filter.
        /// </summary>
        public static async Task<ListProductParameter> ReadByNameAsync2(IObjectContextAsync objectContext, string productParameterName)
        {
            var fetchSpecification = new FetchSpecification<ListProductParameter>
                                     {
                                         Qualifier = Qualifier.Format("ParameterName={0} AND Inactive=0", productParameterName)
                                     };
            ListProductParameter lpp = await objectContext.GetObjectAsync(fetchSpecification).ConfigureAwait(false);
            return lpp;
        }

        public static async Task<ProductParameterDto> ReadByNameAsync(IObjectContextAsync objectContext, string productParameterName)
        {
            ListProductParameter lpp = await ReadByNameAsync2(objectContext, productParameterName).ConfigureAwait(false);
            return lpp == null ? null : Map(lpp);
        }

        /// <summary>
        /// Copies the entity field by field with renamed targets: ParameterName becomes Name,
        /// BoolValueNull becomes BoolValue, IntegerValueNull becomes IntValue and XMLValue becomes
        /// XmlValue. A null argument throws, which is why the readers here check for null first.
        /// </summary>
        public static ProductParameterDto Map(ListProductParameter lpp)
        {
            return new ProductParameterDto
                   {
                       ProductParameterUid = lpp.ProductParameterUid,
                       Name = lpp.ParameterName,
                       BoolValue = lpp.BoolValueNull,
                       GuidValue = lpp.GuidValue,
                       IntValue = lpp.IntegerValueNull,
                       StringValue = lpp.StringValue,
                       XmlValue = lpp.XMLValue
                   };
        }
    }
}
