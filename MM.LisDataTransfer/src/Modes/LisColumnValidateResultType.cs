/*
 * Outcome kinds for a column check; NullOrEmpty is zero, so it is the default value.
 */
namespace Elledex.LisDataTransfer.Modes
{
  public enum LisColumnValidateResultType
  {
    NullOrEmpty = 0,
    Valid = 1,
    Invalid = 2,
    Corrected = 3
  }
}
