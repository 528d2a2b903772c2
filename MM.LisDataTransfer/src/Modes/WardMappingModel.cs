/*
 * Maps one ward's code and name to its Carss and Cfdss codes and a ward type.
 */
namespace Elledex.LisDataTransfer.Modes
{
  public class WardMappingModel
  {
    public string WardCode { get; set; }
    public string WardName { get; set; }

    public string CarssCode { get; set; }

    public string CfdssCode { get; set; }

    public string WardType { get; set; }
  }
}
