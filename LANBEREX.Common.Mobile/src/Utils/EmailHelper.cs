/*
 * Opens the email composer with a subject and body.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace LANBEREX.Common.Mobile.Utils
{
  public class EmailHelper
  {
    public static void SendEmailMessage(string subject, string body)
    {
      try
      {
        Task task = Email.ComposeAsync(new EmailMessage()
        {
          Subject = subject,
          Body = body
        });
        // The method does not wait for the composer. Synchronous failures are swallowed, so
        // callers get no success or failure signal.
        task.ContinueWith(t => { });
      }
      catch (Exception)
      {
      }
    }
  }
}
