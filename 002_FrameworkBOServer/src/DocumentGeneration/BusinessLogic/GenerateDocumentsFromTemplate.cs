/*
 * Produces HTML, PDF or plain-text documents by running a formatting template against a root
 * business object through TemplateInterpreter, with PrmServerTextControl as the rendering surface.
 * The HTML, PDF and text methods pass the database context and the two Guids straight to the
 * interpreter. Each logs the attempt and wraps any exception in a NotificationServiceException
 * that keeps the original as its inner exception. The instance-Uid variant loads the
 * ListFormattingTemplate itself from a new object context and turns the serializable instance Uids
 * into GenericBusinessObject items. It then renders through a private helper that creates a text
 * control, interprets into it and saves it as HTML. The only shared state is the injected database
 * context, and each call creates its own interpreter.
 */
using cyviRix.Framework;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject;
using Neo.Core;
using FrameworkBO.FormattingTemplates;
using static FrameworkBO.FormattingTemplates.TemplateInterpreter;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using FrameworkBO.Server.DocumentGeneration.Interfaces;

namespace FrameworkBO.Server.DocumentGeneration.BusinessLogic
{
    public class GenerateDocumentsFromTemplate : IGenerateDocumentsFromTemplate
    {
        /// <summary>
        /// Supplies both the DBContext handed to the interpreter and the default object context
        /// opened by the instance-Uid variant.
        /// </summary>
        private readonly IAppServerDbContext appServerDbContext;

        public GenerateDocumentsFromTemplate(IAppServerDbContext appServerDbContext)
        {
            this.appServerDbContext = appServerDbContext;
        }

        #region IGenerateDocumentsFromTemplate Members
        /// <summary>
        /// Any interpreter exception is logged and rethrown as NotificationServiceException, so
        /// callers see one exception type. A null or empty result is not treated as an error here:
        /// it is only logged and returned, and the caller decides what it means.
        /// </summary>
        public string GenerateAsHtmlUsingTemplateInterpreter(Guid rootObjectUid, Guid formattingTemplateUid)
        {
            TemplateInterpreter templateInterpreter = new TemplateInterpreter();
            string htmlResult = null;

            try
            {
                NotificationLogger.Current
                    .Info($"GenerateAsHtmlUsingTemplateInterpreter: Generating HTML document FormattingTemplateUid: {formattingTemplateUid} RootObjectUid: {rootObjectUid}");

                htmlResult = templateInterpreter.InterpretToHtmlThrows<PrmServerTextControl>(
                                                appServerDbContext.DBContext,
                                                rootObjectUid,
                                                formattingTemplateUid);
            }
            catch (Exception ex)
            {
                NotificationLogger.Current
                    .Error($"GenerateAsHtmlUsingTemplateInterpreter: Unable to generate HTML document FormattingTemplateUid: {formattingTemplateUid} RootObjectUid: {rootObjectUid}", ex);

                throw new NotificationServiceException($"Error generating HTML document using FormattingTemplateUid: {formattingTemplateUid} RootObjectUid: {rootObjectUid}", ex);
            }

            if (string.IsNullOrEmpty(htmlResult))
            {
                NotificationLogger.Current.Info($"GenerateAsHtmlUsingTemplateInterpreter: Document was not generated FormattingTemplateUid: {formattingTemplateUid} RootObjectUid: {rootObjectUid}");
            }
            else
            {
                NotificationLogger.Current.Info($"GenerateAsHtmlUsingTemplateInterpreter: Document has been generated FormattingTemplateUid: {formattingTemplateUid} RootObjectUid: {rootObjectUid}");
            }

            return htmlResult;
        }

        /// <summary>
        /// Unlike the other generators, this method has no try/catch. The ArgumentNullException,
        /// the missing-template exception and anything thrown by type resolution or the interpreter
        /// propagate unchanged. The using block disposes the object context on every exit path.
        /// </summary>
        public string GenerateAsHtmlUsingTemplateInterpreterWithInstanceUids(Guid rootObjectUid, Guid formattingTemplateUid, IEnumerable<SerializeableInstanceUidWithObjectType> instanceUids)
        {
            NotificationLogger.Current.Info($"GenerateAsHtmlUsingTemplateInterpreterWithInstanceUids: Generating HTML document FormattingTemplateUid: {formattingTemplateUid} RootObjectUid: {rootObjectUid}");

            // The check comes after the start is logged, so a null list still leaves an Info entry
            // before the throw.
            if (instanceUids == null)
            {
                throw new ArgumentNullException("instanceUids");
            }

            // Rendering runs inside this using, so the template loaded from the context, including
            // its Context property, is used while the context is still open.
            using (var objectContext = appServerDbContext.GetDefaultObjectContext("IntegrationPartnerRepository.Read"))
            {
                // An empty instance list gives an empty list of business objects, which is still
                // passed on to the interpreter.
                var subObjects = ToGenericBusinessObjectList(instanceUids.ToList());
                var formattingTemplates = new ListFormattingTemplateFactory(objectContext);
                var formattingTemplate = formattingTemplates.FindObject(formattingTemplateUid);

                // A missing template throws instead of returning null, so callers can tell it
                // apart from an empty rendering.
                if (formattingTemplate == null)
                {
                    throw new NotificationServiceException($"Unable to get formatting template {formattingTemplateUid} from the database.");
                }

                var content = BuildContentUsingTemplateInterpreter(
                    formattingTemplate, rootObjectUid, subObjects);

                if (string.IsNullOrEmpty(content))
                {
                    NotificationLogger.Current.Info($"GenerateAsHtmlUsingTemplateInterpreterWithInstanceUids: Document was NOT generated FormattingTemplateUid: {formattingTemplateUid} RootObjectUid: {rootObjectUid}");
                }
                else
                {
                    NotificationLogger.Current.Info($"GenerateAsHtmlUsingTemplateInterpreterWithInstanceUids: Document has been generated FormattingTemplateUid: {formattingTemplateUid} RootObjectUid: {rootObjectUid}");
                }
                return content;
            }
        }

