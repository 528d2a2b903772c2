/*
 * Holds a dictionary file name, a cache duration and FTP server settings, and converts them to and
 * from a flat string dictionary. Server fields use dotted keys such as "FtpServer.Host", built
 * with nameof. Renaming a property therefore changes its key, and dictionaries built with the old
 * name no longer match it. Both methods read through FtpServer, so it must be assigned before
 * either is called, or a NullReferenceException follows.
 */
using System;
using System.Collections.Generic;

namespace Elledex.InstrumentConnector.BioMerieux.MylaFTP.Models;

public class MylaFtpConfigInfo
{
    public string DictDbFileName { get; set; }

    public int DictCacheSeconds { get; set; }

    public MylaFtpServerInfo FtpServer { get; set; }

    public IDictionary<string, string> GetKeyValueDictionary()
    {
        // Writes all eight keys whether or not their values are set. A null Timeout is written as
        // "30", so a round trip through SetFromKeyValueDictionary turns a null timeout into 30.
        return new Dictionary<string, string>
        {
            [nameof(DictDbFileName)] = DictDbFileName,
            [nameof(DictCacheSeconds)] = DictCacheSeconds.ToString(),

            [nameof(FtpServer) + "." + nameof(FtpServer.Host)] = FtpServer.Host,
            [nameof(FtpServer) + "." + nameof(FtpServer.Port)] = FtpServer.Port.ToString(),
            [nameof(FtpServer) + "." + nameof(FtpServer.Username)] = FtpServer.Username,
            [nameof(FtpServer) + "." + nameof(FtpServer.Password)] = FtpServer.Password,
            [nameof(FtpServer) + "." + nameof(FtpServer.RootDir)] = FtpServer.RootDir,
            [nameof(FtpServer) + "." + nameof(FtpServer.Timeout)] = (FtpServer.Timeout ?? 30).ToString(),
        };
    }

    /// <summary>
    /// Applies only the keys that are present and leaves the other properties unchanged, so a
    /// partial dictionary acts as a partial update. Keys are handled one after another. A
    /// non-integer DictCacheSeconds or Port value makes Convert.ToInt32 throw, and properties set
    /// before that point keep their new values.
    /// </summary>
    public void SetFromKeyValueDictionary(IDictionary<string, string> keyValues)
    {
        if (keyValues.ContainsKey(nameof(DictDbFileName)))
        {
            DictDbFileName = keyValues[nameof(DictDbFileName)];
        }

        if (keyValues.ContainsKey(nameof(DictCacheSeconds)))
        {
            DictCacheSeconds = Convert.ToInt32(keyValues[nameof(DictCacheSeconds)]);
        }

        if (keyValues.ContainsKey(nameof(FtpServer) + "." + nameof(FtpServer.Host)))
        {
            FtpServer.Host = keyValues[nameof(FtpServer) + "." + nameof(FtpServer.Host)];
        }

        if (keyValues.ContainsKey(nameof(FtpServer) + "." + nameof(FtpServer.Port)))
        {
            FtpServer.Port = Convert.ToInt32(keyValues[nameof(FtpServer) + "." + nameof(FtpServer.Port)]);
        }

        if (keyValues.ContainsKey(nameof(FtpServer) + "." + nameof(FtpServer.Username)))
        {
            FtpServer.Username = keyValues[nameof(FtpServer) + "." + nameof(FtpServer.Username)];
        }

        if (keyValues.ContainsKey(nameof(FtpServer) + "." + nameof(FtpServer.Password)))
        {
            FtpServer.Password = keyValues[nameof(FtpServer) + "." + nameof(FtpServer.Password)];
        }

        if (keyValues.ContainsKey(nameof(FtpServer) + "." + nameof(FtpServer.RootDir)))
        {
            FtpServer.RootDir = keyValues[nameof(FtpServer) + "." + nameof(FtpServer.RootDir)];
        }

        if (keyValues.ContainsKey(nameof(FtpServer) + "." + nameof(FtpServer.Timeout)))
        {
            var value = keyValues[nameof(FtpServer) + "." + nameof(FtpServer.Timeout)];
            // Null or empty text falls back to 30, the same default that GetKeyValueDictionary
            // writes; "45" becomes 45.
            FtpServer.Timeout = string.IsNullOrEmpty(value) ? 30 : Convert.ToInt32(value);
        }
    }
}
