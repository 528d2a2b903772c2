/*
 * Result codes returned by the transfer interface's connect, server initialization and server
 * check operations.
 */
namespace Elledex.LisDataTransfer.Modes
{
  public enum ConnectResult
  {
    Success = 0,
    VersionIsCompatible = 1,
    VersionIsNotCompatible = 2,
    NeedInitializeDatabase = 3,
    AutoInitializeDatabaseSuccess = 4,
    AutoInitializeDatabaseFailed = 5,
    /// <summary>
    /// 连接服务器失败
    /// </summary>
    Failed = 6
  }

  public enum InitServerResult
  {
    Success = 0,
    NoNeedUpgrade = 1,
    NeedUpgradeWithData = 2,
    /// <summary>
    /// 连接服务器失败
    /// </summary>
    Failed = 3
  }

  public enum CheckServerResult
  {
    /// <summary>
    /// Values 0 to 5 combine a version comparison (equal, compatible or not compatible) with
    /// whether data exists. Values 6 to 8 each name a table that was not found.
    /// </summary>
    VersionIsEqualNoData = 0,
    VersionIsEqualWithData = 1,
    VersionIsCompatibleNoData = 2,
    VersionIsCompatibleWithData = 3,
    VersionIsNotCompatibleNoData = 4,
    VersionIsNotCompatibleWithData = 5,
    TableVersionNotFound = 6,
    TableCaseIsNotFound = 7,
    TableCaseTestResultIsNotFound = 8,
    DatabaseTampered = 9,
    /// <summary>
    /// 连接服务器失败
    /// </summary>
    Failed = 10,
    /// <summary>
    /// 数据库为空
    /// </summary>
    DbIsBlank = 11
  }
}