        /// <summary>
        /// documentSettings and aofParameters default to null and reach the interpreter unchanged.
        /// A null byte array is returned without any log entry.
        /// </summary>
        public byte[] GenerateAsPdfUsingTemplateInterpreter(Guid rootObjectUid, Guid formattingTemplateUid, DocumentSaveSettings documentSettings = null, NameValueCollection aofParameters = null)
        {
            TemplateInterpreter templateInterpreter = new TemplateInterpreter();
            byte[] pdfResult = null;

            try
            {
                NotificationLogger.Current.Info("GenerateAsPdfUsingTemplateInterpreter: Generating PDF document.");

                pdfResult = templateInterpreter.InterpretToPDFThrows<PrmServerTextControl>(appServerDbContext.DBContext, rootObjectUid, formattingTemplateUid, documentSettings, aofParameters);
            }
            catch (Exception ex)
            {
                NotificationLogger.Current.Error($"GenerateAsPdfUsingTemplateInterpreter: Unable to generate PDF document rootObjectUid {rootObjectUid}", ex);
 
                throw new NotificationServiceException($"Error generating PDF document using FormattingTemplateUid {formattingTemplateUid}", ex);
            }

            return pdfResult;
        }

        /// <summary>
        /// Has the same shape as the HTML method but calls InterpretToText, and empty output is
        /// returned to the caller as it is.
        /// </summary>
        public string GenerateAsTextUsingTemplateInterpreter(Guid rootObjectUid, Guid formattingTemplateUid)
        {
            TemplateInterpreter templateInterpreter = new TemplateInterpreter();
            string textResult = null;

            try
            {
                NotificationLogger.Current.Info("GenerateAsHtmlUsingTemplateInterpreter: Generating Text document.");

                textResult = templateInterpreter.InterpretToText<PrmServerTextControl>(
                    appServerDbContext.DBContext, rootObjectUid, formattingTemplateUid);
            }
            catch (Exception ex)
            {
                NotificationLogger.Current.Error($"GenerateAsTextUsingTemplateInterpreter: Unable to generate HTML document rootObjectUid {rootObjectUid}", ex);

                throw new NotificationServiceException($"Error generating Text document using FormattingTemplateUid {formattingTemplateUid}", ex);
            }

            return textResult;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The control is created, filled by Interpret and then read back by Save, and these three
        /// calls must stay in that order. The using block disposes the control after Save has
        /// copied the HTML out.
        /// </summary>
        private static string BuildContentUsingTemplateInterpreter(ListFormattingTemplate formattingTemplate, Guid rootObjectUid, IEnumerable< GenericBusinessObject> subObjects)
        {
            string htmlResult;

            TemplateInterpreter templateInterpreter = new TemplateInterpreter();

            using (PrmServerTextControl serverTextControl = new PrmServerTextControl())
            {
                //This must be created explicitly in TXTextControl v23
                serverTextControl.Create();

                // The false flag and the template's own Context are passed as given, and
                // subObjects carries the converted instance Uids alongside the root Uid.
                templateInterpreter.Interpret(
                    formattingTemplate,
                    rootObjectUid,
                    serverTextControl, 
                    false,
                    formattingTemplate.Context,
                    subObjects);

                // Save fills htmlResult through an out parameter. This string is what the public
                // method tests for null or empty.
                serverTextControl.Save(out htmlResult, TXTextControl.StringStreamType.HTMLFormat);
            }

            return htmlResult;
        }

        /// <summary>
        /// ConvertAll keeps order and count: three input Uids give three GenericBusinessObjects in
        /// the same order.
        /// </summary>
        private static List<GenericBusinessObject> ToGenericBusinessObjectList(List<SerializeableInstanceUidWithObjectType> instanceUids)
        {
            return instanceUids.ConvertAll(ConvertInstance);
        }

        /// <summary>
        /// Resolves ObjectType through TypeResolver by partial name, passing true, and copies the
        /// Uid unchanged.
        /// </summary>
        private static GenericBusinessObject ConvertInstance(SerializeableInstanceUidWithObjectType instanceUid)
        {
            return new GenericBusinessObject
            {
                BusinessObjectType = Framework.Activation.TypeResolver.GetTypeWithPartialName(instanceUid.ObjectType, true),
                Uid = instanceUid.Uid
            };
        }
        #endregion
    }
}
