/*
 * Holds a database connection string and converts it to and from a string dictionary under the key
 * "ConnectionString".
 */
using System.Collections.Generic;

namespace Elledex.LisDataTransfer.Database.Models
{
    public class DatabaseConnectionModel
    {
        public string ConnectionString { get; set; }

        /// <summary>
        /// Builds a new dictionary on each call, so edits to the result do not change this model.
        /// </summary>
        public IDictionary<string, string> GetKeyValueDictionary()
        {
            return new Dictionary<string, string>
            {
                { "ConnectionString", ConnectionString }
            };
        }

        public void SetFromKeyValueDictionary(IDictionary<string, string> keyValues)
        {
            // A missing key leaves the current ConnectionString unchanged instead of clearing it.
            if (keyValues.ContainsKey("ConnectionString"))
            {
                ConnectionString = keyValues["ConnectionString"];
            }
        }
    }
}
