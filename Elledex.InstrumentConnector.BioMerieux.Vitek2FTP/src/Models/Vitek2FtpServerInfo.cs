/*
 * Holds the FTP server connection fields that Vitek2FtpConfigInfo exports and reloads under
 * "FtpServer." keys; Timeout starts at 30.
 */
namespace Elledex.InstrumentConnector.BioMerieux.Vitek2FTP.Models
{
    public class Vitek2FtpServerInfo
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string RootDir { get; set; }

        public int? Timeout { get; set; } = 30;
    }
}
