/*
 * Fills an RTF template for a task message through TemplateInterpreter and a PrmServerTextControl.
 * A ListDataFormatter binds root object type Message to MessageContentSource with its Header and
 * Text fields. The template's field codes Message.Header and Message.Text are replaced by those
 * values in the control's text.
 */
using System;
using System.IO;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.Host;
using FrameworkBO.Util.DataFormatters;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Templates
{
    [Collection("Start")]
    public class MessageTemplateTests
    {
        // A task message's template: the header and urgency come from the message, the text from its task part.
        [Fact]
        public void TaskMessageTemplateShowsTheTasksNote()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                // The task message type's list row is created under its system uid, so the
                // message's MessageTypeUid refers to a stored row.
                new ListMessageTypeFactory(oc).CreateObject(SystemGuid.TaskMessageType).Name = "Task";
                Message message = new MessageFactory(oc).CreateObject();
                message.MessageTypeUid = SystemGuid.TaskMessageType;
                message.Header = "Call the lab";
                message.CreatedDateTime = new DateTime(2026, 3, 2, 9, 30, 0);
                message.DateToBeCompleted = new DateTime(2026, 3, 4);
                // The task is created with the message's uid and also points back to it through
                // MessageUid. Its Note is what the Text field is expected to show.
                MessageTask task = new MessageTaskFactory(oc).CreateObject(message.MessageUid);
                task.MessageUid = message.MessageUid;
                task.Note = "Ask for the potassium result & fax it";

                ListDataFormatter formatter = new ListDataFormatterFactory(oc).CreateObject();
                formatter.Name = "Message";
                formatter.RootObjectType = "Message";
                formatter.ContentSourceAssemblyQualifiedName = typeof(MessageContentSource).AssemblyQualifiedName;
                formatter.FieldDefinition = "<Fields><Field Name=\"Header\"/><Field Name=\"Text\"/></Fields>";

                ListFormattingTemplate template = new ListFormattingTemplateFactory(oc).CreateObject();
                template.Name = "Task sheet";
                template.RootObjectType = "Message";
                // Each field is an RTF field whose instruction names Message and the field, and
                // whose result text is a placeholder that the interpreter replaces.
                template.Template = @"{\rtf1\ansi Subject: {\field{\*\fldinst Message.Header}{\fldrslt Header}}\par "
                    + @"Text: {\field{\*\fldinst Message.Text}{\fldrslt Text}}}";
                oc.SaveChanges();

                var interpreter = new TemplateInterpreter(new TemplateInterpreter.UIParameters { UseContextObjects = true });
                using (var textControl = new PrmServerTextControl())
                {
                    // The control is created before Interpret writes into it.
                    textControl.Create();
                    interpreter.Interpret(template, message.MessageUid, textControl, new RPNOptions(), oc);

                    Assert.Contains("Subject: Call the lab", textControl.Text);
                    // The ampersand in the note must come through exactly as written.
                    Assert.Contains("Ask for the potassium result & fax it", textControl.Text);
                }
            }
        }
    }
}
