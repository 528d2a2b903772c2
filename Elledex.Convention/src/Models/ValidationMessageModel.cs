/*
 * Holds one validation message: its number, its text, a general text and the id of its class.
 */
namespace Elledex.Convention.Models
{
    public class ValidationMessageModel
    {
        public long Id { get; set; }

        public long ClassId { get; set; }

        public string MessageNo { get; set; }

        public string Message { get; set; }

        public string GeneralMessage { get; set; }
    }
}
