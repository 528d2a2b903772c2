using Autofac;
using Elledex.Common;
using Elledex.Convention.Models;
using Elledex.Convention.Services;
using Elledex.Convention.Services.LisMapping;
using Elledex.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;

namespace MainApp
{
    /// <summary>
    /// 主程序替身登记的宿主服务；插件不调用的成员抛出 NotSupportedException。
    /// </summary>
    public class MainAppModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<MainAppChannel>().As<IMainAppChannel>().SingleInstance();
            builder.RegisterType<AgeConverter>().As<IAgeConverter>().SingleInstance();
            builder.RegisterType<DictionaryService>().As<IDictionaryService>().SingleInstance();
            builder.RegisterType<DatabaseConnections>().As<IDatabaseConnections>();
        }
    }

    public class MainAppChannel : IMainAppChannel
    {
        public IDictionaryService GetSystemDictionaryService() => ServiceProvider.GetService<IDictionaryService>();

        public T GetService<T>() => ServiceProvider.GetService<T>();

        public T GetServiceByName<T>(string name) => ServiceProvider.GetServiceByName<T>(name);

        public T GetServiceByKey<T>(object key) => ServiceProvider.GetServiceByKey<T>(key);

        public IUserDictionaryService GetUserDictionaryService() => throw new NotSupportedException();

        public IUserSettingService GetUserSettingService() => throw new NotSupportedException();

        public ILabSettingsService GetLabSettingsService() => throw new NotSupportedException();

        public IGuidelineService GetGuidelineService() => throw new NotSupportedException();

        public ILisStandardFieldMappingService GetLisStandardFieldMappingService() => throw new NotSupportedException();

        public ILisAntibioticDictMappingService GetLisAntibioticDictMappingService() => throw new NotSupportedException();

        public ILisSpecimenDictMappingService GetLisSpecimenDictMappingService() => throw new NotSupportedException();

        public ILisOrganismDictMappingService GetLisOrganismDictMappingService() => throw new NotSupportedException();

        public ILisSexDictMappingService GetLisSexDictMappingService() => throw new NotSupportedException();

        public ILisDetectDictMappingService GetLisDetectDictMappingService() => throw new NotSupportedException();
    }

    /// <summary>
    /// 年龄：数字加可选单位，如 "35"、"3m"、"10d"、"2岁"；无单位按岁（y）计。
    /// </summary>
    public class AgeConverter : IAgeConverter
    {
        private static readonly Regex AgePattern = new Regex(@"^\s*(\d+)\s*([a-zA-Z岁年月周天日时]?)\s*$");

        private static readonly Dictionary<string, string> Units = new Dictionary<string, string>
        {
            [""] = "y", ["y"] = "y", ["岁"] = "y", ["年"] = "y", ["m"] = "m", ["月"] = "m", ["w"] = "w", ["周"] = "w",
            ["d"] = "d", ["天"] = "d", ["日"] = "d", ["h"] = "h", ["时"] = "h",
        };

        public AgeModel ToAge(string ageValue)
        {
            var age = new AgeModel { RawAgeValue = ageValue };
            var match = AgePattern.Match(ageValue ?? string.Empty);
            if (match.Success && Units.TryGetValue(match.Groups[2].Value.ToLowerInvariant(), out var unit))
            {
                age.Value = long.Parse(match.Groups[1].Value);
                age.Unit = unit;
            }
            return age;
        }

        public AgeModel ToAge(double ageValue) => new AgeModel { RawAgeValue = ageValue.ToString(), Value = (long)ageValue, Unit = "y" };

        public string GetAgeNumber(string ageString) => ToAge(ageString).Value?.ToString();

        public string GetAgeUnit(string ageString)
        {
            var age = ToAge(ageString);
            return age.Value.HasValue ? age.Unit : null;
        }
    }

    /// <summary>
    /// 标准字典：读取 Sys\Standard.cdb，按编码建索引。
    /// </summary>
    public class DictionaryService : IDictionaryService
    {
        private static IDictionary<string, DataRow> ReadRows(string sqlText, string keyColumn)
        {
            var result = new Dictionary<string, DataRow>(StringComparer.OrdinalIgnoreCase);
            using (var connection = SqliteHelper.Open(DataFiles.StandardFileName))
            {
                foreach (DataRow row in SqliteHelper.GetData(sqlText, connection).Rows)
                {
                    var key = row[keyColumn].ToString();
                    if (!result.ContainsKey(key))
                    {
                        result.Add(key, row);
                    }
                }
            }
            return result;
        }

        public IDictionary<string, DataRow> GetDrugRows(bool retrieve) => ReadRows("SELECT * FROM T_DICT_DRUGS", "CODE");

        public IDictionary<string, DataRow> GetOrganismRows(bool retrieve) => ReadRows("SELECT * FROM V_DICT_ORGANISM", "CODE");

        public IDictionary<string, DataRow> GetSpecimenRows(bool retrieve) => ReadRows("SELECT * FROM V_DICT_SPEC", "CODE");

        public IDictionary<string, DataRow> GetDetectFieldRows(bool retrieve) => ReadRows("SELECT * FROM T_DICT_ANTI_FIELDS", "FIELD_CODE");

        public IDictionary<string, DataRow> GetDetectRows(bool retrieve) => ReadRows("SELECT * FROM T_DICT_DETECT", "CODE");

        // 标准库中没有性别和病人类型表
        public IDictionary<string, DataRow> GetSexRows(bool retrieve) => new Dictionary<string, DataRow>();

        public IDictionary<string, DataRow> GetPatTypeRows(bool retrieve) => new Dictionary<string, DataRow>();

        public VersionInfo GetVersion() => throw new NotSupportedException();

        public void LoadAllDataToCache() => throw new NotSupportedException();

        public IDictionary<string, string> GetColumnLocalCaptionDict() => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetCountryRows(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetDrugClassRows(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetDrugSubClassRows(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetStandardFieldRows(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetDrugTestMethodFieldRows(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetCarssDepartmentClassRows(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetCarssDepartmentRows(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetOrganismClassRows(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetOrganismAndOrganismClassRows(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetOrganismTypeRows(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetOriginRows(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetSpecimenClassRows(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetWardTypeRows(bool retrieve) => throw new NotSupportedException();

        public DataTable GetDictRawData(string keyName, bool retrieve = false) => throw new NotSupportedException();

        public IDictionary<string, ISpecimenModel> GetSpecimenDict(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, IOrganismModel> GetOrganismDict(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetRegion(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetRegionByParentId(long? parentId, bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetRegionByLayerCode(string layerCode, bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetProvince(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetMethodRows(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetWardCarssDepartmentMappingRows(bool retrieve) => throw new NotSupportedException();

        public IDictionary<string, DataRow> GetWardCarssDepartmentMapping2Rows(bool retrieve) => throw new NotSupportedException();
    }

    /// <summary>
    /// 用户数据库连接：打开 UserData\LabData.cdb。
    /// </summary>
    public class DatabaseConnections : IDatabaseConnections
    {
        public IDbConnection OpenUserLabDatabase() => SqliteHelper.Open(DataFiles.LabDataFileName);

        public IDbConnection OpenStandardDatabase() => SqliteHelper.Open(DataFiles.StandardFileName);

        public IDbConnection OpenLabSettingsDatabase() => throw new NotSupportedException();

        public IDbConnection OpenLisConfigDatabase() => throw new NotSupportedException();

        public IDbConnection OpenGuidelineDatabase() => throw new NotSupportedException();

        public void OpenAllUserConnections() => throw new NotSupportedException();

        public void CloseAllUserConnections() => throw new NotSupportedException();
    }
}
