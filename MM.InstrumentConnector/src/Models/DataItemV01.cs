/*
 * Carries one instrument record in a flat shape: source and type flags, instrument and LIS
 * identity, patient, specimen, the identified organism with its probability, the test card, and a
 * list of per-antibiotic results. Many fields come as a local code and text beside a standard code
 * and text, and the dates and the probability are nullable so each can be absent.
 */
using System;
using System.Collections.Generic;

namespace Elledex.InstrumentConnector.Models
{
    public class DataItemV01
    {
        /// <summary>
        /// Starts ResultList as an empty list, so results can be added without a null check unless
        /// the setter later assigns null.
        /// </summary>
        public DataItemV01()
        {
            ResultList = new List<DataItemV01TestResult>();
        }

        public string Version { get; set; }
        public string Uid { get; set; }
        public string CustomUid { get; set; }
        public DateTime? ReceiveDataTime { get; set; }
        /// <summary>
        /// A [Flags] value: ID, AST, or ALL, which is both bits together.
        /// </summary>
        public DataType DataType { get; set; }
        /// <summary>
        /// Also [Flags]; a record from instrument and LIS is Instrument | Lis, which equals
        /// InstrumentAndLis, value 3.
        /// </summary>
        public DataSource DataSource { get; set; }
        public string TestTypeCode { get; set; }

        //instrument info
        public string InstrumentProviderId { get; set; }
        public string InstrumentProviderName { get; set; }
        public string InstrumentType { get; set; }
        public string InstrumentTypeText { get; set; }
        public string InstrumentSystemVersion { get; set; }
        public string InstrumentSerialNumber { get; set; }
        public string LisProviderId { get; set; }
        public string LisProviderName { get; set; }
        public string LisVersion { get; set; }

        //patient info
        public string PatientId { get; set; }
        public string PatientName { get; set; }
        public string PatientSex { get; set; }
        public DateTime? PatientBirthdate { get; set; }
        public string LocationCode { get; set; }
        public string LocationText { get; set; }
        public string LocationStandardCode { get; set; }
        public string LocationStandardText { get; set; }
        public string Diagnosis { get; set; }

        public string Comment { get; set; }

        //specimen info
        public bool SpecimenIsTest { get; set; }
        public bool SpecimenIsQualityControl { get; set; }
        public string SpecimenId { get; set; }
        public string SpecimenType { get; set; }
        public string SpecimenTypeText { get; set; }
        public string SpecimenWhonetCode { get; set; }
        public string SpecimenStandardCode { get; set; }
        public string SpecimenStandardText { get; set; }
        public DateTime? SpecimenCollectionTime { get; set; }
        public string SpecimenSourceCode { get; set; }
        public string SpecimenSourceText { get; set; }
        public string SpecimenStandardSourceCode { get; set; }
        public string SpecimenStandardSourceText { get; set; }

        //v1
        public string OrganismCode { get; set; }
        public string OrganismText { get; set; }
        public string OrganismWhonetCode { get; set; }
        public string OrganismStandardCode { get; set; }
        public string OrganismStandardText { get; set; }
        public double? OrganismProbability { get; set; }

        //v1:card info
        public string CardId { get; set; }
        public string CardType { get; set; }
        public string CardName { get; set; }
        public string CardLotNumber { get; set; }
        public DateTime? CardExpirationDate { get; set; }

        //other
        public List<DataItemV01TestResult> ResultList { get; set; }
    }
}
