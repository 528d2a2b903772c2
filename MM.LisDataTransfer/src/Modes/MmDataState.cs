/*
 * Processing states for interface records; the numbering jumps from 1 to 8.
 */
namespace Elledex.LisDataTransfer.Modes
{
  public enum MmDataState
  {
    NotProcessed = 0,
    Processed = 1,
    Error = 8,
    IgnoreError = 9
  }
}
