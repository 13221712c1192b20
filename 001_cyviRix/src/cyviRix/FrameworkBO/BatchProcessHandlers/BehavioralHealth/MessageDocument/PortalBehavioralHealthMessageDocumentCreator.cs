/*
 * Renders a portal message for one person as HTML from a formatting template. It registers under
 * the message type "portal", which is the name the creator factory matches on.
 */
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;
using Neo.Core;
using System;
using FrameworkBO.FormattingTemplates;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.MessageDocument
{
    public class PortalBehavioralHealthMessageDocumentCreator : IBehavioralHealthMessageDocumentCreator
    {
        /// <summary>
        /// The type name is fixed here, but the public setter can change what the factory matches.
        /// </summary>
        public PortalBehavioralHealthMessageDocumentCreator()
        {
            MessageType = "portal";
        }

        public string MessageType { get; set; }

        public string GenerateDocument(ObjectContext objectContext, Person person, FormattingTemplateId formattingTemplateId)
        {
            BatchProcessLogger.Current.Info("PortalBehavioralHealthMessageDocumentCreator: Creating Portal message using formatting template " + formattingTemplateId.Uid + " name " + formattingTemplateId.Name);
            

            TemplateInterpreter templateInterpreter = new TemplateInterpreter();
            // A separate DBContext is built from the object context's data store server and
            // database because the interpreter takes that type.
            DBContext dbContext = new DBContext(objectContext.DbDataStore.DatabaseServer, objectContext.DbDataStore.Database);
            try
            {
                // Uses the throwing HTML interpreter; any failure it raises is rewrapped below as
                // BatchProcessDetailException, with the original kept as the inner exception.
                string document = templateInterpreter.InterpretToHtmlThrows<PrmServerTextControl>(dbContext, person.PersonUid, formattingTemplateId.Uid);
                return document;
            }
            catch (Exception e)
            {

                throw new BatchProcessDetailException("Unable to generate document for portal message", e);
            }
        }
    }
}
