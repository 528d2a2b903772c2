/*
 * Metadata a column validator reports about itself: id, name, column, version and comment.
 */
using System;

namespace Elledex.LisDataTransfer.Modes
{
  public class LisColumnValidatorInfo
  {
    public string Id { get; set; }
    public string Name { get; set; }
    public string ColumnName { get; set; }
    public string Version { get; set; }
    public string Comment { get; set; }
  }
}
