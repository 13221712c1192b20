/*
 * Renders a text message for one person from a formatting template. It registers under the message
 * type "text" and, unlike the email and portal creators, produces plain text rather than HTML.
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
    public class TextBehavioralHealthMessageDocumentCreator : IBehavioralHealthMessageDocumentCreator
    {
        /// <summary>
        /// The name the factory matches is set here; the public setter allows it to be changed
        /// afterwards.
        /// </summary>
        public TextBehavioralHealthMessageDocumentCreator()
        {
            MessageType = "text";
        }

        public string MessageType { get; set; }

        public string GenerateDocument(ObjectContext objectContext, Person person, FormattingTemplateId formattingTemplateId)
        {
            BatchProcessLogger.Current.Info("TextBehavioralHealthMessageDocumentCreator: Creating Text message using formatting template " + formattingTemplateId.Uid + " name " + formattingTemplateId.Name);
            

            TemplateInterpreter templateInterpreter = new TemplateInterpreter();
            // The DBContext is built from the server and database of the object context's data
            // store for the interpreter's use.
            DBContext dbContext = new DBContext(objectContext.DbDataStore.DatabaseServer, objectContext.DbDataStore.Database);
            try
            {
                // InterpretToText yields plain text. Any exception it raises is rewrapped as
                // BatchProcessDetailException with the original as the inner exception.
                string document = templateInterpreter.InterpretToText<PrmServerTextControl>(dbContext, person.PersonUid, formattingTemplateId.Uid);
                return document;
            }
            catch (Exception e)
            {
                throw new BatchProcessDetailException("Unable to generate document for text message", e);
            }
        }
    }
}
