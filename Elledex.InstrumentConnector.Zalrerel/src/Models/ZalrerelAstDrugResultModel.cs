namespace Elledex.InstrumentConnector.Zalrerel.Models
{
    /// <summary>
    /// Susceptibility result for one drug on one card. All values, including the breakpoints, are
    /// kept as raw text.
    /// </summary>
    class ZalrerelAstDrugResultModel
    {
        public string CardNo { get; set; }
        public string CardBarCode { get; set; }
        public string CardType { get; set; }
        public string OrganismCode { get; set; }
        public string DrugCode { get; set; }
        public string DrugName { get; set; }
        public string TestMethod { get; set; }
        public string TestValue { get; set; }
        public string TestResult { get; set; }
        public string ClsiGroup { get; set; }
        public string BreakPointRaw { get; set; }
        public string BreakPointS { get; set; }
        public string BreakPointI { get; set; }
        public string BreakPointR { get; set; }
        public string Report { get; set; }
    }
}
