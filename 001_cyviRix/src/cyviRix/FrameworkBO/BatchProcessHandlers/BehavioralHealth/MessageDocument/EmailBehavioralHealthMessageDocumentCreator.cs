/*
 * Renders an email body for one person as HTML from a formatting template. It registers under the
 * message type "email" so the creator factory can find it by that name.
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
    public class EmailBehavioralHealthMessageDocumentCreator : IBehavioralHealthMessageDocumentCreator
    {
        /// <summary>
        /// MessageType has a public setter, so changing it after construction changes which name
        /// the factory matches.
        /// </summary>
        public EmailBehavioralHealthMessageDocumentCreator()
        {
            MessageType = "email";
        }

        public string MessageType { get; set; }

        public string GenerateDocument(ObjectContext objectContext, Person person, FormattingTemplateId formattingTemplateId)
        {
            BatchProcessLogger.Current.Info("EmailBehavioralHealthMessageDocumentCreator: Creating Email message using formatting template " + formattingTemplateId.Uid + " name " + formattingTemplateId.Name);


            TemplateInterpreter templateInterpreter = new TemplateInterpreter();
            // The template interpreter takes a DBContext, so one is built from the server and
            // database of the object context's data store.
            DBContext dbContext = new DBContext(objectContext.DbDataStore.DatabaseServer, objectContext.DbDataStore.Database);
            try
            {
                // Any exception from interpretation is rewrapped as BatchProcessDetailException,
                // with the original as the inner exception. This turns it into the type the send
                // command records per patient.
                string document = templateInterpreter.InterpretToHtmlThrows<PrmServerTextControl>(dbContext, person.PersonUid, formattingTemplateId.Uid);
                return document;
            }
            catch (Exception e)
            {

                throw new BatchProcessDetailException("Unable to generate document for email", e);
            }
        }

    }
}
