/*
 * Picks the IEmailSvc implementation to build, then creates it with TypeResolver. The
 * assembly-qualified name of EmailSvc is the default, and a product parameter's string value
 * replaces it when that parameter exists and is not blank.
 */
using FrameworkBO.WebServices;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Configuration;
using Neo.Core;
using Framework.Activation;

namespace cyviRix.FrameworkBO.Util.Email
{
    public class EmailSvcFactory : IEmailSvcFactory
    {
        public IEmailSvc GetEmailSvc(ObjectContext objectContext)
        {
            var defaultImplementation = typeof(EmailSvc).AssemblyQualifiedName;

            var appSetting =
                new ListProductParameterFactory(objectContext)
                    .FindObject(SystemGuid.ProductParameter_EmailSvc_ImplementationAQN);

            if (appSetting != null
                && !string.IsNullOrWhiteSpace(appSetting.StringValue))
            {
                defaultImplementation = appSetting.StringValue;
            }

            var instance = TypeResolver.CreateInstance<IEmailSvc>(defaultImplementation);

            return instance;
        }
    }
}
