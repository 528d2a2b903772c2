/*
 * Stores a DataTable together with a Guid, a name, a description and optional creation and update
 * times.
 */
using System;
using System.Data;

namespace Elledex.Convention.Models
{
    public class ChinetData
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DateTime? CreatedOn { get; set; }

        public DateTime? UpdatedOn { get; set; }

        public DataTable Data { get; set; }
    }
}
