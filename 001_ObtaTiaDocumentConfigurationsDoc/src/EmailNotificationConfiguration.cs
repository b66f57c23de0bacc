using ObtaTia.DocumentLibrary.Documents;

namespace ObtaTia.DocumentConfigurations.DocumentConfigurations
{
	/// <summary>A document of the SMTP settings that notifications are sent with.</summary>
	public class EmailNotificationConfiguration : Common
	{
		public string SmtpServer;
		public int Port = 25;
		public bool EnableSsl;
		public string From;
		public string To;
		public SmtpAuthentication Authentication;
		public string UserName;
		public string Password;
	}
}
