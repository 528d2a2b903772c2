/*
 * Outcome of checking one column value: its kind, the raw text, any corrected text and a message.
 */
namespace Elledex.LisDataTransfer.Modes
{
  public class LisColumnValidateResult
  {
    public LisColumnValidateResultType ResultType { get; set; }

    public string RawValue { get; set; }

    public string CorrectedValue { get; set; }

    public string Message { get; set; }

    
    /// <summary>
    /// Builds a new instance on every read, so a caller may change the returned object without
    /// affecting other callers.
    /// </summary>
    public static LisColumnValidateResult NullOrEmptyResult => new LisColumnValidateResult { ResultType = LisColumnValidateResultType.NullOrEmpty, Message = "值为 null 或者空串。" };
  }
}
