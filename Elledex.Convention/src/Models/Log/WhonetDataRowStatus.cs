/*
 * Row states as bit flags.
 */
namespace Elledex.Convention.Models.Log
{
    [System.Flags]
    public enum WhonetDataRowStatus
    {
        None = 0,
        IsInvalid = 1,
        IsDeleted = 2,
        IsEmpty = 4,
        /// <summary>
        /// Adding distinct bits equals OR-ing them: 1 + 2 gives 3.
        /// </summary>
        IsInvalidAndDeleted = IsInvalid + IsDeleted,
        /// <summary>
        /// 1 + 2 + 4 gives 7, which All reuses.
        /// </summary>
        IsInvalidAndDeletedAndEmpty = IsInvalid + IsDeleted + IsEmpty,
        All = IsInvalidAndDeletedAndEmpty
    }
}
