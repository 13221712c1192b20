/*
 * Stores a single on/off flag as a product parameter row under
 * SystemGuid.ProductParameterSendGridBlocked. IsEmailBlocked reads it and treats a missing row as
 * not blocked. SetEmailBlocked creates the row or updates it to true, and ResetEmailBlocked
 * deletes it. Each method opens and disposes its own object context and saves before returning.
 */
using FrameworkBO.Server.Email.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Email.Providers.SendGrid
{
    public class EmailBlockingService : IEmailBlockingService
    {
        private readonly IAppServerDbContext appServerDbContext;

        public EmailBlockingService(IAppServerDbContext appServerDbContext)
        {
            this.appServerDbContext = appServerDbContext;
        }
        
        public bool IsEmailBlocked()
        {
            using (var objectContext = appServerDbContext.GetDefaultObjectContext(
                       "EmailBlockingepository.IsEmailBlocked"))
            {
                var listProductFactory = new ListProductParameterFactory(objectContext);
                var listProductParameter =
                    listProductFactory.FindObject(SystemGuid.ProductParameterSendGridBlocked);
                if (listProductParameter == null)
                {
                    // There is no SendGridBlocked (consider the value "false")
                    return false;
                }

                return listProductParameter.BoolValue;
            }
        }

        /// <summary>
        /// Returns without saving when the flag is already true, so repeated calls write nothing. A
        /// new row gets the name SendGridBlocked before its value is set.
        /// </summary>
        public void SetEmailBlocked()
        {
            using (var objectContext = appServerDbContext.GetDefaultObjectContext(
                       "EmailBlockingepository.IsEmailBlocked"))
            {
                var listProductFactory = new ListProductParameterFactory(objectContext);
                var listProductParameter =
                    listProductFactory.FindObject(SystemGuid.ProductParameterSendGridBlocked);
                if (listProductParameter != null && listProductParameter.BoolValue)
                {
                    // This has already been set
                    return;
                }

                if (listProductParameter == null)
                {
                    listProductParameter = listProductFactory.CreateObject(SystemGuid.ProductParameterSendGridBlocked);
                    listProductParameter.ParameterName = "SendGridBlocked";
                }

                listProductParameter.BoolValue = true;
                objectContext.SaveChanges();
            }
        }

        /// <summary>
        /// Returns whether a row existed and was deleted. Deleting the row, rather than writing
        /// false, leaves IsEmailBlocked reading the missing row as false.
        /// </summary>
        public bool ResetEmailBlocked()
        {
            using (var objectContext = appServerDbContext.GetDefaultObjectContext(
                       "EmailBlockingepository.IsEmailBlocked"))
            {
                var listProductFactory = new ListProductParameterFactory(objectContext);
                var listProductParameter =
                    listProductFactory.FindObject(SystemGuid.ProductParameterSendGridBlocked);
                if (listProductParameter == null)
                {
                    return false;
                }

                listProductParameter.Delete();
                objectContext.SaveChanges();
                return true;
            }
        }
    }
}
