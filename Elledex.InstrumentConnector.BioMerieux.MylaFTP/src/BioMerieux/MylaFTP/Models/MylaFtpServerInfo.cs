/*
 * Holds the host, port, credentials, root directory and timeout for one FTP server, with Timeout
 * starting at 30.
 */
namespace Elledex.InstrumentConnector.BioMerieux.MylaFTP.Models;

public class MylaFtpServerInfo
{
    public string Host { get; set; }

    public int Port { get; set; }

    public string Username { get; set; }

    public string Password { get; set; }

    public string RootDir { get; set; }

    public int? Timeout { get; set; } = 30;
}
