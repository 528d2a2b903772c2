/*
 * Declares what a LIS data transfer component offers its host. It reports registration info and
 * takes a channel to the main application. It connects to, checks and disconnects from the
 * interface server, and counts, reads and writes state on interface records. It merges or removes
 * those records in a local user database, reads and writes configuration, initializes the server
 * and manages demo data. Results come back as the enums and models of the Modes namespace.
 */
using System.Collections.Generic;
using Elledex.LisDataTransfer.Modes;
using Elledex.Convention.Services;
using Elledex.Plugins.Core;

namespace Elledex.LisDataTransfer
{
  public interface ILisDataTransfer
  {
    LisDataTransferRegisterInfoModel GetRegisterInfo();

    void SetMainAppChannel(IMainAppChannel mainAppChannel);
    #region 连接及检查服务器
    ConnectResult ConnectToServer(bool initServerIfServerIsBlank = false);
    
    int Disconnect();
    
    CheckServerResult CheckServer();
    #endregion

    #region 接口数据访问

    long RetrieveAllDataCount();


    long RetrieveDataCountByDataState(MmDataState dataState);

    IList<LisDataModel> RetrieveAllData(int topX);

    IList<LisDataModel> RetrieveByDataState(MmDataState dataState, int topX);

    IList<LisDataModel> RetrieveByPrimaryKeys(params string[] primaryKeys);


    IList<WardMappingModel> RetrieveWardMapping();
    IList<WardMappingModel> RetrieveCarssWardMapping();

    IList<WardMappingModel> RetrieveCfdssWardMapping();
    LisDataModel RetrieveByPrimaryKey(string primaryKey);

    long WriteAllDataState(MmDataState dataState, string message);

    long WriteDataState(MmDataState dataState, string message, params string[] primaryKeys);

    long WriteDataStateByPrimaryKey(MmDataState dataState, string message, string primaryKey);

    #endregion

    #region 本地数据库数据访问

    /// <summary>
    /// The local database connections are passed in on each call rather than held, so the caller
    /// picks the target database for every merge or removal.
    /// </summary>
    int MergeLisDataToUserDb(IList<LisDataModel> lisData, MergeLisDataLogEvent mergeLisDataLog, IDatabaseConnections localDbConnections);

    int RemoveLisDataFromUserDb(IList<LisDataModel> beRemoveLisData, RemoveLisDataLogEvent removeLisDataLog, IDatabaseConnections localDbConnections);

    #endregion

    #region 配置表

    IDictionary<string, string> ReadConfig();

    void WriteConfig(IDictionary<string, string> keyValues);

    InitServerResult InitServer(bool force);


    void InitDemoData(bool clearData);

    void ClearDemoData();

    bool HasDemoData();

    #endregion
  }
}
