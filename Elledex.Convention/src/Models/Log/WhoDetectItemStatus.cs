/*
 * Item status codes from None at 0 up to Error at 3.
 */
namespace Elledex.Convention.Models.Log
{
    public enum WhoDetectItemStatus
    {
        None = 0,
        Success = 1,
        Warning = 2,
        Error = 3
    }
}
