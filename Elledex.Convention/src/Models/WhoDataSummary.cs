
/*
 * This part of the partial class holds the total specimen and patient counts.
 */
namespace Elledex.Convention.Models
{
    public partial class WhoDataSummary
    {
        public int TotalSpecimen { get; set; }
        public int TotalPatient { get; set; }
    }
}
