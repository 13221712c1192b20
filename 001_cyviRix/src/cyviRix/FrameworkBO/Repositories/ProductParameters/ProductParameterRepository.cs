/*
 * Reads product parameters by Uid, by name, or by name together with a Guid value, and updates a
 * parameter's integer value. Each method opens its own object context and works through
 * ListProductParameterFactory. Reads return null when nothing matches, and the update does nothing
 * for an unknown Uid. Results are mapped to ProductParameterDto before the context is disposed.
 */
using System;
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.ProductParameters
{
    public class ProductParameterRepository : RepositoryBase, IProductParameterRepository
    {
        public ProductParameterRepository(IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {
        }

        public ProductParameterDto Read(Guid productParameterUid)
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("ProductParameterRepository.Read"))
            {
                ListProductParameterFactory lppFactory = new ListProductParameterFactory(objectContext);
                ListProductParameter lpp = lppFactory.FindObject(productParameterUid);
                return lpp == null ? null : Map(lpp);
            }
        }

        public ProductParameterDto ReadByName(string productParameterName)
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("ProductParameterRepository.ReadByName"))
            {
                ListProductParameterFactory lppFactory = new ListProductParameterFactory(objectContext);
                // FindFirst returns a single match, so if several parameters share a name only one
                // of them comes back.
                ListProductParameter lpp = lppFactory.FindFirst("ParameterName={0}", productParameterName);
                return lpp == null ? null : Map(lpp);
            }
        }

        public ProductParameterDto ReadByNameAndGuidValue(string productParameterName, Guid guidValue)
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("ProductParameterRepository.ReadByNameAndGuidValue"))
            {
                ListProductParameterFactory lppFactory = new ListProductParameterFactory(objectContext);
                // Both conditions must hold, and the Guid is passed as a parameter in the same way
                // as the name.
                ListProductParameter lpp = lppFactory.FindFirst("ParameterName = {0} and GuidValue = {1}", productParameterName, guidValue);
                return lpp == null ? null : Map(lpp);
            }
        }

        public void SetIntegerValue(Guid productParameterUid, int integerValue)
        {   
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("ProductParameterRepository.SetIntegerValue"))
            {
                ListProductParameterFactory lppFactory = new ListProductParameterFactory(objectContext);
                ListProductParameter lpp = lppFactory.FindObject(productParameterUid);
                // An unknown Uid leaves nothing changed and raises no error.
                if(lpp == null)
                    return;

                // Only IntegerValue is written, while the mapped IntValue is read from
                // IntegerValueNull.
                lpp.IntegerValue = integerValue;
                objectContext.SaveChanges(true, 30);
            }
        }

        private static ProductParameterDto Map(ListProductParameter lpp)
        {
            // The bool and integer values come from the Null-suffixed properties, string and XML
            // values are copied directly, and the DTO's Name comes from ParameterName.
            return new ProductParameterDto
                {
                    ProductParameterUid = lpp.ProductParameterUid,
                    Name = lpp.ParameterName,
                    BoolValue = lpp.BoolValueNull,
                    IntValue = lpp.IntegerValueNull,
                    StringValue = lpp.StringValue,
                    XmlValue = lpp.XMLValue
                };
        }
    }
}
