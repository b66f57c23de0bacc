using ObtaTia.DocumentLibrary.Documents;

namespace ObtaTia.DocumentConfigurations.DocumentConfigurations
{
	/// <summary>A document of the SMTP settings that notifications are sent with.</summary>
	public class EmailNotificationConfiguration : Common
	{
		public string SmtpServer { get; set; }
		public int Port { get; set; } = 25;
		public bool EnableSsl { get; set; }
		public string From { get; set; }
		public string To { get; set; }
		public SmtpAuthentication Authentication { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
	}
}
