/*
 * Service locator for the host application. Named getters return the system and user dictionary,
 * user setting, lab setting and guideline services. They also return five LIS mapping services:
 * standard field, antibiotic, specimen, organism, sex and detect. The generic GetService,
 * GetServiceByName and GetServiceByKey resolve any other service by type alone, by type and name,
 * or by type and key.
 */
using Elledex.Convention.Services.LisMapping;

namespace Elledex.Convention.Services
{
    /// <summary>
    /// 主应用程序服务通道，提供连接主应用程序服务的接口
    /// </summary>
    public interface IMainAppChannel
    {
        IDictionaryService GetSystemDictionaryService();

        IUserDictionaryService GetUserDictionaryService();

        IUserSettingService GetUserSettingService();

        ILabSettingsService GetLabSettingsService();

        IGuidelineService GetGuidelineService();

        ILisStandardFieldMappingService GetLisStandardFieldMappingService();

        ILisAntibioticDictMappingService GetLisAntibioticDictMappingService();

        ILisSpecimenDictMappingService GetLisSpecimenDictMappingService();

        ILisOrganismDictMappingService GetLisOrganismDictMappingService();

        ILisSexDictMappingService GetLisSexDictMappingService();

        ILisDetectDictMappingService GetLisDetectDictMappingService();

        T GetService<T>();

        T GetServiceByName<T>(string name);

        T GetServiceByKey<T>(object key);
    }
}
