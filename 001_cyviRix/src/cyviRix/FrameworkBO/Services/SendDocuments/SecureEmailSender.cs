/*
 * Sends a secure email through the injected mail handler. The sender and recipients come from the
 * recipient's secure message settings, and the credentials supply the url, username, password and
 * port. A missing from address, an empty recipient list or a missing port aborts with
 * SendDocumentOperationAbortedException. SMTP, null-argument and invalid-operation failures from
 * the handler are wrapped in that same exception type. objectContext is accepted but not used.
 */
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.SecureEmail;
using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;

namespace cyviRix.FrameworkBO.Services.SendDocuments
{
  public class SecureEmailSender : ISecureEmailSender
  {
    private readonly IMailMessageHandler mailMessageHandler;

    public SecureEmailSender(IMailMessageHandler mailMessageHandler)
    {
      this.mailMessageHandler = mailMessageHandler;
    }

    public void Send(ObjectContext objectContext,SendDocumentSendData sendData, Dictionary<string, byte[]> attachments, ProtectedTrustCredentials credentials)
    {
      // The from address is checked before the To field is parsed, so a missing sender throws
      // first.
      string from = GetCurrentUserEmail(sendData);

      List<string> to = GetEmailList(sendData);

      SendMessage(
        to: to,
        from: from,
        subject: sendData.Message.Subject,
        body: sendData.Message.Message,
        attachments: attachments,
        credentials: credentials,
        isTestActive: sendData.Recipient.SecureMessage.IsTestActive
      );
    }

    private string GetCurrentUserEmail(SendDocumentSendData sendData)
    {
      if (!string.IsNullOrWhiteSpace(sendData.Recipient.SecureMessage.FromEmailAddress))
      {
        return sendData.Recipient.SecureMessage.FromEmailAddress;
      }

      throw new SendDocumentOperationAbortedException("Secure Email requires a From Email Address!");
    }

    private List<string> GetEmailList(SendDocumentSendData sendData)
    {
      List<string> emailList = new List<string>();
      
      // Semicolons take precedence: "a@x;b@y,c@z" splits into "a@x" and "b@y,c@z", and commas are
      // split only when no semicolon is present.
      if (sendData.Recipient.SecureMessage.ToEmailAddress.Contains(';'))
      {
        emailList = sendData.Recipient.SecureMessage.ToEmailAddress.Split(';').ToList();  
      }
      else if (sendData.Recipient.SecureMessage.ToEmailAddress.Contains(','))
      {
        emailList = sendData.Recipient.SecureMessage.ToEmailAddress.Split(',').ToList();
      }
      else
      {
        emailList.Add(sendData.Recipient.SecureMessage.ToEmailAddress);
      }

      // Blank entries are dropped and the rest trimmed, so "a@x; ;b@y;" becomes ["a@x", "b@y"].
      emailList = emailList
                    .Where(email => !string.IsNullOrWhiteSpace(email))
                    .Select(email => email.Trim())
                    .ToList();

      // Also reached when the whole field was blank.
      if (emailList.Count <= 0) 
        throw new SendDocumentOperationAbortedException("Secure Email requires a To Email Address!");
      return emailList;
    }
    
    private void SendMessage(List<string> to, string from, string subject, string body, Dictionary<string, byte[]> attachments, 
      ProtectedTrustCredentials credentials, bool isTestActive)
    {
      try
      {
        // This exception is not one of the filtered types below, so it passes out of the catch
        // unwrapped.
        if (!credentials.Port.HasValue) throw new SendDocumentOperationAbortedException("Secure Email Credentials requires a port!");

        // isTest carries the recipient's IsTestActive flag to the handler.
        mailMessageHandler.Send(to, from, subject, body, attachments, 
          url: credentials.Url, username: credentials.Username, password: credentials.Password, port: credentials.Port.Value,
          isTest: isTestActive
        );
      }
      catch (Exception exception) when (exception is SmtpException || 
                                        exception is ArgumentNullException ||
                                        exception is  InvalidOperationException)
      {
        string errorMessage = "Secure Email Send Failed: " + exception.Message;
        
        throw new SendDocumentOperationAbortedException(errorMessage, exception);
      }
    }
  }
}
