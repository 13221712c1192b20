/*
 * Reads and writes product parameters, the named configuration values that other repositories
 * query. Methods without a context argument open and dispose their own object context. Overloads
 * that take a context or async context use the caller's and leave its lifetime to the caller. Most
 * reads delegate to ProductParameterUtility; the variants ending in 2 return the
 * ListProductParameter business object instead of the DTO. Writes find the parameter by uid, or by
 * name in UpdateStringValue, change a field and save.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Repositories.ProductParameters;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace FrameworkBO.Server.Repositories.ProductParameters
{
    public class ProductParameterRepository : RepositoryBase, IProductParameterRepository
    {
        public ProductParameterRepository(IAppServerDbContext appServerDbContext) : base(appServerDbContext)
        {
        }

        /// <summary>
        /// Opens a context named after this method so each read is a separate, self-contained unit
        /// of work.
        /// </summary>
        public ProductParameterDto Read(Guid productParameterUid)
        {
            using (ObjectContext objectContext = AppServerDbContext.GetDefaultObjectContext(nameof(ProductParameterRepository) + "." + nameof(Read)))
            {
                return ProductParameterUtility.Read(objectContext, productParameterUid);
            }
        }

        /// <summary>
        /// Returns the business object tied to the caller's context, so changes to it are saved
        /// through that context.
        /// </summary>
        public ListProductParameter Read2(ObjectContext objectContext, Guid productParameterUid)
        {
            return ProductParameterUtility.Read2(objectContext, productParameterUid);
        }

        public ProductParameterDto Read(ObjectContext objectContext, Guid productParameterUid)
        {
            return ProductParameterUtility.Read(objectContext, productParameterUid);
        }

        /// <summary>
        /// Async overloads take the caller's async context; this repository never opens or disposes
        /// one itself.
        /// </summary>
        public async System.Threading.Tasks.Task<ProductParameterDto> ReadAsync(IObjectContextAsync objectContext, Guid productParameterUid)
        {
            return await ProductParameterUtility.ReadAsync(objectContext, productParameterUid);
        }

        public async System.Threading.Tasks.Task<ListProductParameter> ReadAsync2(IObjectContextAsync objectContext, Guid productParameterUid)
        {
            return await ProductParameterUtility.ReadAsync2(objectContext, productParameterUid);
        }

        /// <summary>
        /// Looks up by parameter name rather than uid; DatabasePermissions relies on this for its
        /// named settings.
        /// </summary>
        public ProductParameterDto ReadByName(string productParameterName)
        {
            using (ObjectContext objectContext = AppServerDbContext.GetDefaultObjectContext(nameof(ProductParameterRepository) + "." + nameof(ReadByName)))
            {
                return ProductParameterUtility.ReadByName(objectContext, productParameterName);
            }
        }

        public ProductParameterDto ReadByName(ObjectContext objectContext, string productParameterName)
        {
            return ProductParameterUtility.ReadByName(objectContext, productParameterName);
        }

        public async System.Threading.Tasks.Task<ProductParameterDto> ReadByNameAsync(IObjectContextAsync objectContext, string productParameterName)
        {
            return await ProductParameterUtility.ReadByNameAsync(objectContext, productParameterName);
        }

        public async System.Threading.Tasks.Task<ListProductParameter> ReadByNameAsync2(IObjectContextAsync objectContext, string productParameterName)
        {
            return await ProductParameterUtility.ReadByNameAsync2(objectContext, productParameterName);
        }

        /// <summary>
        /// When no parameter has this uid nothing is written and no parameter is created, unlike
        /// UpdateStringValue.
        /// </summary>
        public void SetIntegerValue(Guid productParameterUid, int integerValue)
        {
            using (ObjectContext objectContext = AppServerDbContext.GetDefaultObjectContext(nameof(ProductParameterRepository) + "." + nameof(SetIntegerValue)))
            {
                ListProductParameterFactory factory = new ListProductParameterFactory(objectContext);
                ListProductParameter productParameter = factory.FindObject(productParameterUid);

                if (productParameter == null)
                    return;

                // Only IntegerValue changes; the parameter's other values are left as they were.
                productParameter.IntegerValue = integerValue;

                objectContext.SaveChanges(true);
            }
        }

        /// <summary>
        /// Unlike the integer and boolean setters, the lookup and save for a Guid value are left to
        /// ProductParameterUtility within this context.
        /// </summary>
        public void SetGuidValue(Guid productParameterUid, Guid guidValue)
        {
            using (ObjectContext objectContext = AppServerDbContext.GetDefaultObjectContext(nameof(ProductParameterRepository) + "." + nameof(SetGuidValue)))
            {
                ProductParameterUtility.SetGuidValue(objectContext, productParameterUid, guidValue);
            }
        }

        /// <summary>
        /// Same find-then-save pattern as SetIntegerValue: a missing uid is silently ignored.
        /// </summary>
        public void SetBooleanValue(Guid productParameterUid, bool value)
        {
            using (ObjectContext objectContext = AppServerDbContext.GetDefaultObjectContext(nameof(ProductParameterRepository) + "." + nameof(SetBooleanValue)))
            {
                ListProductParameterFactory factory = new ListProductParameterFactory(objectContext);
                ListProductParameter productParameter = factory.FindObject(productParameterUid);

                if (productParameter == null)
                    return;

                productParameter.BoolValue = value;

                objectContext.SaveChanges(true);
            }
        }

        /// <summary>
        /// Repeated calls with the same uid create at most one parameter. An existing one is kept
        /// unless renameIfAlreadyExists is set and the stored name differs; then only its name
        /// changes and it is saved. Otherwise a new parameter is created with this uid and name and
        /// no other field assigned.
        /// </summary>
        public void Create(Guid productParameterUid, string productParameterName, bool renameIfAlreadyExists = false)
        {
            using (ObjectContext objectContext = AppServerDbContext.GetDefaultObjectContext(nameof(ProductParameterRepository) + "." + nameof(Create)))
            {
                ListProductParameterFactory factory = new ListProductParameterFactory(objectContext);
                ListProductParameter productParameter = factory.FindObject(productParameterUid);

                if (productParameter != null)
                {
                    if (renameIfAlreadyExists && productParameter.ParameterName != productParameterName)
                    {
                        productParameter.ParameterName = productParameterName;
                        objectContext.SaveChanges(true);
                    }
                    // Returns without saving when the parameter exists and no rename is needed.
                    return;
                }

                productParameter = factory.CreateObject(productParameterUid);
                productParameter.ParameterName = productParameterName;

                objectContext.SaveChanges(true);
            }
        }

        /// <summary>
        /// Matches on name rather than uid, so the uid argument only matters when no parameter has
        /// that name. Example: if the name exists under another uid, that row's StringValue changes
        /// and the given uid is ignored.
        /// </summary>
        public void UpdateStringValue(string productParameterName, Guid productParameterUid, string stringValue)
        {
            using (ObjectContext objectContext = AppServerDbContext.GetDefaultObjectContext(nameof(ProductParameterRepository) + "." + nameof(Create)))
            {
                ListProductParameterFactory factory = new ListProductParameterFactory(objectContext);
                // Takes the first parameter with this name; the name is passed as a format
                // argument instead of being built into the filter text.
                ListProductParameter productParameter = factory.FindFirst("ParameterName = {0}", productParameterName);

                if (productParameter == null)
                {
                    // An empty uid argument makes the new parameter get a freshly generated uid.
                    productParameter = factory.CreateObject((productParameterUid != Guid.Empty) ? productParameterUid : Guid.NewGuid());
                    productParameter.ParameterName = productParameterName;
                }

                productParameter.StringValue = stringValue;

                objectContext.SaveChanges(true);
            }
        }

    }
}
