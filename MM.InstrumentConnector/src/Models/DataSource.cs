/*
 * Bit flags for a record's origin; each named pair is an OR of single bits, e.g. 1 | 4 =
 * InstrumentAndManual.
 */
using System;

namespace Elledex.InstrumentConnector.Models
{
    [Flags]
    public enum DataSource
    {
        Instrument = 0b0001,
        Lis = 0b0010,
        Manual = 0b0100,
        InstrumentAndLis = 0b0011,
        InstrumentAndManual = 0b0101,
        LisAndManual = 0b0110,
    }
}
