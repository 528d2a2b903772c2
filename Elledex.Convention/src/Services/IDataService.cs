/*
 * Stores and queries master records, keyed by string id, and their detail rows, keyed by long id
 * and linked to a master id. The Save overloads write a master table with one or several detail
 * tables. Deletion, review marking and clearing act on whole sets.
 */
using System;
using System.Data;

namespace Elledex.Convention.Services
{
    public interface IDataService
    {
        int SaveMaster(DataTable masterData);

        int SaveDetails(DataTable detailsData);

        int Save(DataTable masterData, DataTable detailsData);

        int Save(DataTable masterData, params DataTable[] detailsDataTables);

        DataTable GetMasterById(string dataId);

        DataTable GetMasterByIdNum(string idNum);

        DataTable GetMaster(bool noData);

        DataTable GetDetails(string masterDataId);

        DataTable GetDetailById(long detailId);

        DataTable GetDetailsByMethod(string masterId, string method);

        int Delete(params string[] masterIds);

        int DeleteDetails(params long[] ids);

        /// <summary>
        /// Sets one review state on every detail id passed.
        /// </summary>
        int SetDetailsReviewState(bool isReviewed, params long[] ids);

        bool IdNumExists(string id, string idNum);

        void ClearData();

        /// <summary>
        /// Both bounds are nullable DateTime values; the range is on specimen check-in time.
        /// </summary>
        void ClearDataBySpecCheckInTimeRange(DateTime? startTime, DateTime? endTime);

        /// <summary>
        /// Same form as the check-in overload, but the range is on record creation time.
        /// </summary>
        void ClearDataByCreateTimeRange(DateTime? startTime, DateTime? endTime);
    }
}
