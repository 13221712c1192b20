/*
 * Turns a batch-process parameter XML document into send settings for a patient marketing
 * notification. Each setting comes from a direct Control child of the root, found by its Name
 * attribute. The value is read from that control's Value or Guid attribute. Convert checks the
 * document shape first, then fills the template and channel settings, and checks the email subject
 * last. The helpers return null, false or Guid.Empty when a control is missing.
 */
namespace cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing
{
   using System;
   using System.Xml.Linq;
   using System.Xml.XPath;
   using Util.BatchProcessing.PatientMarketing;
   using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;

   internal class PatientMarketingSendParameterCreator : IPatientMarketingSendParameterCreator
   {
      public PatientMarketingSendParameters Convert(XDocument xd)
      {
         // A document with no root element cannot hold any controls, so it is rejected before any
         // XPath query runs.
         if (xd.Root == null)
         {
            throw new ArgumentNullException(nameof(xd), " Empty or Invalid XML Content.");
         }

         // The groupDocument control is only checked for presence; its content is not read here.
         var groupDocument = xd.Root.XPathSelectElement("./Control[@Name='groupDocument']");

         if (groupDocument == null)
         {
            throw new ArgumentException("BatchProcess Parameters missing groupDocument content.");
         }

         // template controls
         var p = new PatientMarketingSendParameters
                 {
                    FormattingTemplateId = new FormattingTemplateId
                                           {
                                              Uid = GetFormattingTemplateUid(xd, "findNotificationFormattingTemplate"),
                                              Name = GetFormattingTemplateName(xd, "findNotificationFormattingTemplate")
                                           },
                    SendAsEmailAllowed = GetAttributeBoolValue(xd, "radioNotificationTypeEmailOnly"),
                    SendAsTextAllowed = GetAttributeBoolValue(xd, "radioNotificationOnlyTextOnly")
                 };

         // The "all" radio overrides both channel flags, even if the email-only and text-only
         // values were false.
         if (GetAttributeBoolValue(xd, "radioNotificationTypeAll"))
         {
            p.SendAsEmailAllowed = true;
            p.SendAsTextAllowed = true;
         }

         p.EmailSubject = GetAttributeValue(xd, "textEmailSubject");

         // A subject is required only when email sending ends up allowed; text-only sends may omit
         // it.
         if (string.IsNullOrEmpty(p.EmailSubject) && p.SendAsEmailAllowed)
         {
            throw new InvalidOperationException("No Subject specified for Email Message.");
         }

         return p;
      }

      private string GetFormattingTemplateName(XDocument xd, string controlName)
      {
         var templateControl = xd.Root.XPathSelectElement($"./Control[@Name='{controlName}']");

         // A missing control or a missing Value attribute both give a null name.
         var name = templateControl == null ? null : (string)templateControl.Attribute("Value");

         return name;
      }

      private Guid GetFormattingTemplateUid(XDocument xd, string controlName)
      {
         var templateControl = xd.Root.XPathSelectElement($"./Control[@Name='{controlName}']");

         var uidValue = templateControl == null ? null : (string)templateControl.Attribute("Guid");

         // A missing control or an empty Guid attribute gives Guid.Empty. A non-empty value that
         // is not a valid Guid makes Guid.Parse throw a FormatException.
         return string.IsNullOrEmpty(uidValue) ? Guid.Empty : Guid.Parse(uidValue);
      }

      private bool GetAttributeBoolValue(XDocument xd, string controlName)
      {
         var templateControl = xd.Root.XPathSelectElement($"./Control[@Name='{controlName}']");

         var returnValue = templateControl == null ? null : (string)templateControl.Attribute("Value");

         // The comparison is case-sensitive. Value "false" gives false and a missing control gives
         // false. Both "true" and "False" give true.
         return !string.IsNullOrEmpty(returnValue) && !returnValue.Equals("false");
      }

      private string GetAttributeValue(XDocument xd, string controlName)
      {
         var templateControl = xd.Root.XPathSelectElement($"./Control[@Name='{controlName}']");

         var returnValue = templateControl == null ? null : (string)templateControl.Attribute("Value");

         return returnValue;
      }
   }
}
