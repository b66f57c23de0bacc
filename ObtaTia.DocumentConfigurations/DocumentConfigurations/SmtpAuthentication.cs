/*
 * Enumerates three authentication choices; members get default values 0, 1 and 2.
 */
using System.Xml.Serialization;

namespace ObtaTia.DocumentConfigurations.DocumentConfigurations
{
    public enum SmtpAuthentication
    {
        None,
        Windows,
        ProvideCredentials
    }
}
