/*
 * Bit flags for record content; ALL is ID | AST, value 3.
 */
using System;

namespace Elledex.InstrumentConnector.Models
{
    [Flags]
    public enum DataType
    {
        ID = 0b0001,
        AST = 0b0010,
        ALL = 0b0011,
    }
}
