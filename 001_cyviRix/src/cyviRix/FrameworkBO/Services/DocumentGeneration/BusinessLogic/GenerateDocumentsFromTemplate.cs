/*
 * Turns a formatting template plus a root object into HTML, PDF or text through the template
 * interpreter, using the injected provider's database context. The HTML, PDF and text methods each
 * create a fresh interpreter and log the attempt. They wrap any failure in a
 * NotificationServiceException that keeps the original as its inner exception. The instance-uid
 * variant instead loads the template itself, converts the given uid and type pairs into generic
 * business objects, and renders through a server text control saved as HTML. Empty results are
 * logged but still returned, so callers decide whether that is an error.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Framework.Activation;
using Neo.Core;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.MobileNeo;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces;
using NotificationLogging = cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject;

#endregion

namespace cyviRix.FrameworkBO.Services.DocumentGeneration.BusinessLogic
{
    public class GenerateDocumentsFromTemplate : IGenerateDocumentsFromTemplate
    {
        /// <summary>
        /// Supplies both the DBContext handed to the interpreter and the default object context
        /// used by the instance-uid path.
        /// </summary>
        private readonly IDBContextProvider dbContextProvider;

        public GenerateDocumentsFromTemplate(IDBContextProvider dbContextProvider)
        {
            this.dbContextProvider = dbContextProvider;
        }

        /// <summary>
        /// Returns whatever InterpretToHtmlThrows yields, which may be null or empty; only
        /// exceptions are converted, never an empty result.
        /// </summary>
        public string GenerateAsHtmlUsingTemplateInterpreter(Guid rootObjectUid, Guid formattingTemplateUid)
        {
            var templateInterpreter = new TemplateInterpreter();
            string htmlContent = null;
            try
            {
                NotificationLogging.NotificationLogger.Current.Info(
                    $@"GenerateAsHtmlUsingTemplateInterpreter: Generating HTML document FormattingTemplateUid: {
                            formattingTemplateUid
                        } RootObjectUid: {rootObjectUid}");

                htmlContent = templateInterpreter.InterpretToHtmlThrows<PrmServerTextControl>(dbContextProvider.DBContext, rootObjectUid, formattingTemplateUid);
            }
            catch (Exception e)
            {
                // Logged before rethrowing, so the failing template and root uids are recorded
                // even if the caller drops the exception.
                NotificationLogging.NotificationLogger.Current.Error(
                    $@"GenerateAsHtmlUsingTemplateInterpreter: Unable to generate HTML document FrmattingTemplateUid: {
                            formattingTemplateUid
                        } RootObjectUid: {rootObjectUid}", e);
                throw new NotificationServiceException(
                    $@"Error generating HTML document using FormattingTemplateUid: {formattingTemplateUid
                        } RootObjectUid: {rootObjectUid}", e);
            }
            // An empty document raises no exception here; the outcome is only logged and the same
            // value is returned.
            if (string.IsNullOrEmpty(htmlContent))
            {
                NotificationLogging.NotificationLogger.Current.Info(
                    $@"GenerateAsHtmlUsingTemplateInterpreter: Document was not generated FormattingTemplateUid: {
                            formattingTemplateUid
                        } RootObjectUid: {rootObjectUid}");
            }
            else
            {
                NotificationLogging.NotificationLogger.Current.Info(
                    $@"GenerateAsHtmlUsingTemplateInterpreter: Document has been generated FormattingTemplateUid: {
                            formattingTemplateUid
                        } RootObjectUid: {rootObjectUid}");
            }

            return htmlContent;
        }

        /// <summary>
        /// Renders with an explicit list of sub-objects instead of letting the interpreter resolve
        /// them from the root. The null check runs after the first log line, so a null list is
        /// still logged as an attempt.
        /// </summary>
        public string GenerateAsHtmlUsingTemplateInterpreterWithInstanceUids(Guid rootObjectUid,
            Guid formattingTemplateUid, IEnumerable<SerializeableInstanceUidWithObjectType> instanceUids)
        {
            NotificationLogging.NotificationLogger.Current.Info(
                $@"GenerateAsHtmlUsingTemplateInterpreterWithInstanceUids: Generating HTML document FormattingTemplateUid: {
                        formattingTemplateUid
                    } RootObjectUid: {rootObjectUid}");

            if (instanceUids == null)
            {
                throw new ArgumentNullException(nameof(instanceUids));
            }

            // This context is used only to look up the template and is disposed when the method
            // returns; rendering uses the template's own Context.
            using (ObjectContext context = dbContextProvider.GetDefaultObjectContext("IntegrationPartnerRepository.Read"))
            {
                // Each pair becomes one generic object in the same order; an empty list yields an
                // empty list.
                List<GenericBusinessObject> genericBusinessObjects = ToGenericBusinessObjectList(
                    instanceUids.ToList());

                ListFormattingTemplate formattingTemplate =
                    new ListFormattingTemplateFactory(context).FindObject(formattingTemplateUid);

                // A missing template is the one case this method turns into
                // NotificationServiceException; errors from rendering propagate unwrapped.
                if (formattingTemplate == null)
                {
                    throw new NotificationServiceException(
                        $@"Unable to get formatting template {formattingTemplateUid} from the database.");
                }
                string htmlContent = BuildContentUsingTemplateInterpreter(formattingTemplate, rootObjectUid,
                    genericBusinessObjects);

                if (string.IsNullOrEmpty(htmlContent))
                {
                    NotificationLogging.NotificationLogger.Current.Info(
                        $@"GenerateAsHtmlUsingTemplateInterpreterWithInstanceUids: Document was NOT generated FormattingTemplateUid: {
                                formattingTemplateUid
                            } RootObjectUid: {rootObjectUid}");
                }
                else
                {
                    NotificationLogging.NotificationLogger.Current.Info(
                        $@"GenerateAsHtmlUsingTemplateInterpreterWithInstanceUids: Document has been generated FormattingTemplateUid: {
                                formattingTemplateUid
                            } RootObjectUid: {rootObjectUid}");
                }

                return htmlContent;
            }
        }

        /// <summary>
        /// The optional save settings and parameter collection are passed through unchanged, and
        /// are null when omitted. The byte array is returned as produced, without a null check.
        /// </summary>
        public byte[] GenerateAsPdfUsingTemplateInterpreter(Guid rootObjectUid, Guid formattingTemplateUid, TemplateInterpreter.DocumentSaveSettings documentSettings = null, NameValueCollection aofParameters = null)
        {
            var templateInterpreter = new TemplateInterpreter();
            byte[] pdfDocument = null;
            try
            {
                NotificationLogging.NotificationLogger.Current.Info(
                    "GenerateAsPdfUsingTemplateInterpreter: Generating PDF document.");

                pdfDocument = templateInterpreter.InterpretToPDFThrows<PrmServerTextControl>(dbContextProvider.DBContext,
                    rootObjectUid, formattingTemplateUid, documentSettings, aofParameters);
            }
            catch (Exception e)
            {
                NotificationLogging.NotificationLogger.Current.Error(
                    $@"GenerateAsPdfUsingTemplateInterpreter: Unable to generate PDF document rootObjectUid {
                            rootObjectUid
                        }", e);
                throw new NotificationServiceException(
                    $@"Error generating PDF document using FormattingTemplateUid {formattingTemplateUid}", e);
            }

            return pdfDocument;
        }

        /// <summary>
        /// Follows the same pattern as the HTML method but calls InterpretToText; the result is
        /// returned without checking for empty content.
        /// </summary>
        public string GenerateAsTextUsingTemplateInterpreter(Guid rootObjectUid, Guid formattingTemplateUid)
        {
            var templateInterpreter = new TemplateInterpreter();
            string htmlContent = null;
            try
            {
                NotificationLogging.NotificationLogger.Current.Info(
                    "GenerateAsHtmlUsingTemplateInterpreter: Generating Text document.");
                htmlContent =
                    templateInterpreter.InterpretToText<PrmServerTextControl>(dbContextProvider.DBContext, rootObjectUid,
                        formattingTemplateUid);
            }
            catch (Exception e)
            {
                NotificationLogging.NotificationLogger.Current.Error(
                    $@"GenerateAsTextUsingTemplateInterpreter: Unable to generate HTML document rootObjectUid {
                            rootObjectUid
                        }", e);
                throw new NotificationServiceException(
                    $@"Error generating Text document using FormattingTemplateUid {formattingTemplateUid}", e);
            }

            return htmlContent;
        }

        /// <summary>
        /// Creates a server text control and calls Create on it before interpreting into it, then
        /// saves its content as HTML. The control is disposed when the using block ends, after the
        /// HTML string has been taken out.
        /// </summary>
        private static string BuildContentUsingTemplateInterpreter(ListFormattingTemplate formattingTemplate,
            Guid rootObjectUid, IEnumerable<GenericBusinessObject> subObjects)
        {
            string htmlContent;
            var templateInterpreter = new TemplateInterpreter();
            using (var textControl = new PrmServerTextControl())
            {
                textControl.Create();
                // The interpreter receives the template's own Context rather than the caller's
                // object context, together with the sub-objects list.
                templateInterpreter.Interpret(
                    formattingTemplate,
                    rootObjectUid,
                    textControl,
                    false,
                formattingTemplate.Context, subObjects);
                textControl.Save(out htmlContent, TXTextControl.StringStreamType.HTMLFormat);
            }
            return htmlContent;
        }
        /// <summary>
        /// ConvertAll builds a new list of the same length and order as the input.
        /// </summary>
        private static List<GenericBusinessObject> ToGenericBusinessObjectList(
            List<SerializeableInstanceUidWithObjectType> instanceUids)
        {
            List<GenericBusinessObject> convertedList =
                instanceUids.ConvertAll(ConvertInstance);
            return convertedList;
        }

        /// <summary>
        /// The object type is resolved from the stored type name by partial name; the uid is copied
        /// across unchanged.
        /// </summary>
        private static GenericBusinessObject ConvertInstance(SerializeableInstanceUidWithObjectType instanceUid)
        {
            var genericBusinessObject = new GenericBusinessObject
            {
                BusinessObjectType = TypeResolver.GetTypeWithPartialName(instanceUid.ObjectType, true),
                Uid = instanceUid.Uid
            };
            return genericBusinessObject;
        }
    }
}
