/*
 * One antibiotic's result in a DataItemV01: codes and names, flags for suppressed, deduced or
 * disabled drugs, preliminary and final interpretations, and the MIC split into sign and value.
 */
namespace Elledex.InstrumentConnector.Models
{
    public class DataItemV01TestResult
    {
        public string AntibioticCode { get; set; }
        public string AntibioticText { get; set; }
        public string AntibioticStandardCode { get; set; }
        public string AntibioticStandardText { get; set; }
        public bool SuppressedDrug { get; set; }
        public bool DeducedDrug { get; set; }
        public bool DisabledWithCommentDrug { get; set; }
        public string FinalInterpretation { get; set; }
        public string PreliminaryInterpretation { get; set; }
        public string MicSign { get; set; }
        public string MicValue { get; set; }
        /// <summary>
        /// Joins sign and value, so "&lt;=" and "0.5" give "&lt;=0.5"; a null part adds nothing.
        /// </summary>
        public string FullMicValue => MicSign + MicValue;
        public bool SuppressedMic { get; set; }
    }
}
