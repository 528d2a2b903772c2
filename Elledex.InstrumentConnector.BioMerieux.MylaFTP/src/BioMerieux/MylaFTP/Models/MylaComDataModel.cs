/*
 * Adds no members of its own, so everything it holds comes from DataItemV01.
 */
using Elledex.InstrumentConnector.Models;

namespace Elledex.InstrumentConnector.BioMerieux.MylaFTP.Models;

public class MylaComDataModel : DataItemV01
{
}
