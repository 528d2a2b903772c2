/*
 * Registration details a transfer component reports about itself, plus a hash derived from its
 * identifying fields.
 */
using System;
using Elledex.Utils;

namespace Elledex.LisDataTransfer.Modes
{
  public class LisDataTransferRegisterInfoModel
  {
    public string Id { get; set; }

    public string DisplayName { get; set; }

    public string Version { get; set; }

    public string[] CompatibleVersions { get; set; }

    public DateTime ReleaseTime { get; set; }

    public string Author { get; set; }

    public string Production { get; set; }

    public string Comment { get; set; }

    public string UpdateLogs { get; set; }

    /// <summary>
    /// Recomputed on every read from Id, Version, ReleaseTime as yyyy-MM-dd HH:mm:ss, Production
    /// and Author joined by '+'. DisplayName, CompatibleVersions, Comment and UpdateLogs do not
    /// affect it.
    /// </summary>
    public string HashCode => EncryptionHelper.GetMD5String(this.Id + "+" + this.Version + "+" + this.ReleaseTime.ToString("yyyy-MM-dd HH:mm:ss") + "+" + this.Production + "+" + this.Author);
  }
}
