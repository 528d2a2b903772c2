/*
 * Base for instrument connectors: the constructor caches the subclass's registration info, which
 * GetRegisterInfo returns, and InitResources takes the host channel, gets the dictionary service
 * from it and loads seven string-keyed DataRow lookups into protected fields. Lifecycle, state and
 * config members are left abstract. GetCurrentAgeInfo turns a birthdate into an age with a unit,
 * and BuildCheckNum joins registration fields into one string.
 */
using Elledex.Convention.Services;
using Elledex.InstrumentConnector.Models;
using Elledex.Plugins.Core;
using System;
using System.Collections.Generic;
using System.Data;

namespace Elledex.InstrumentConnector
{
    public abstract class BaseInstrumentConnector : IInstrumentConnector
    {
        protected InstrumentConnectorRegisterInfo _registerInfo;

        public BaseInstrumentConnector()
        {
            // BuildRegisterInfoInstance runs from the base constructor, before the derived
            // constructor body, so an override can rely only on constants and the derived class's
            // field initializers.
            _registerInfo = BuildRegisterInfoInstance();
        }

        protected IDictionaryService _dictService;
        protected IMainAppChannel _mainAppChannel;//框架核心服务交互通道的接口

        /// <summary>
        /// All seven lookup tables stay null until InitResources runs, so a subclass must not read
        /// them earlier.
        /// </summary>
        protected IDictionary<string, DataRow> _camsOrganismDict;
        protected IDictionary<string, DataRow> _camsSpecimenDict;
        protected IDictionary<string, DataRow> _camsAntiDict;
        protected IDictionary<string, DataRow> _camsDetectFieldDict;
        protected IDictionary<string, DataRow> _camsSexDict;
        protected IDictionary<string, DataRow> _camsPatTypeDict;
        protected IDictionary<string, DataRow> _camsDetectResultDict;

        protected abstract InstrumentConnectorRegisterInfo BuildRegisterInfoInstance();

        public virtual InstrumentConnectorRegisterInfo GetRegisterInfo()
        {
            return _registerInfo;
        }

        public abstract InstrumentConnectorState GetState();

        public abstract InstrumentConnectorResult Start(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent);

        public abstract InstrumentConnectorResult Close(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent);

        public abstract InstrumentConnectorConfig ReadConfig();

        public abstract void WriteConfig(InstrumentConnectorConfig config);

        /// <summary>
        /// Returns (-1, "") for a future birthdate. Same calendar day counts as 1 day. Within the
        /// same month the unit is days, under one year it is whole weeks rounded up, and
        /// otherwise completed years.
        /// </summary>
        protected (int age, string unit) GetCurrentAgeInfo(DateTime birthdate)
        {
            // Uses local time, so the result depends on the machine clock and on the time part of
            // birthdate.
            var currentDate = DateTime.Now;
            if (birthdate > currentDate)
            {
                return (-1, "");
            }
            if (birthdate.Year == currentDate.Year &&
                birthdate.Month == currentDate.Month &&
                birthdate.Day == currentDate.Day)
            {
                return (1, "d");
            }
            if (birthdate.Year == currentDate.Year && birthdate.Month == currentDate.Month)
            {
                return ((currentDate - birthdate).Days, "d");
            }
            // Reached for a birthdate in an earlier month less than a year ago; partial weeks
            // round up, so 45 days is 6 weeks with remainder 3 and returns 7 w, while exactly 14
            // days returns 2 w.
            if (birthdate.AddYears(1) > currentDate)
            {
                int daysDiff = (currentDate - birthdate).Days;
                int result = daysDiff / 7;
                int mod = daysDiff % 7 > 0 ? 1 : 0;
                return (result + mod, "w");
            }
            // Years are completed years, so a birthday later in the current year is not yet counted.
            int years = currentDate.Year - birthdate.Year;
            if (birthdate.AddYears(years) > currentDate)
            {
                years--;
            }
            return (years, "y");
        }

        /// <summary>
        /// Produces +id+code+name+date+version+, with the Guid in its 32-hex-digit "N" form in
        /// lower case and PublishDate as eight digits year, month, day; a Code of AB and Name of X
        /// put +AB+X+ right after the id.
        /// </summary>
        protected virtual string BuildCheckNum(InstrumentConnectorRegisterInfo info)
        {
            return String.Format("+{0}+{1}+{2}+{3:yyyyMMdd}+{4}+",
                info.Id.ToString("N").ToLower(),
                info.Code,
                info.Name,
                info.PublishDate,
                info.Version).ToString();
        }

        /// <summary>
        /// Must run before a subclass reads _dictService, _mainAppChannel or any lookup table; each
        /// table is requested with the argument true, and a second call replaces every reference
        /// with what the service returns then.
        /// </summary>
        public virtual void InitResources(IMainAppChannel mainAppChannel)
        {
            this._mainAppChannel = mainAppChannel;
            this._dictService = this._mainAppChannel.GetSystemDictionaryService();
            this._camsOrganismDict = this._dictService.GetOrganismRows(true);
            this._camsSpecimenDict = this._dictService.GetSpecimenRows(true);
            this._camsAntiDict = this._dictService.GetDrugRows(true);
            this._camsDetectFieldDict = this._dictService.GetDetectFieldRows(true);
            this._camsSexDict = this._dictService.GetSexRows(true);
            this._camsPatTypeDict = this._dictService.GetPatTypeRows(true);
            this._camsDetectResultDict = this._dictService.GetDetectRows(true);
        }
    }
}
