/*
 * Email support made of three parts: an extension that wraps a confirmation link in an anchor tag,
 * an IEmailSender that completes without sending anything, and an SMTP helper. The helper sends
 * one EmailModel using values from the SMTP configuration section, with the admin address given
 * separately.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity.UI.Services;
using System.Text.Encodings.Web;
using Microsoft.Extensions.Configuration;
using System.Net.Mail;
using TORSATRA.Data;

namespace TORSATRA.Services
{
	public static class EmailSenderExtensions
	{
		/// <summary>
		/// The link is HTML-encoded so quotes inside it cannot close the href attribute early.
		/// </summary>
		public static Task SendEmailConfirmationAsync(this IEmailSender emailSender, string email, string link)
		{
			return emailSender.SendEmailAsync(email, "Confirm your email",
				$"Please confirm your account by clicking this link: <a href='{HtmlEncoder.Default.Encode(link)}'>link</a>");
		}
	}
	public class EmailSender : IEmailSender
	{
		public Task SendEmailAsync(string email, string subject, string message)
		{
			// Returns an already completed task, so mail sent through IEmailSender goes nowhere.
			return Task.CompletedTask;
		}
	}

	public class EmailHelper
	{
		private string _host;
		private string _from;
		private string _alias;
		private string _pass;
		private int _port; 
		private string _adminEmail;
		/// <summary>
		/// Reads Host, From, Alias, Pass and Port under SMTP; int.Parse throws if Port is missing
		/// or not a number.
		/// </summary>
		public EmailHelper(IConfiguration iConfiguration,string adminEmail)
		{
			_host = iConfiguration.GetSection("SMTP").GetSection("Host").Value;
			_adminEmail = adminEmail;
			_from = iConfiguration.GetSection("SMTP").GetSection("From").Value;
			_alias = iConfiguration.GetSection("SMTP").GetSection("Alias").Value;
			_pass = iConfiguration.GetSection("SMTP").GetSection("Pass").Value;
			_port = int.Parse(iConfiguration.GetSection("SMTP").GetSection("Port").Value);
		}
		public string From => _from;

		public void SendEmail(EmailModel emailModel)
		{
			try
			{
                // Uses a new client per message, disposed after Send, and logs in with the From
                // address and Pass.
                using (SmtpClient client = new SmtpClient(_host, _port))
                {
                    client.Credentials = new System.Net.NetworkCredential(_from, _pass);
                    MailMessage mailMessage = new MailMessage();
                    mailMessage.From = new MailAddress(_from, _alias);
                    mailMessage.BodyEncoding = System.Text.Encoding.UTF8;
                    // To.Add parses the string and throws on a malformed address.
                    mailMessage.To.Add(emailModel.To);
                    mailMessage.Body = emailModel.Message;
                    mailMessage.Subject = emailModel.Subject;
                    mailMessage.IsBodyHtml = emailModel.IsBodyHtml;
                    // Requests a delivery-status notice on success, and the
                    // Disposition-Notification-To header asks the recipient's mail client to send
                    // a read receipt to the admin address.
                    mailMessage.DeliveryNotificationOptions = DeliveryNotificationOptions.OnSuccess;
                    mailMessage.Headers.Add("Disposition-Notification-To", _adminEmail);

                    client.Send(mailMessage);
                }

            }
            catch (Exception)
			{
				throw;
			}
		}
	}

	/// <summary>
	/// Immutable message data: all four values are set once in the constructor.
	/// </summary>
	public class EmailModel
	{
		public EmailModel(string to, string subject, string message, bool isBodyHtml)
		{
			To = to;
			Subject = subject;
			Message = message;
			IsBodyHtml = isBodyHtml;
		} 
		public string To { get; }
		public string Subject { get; }
		public string Message { get; }
		public bool IsBodyHtml { get; }
	}
}
