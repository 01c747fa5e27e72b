/*
 * Contract for logistics accounts and the logistics numbers kept under each account. Numbers can
 * be uploaded by type, listed a page at a time, deleted, taken for a named user and marked used or
 * unused. Accounts can be listed, updated and deleted. Each operation may fail with an
 * ExceptionMsg fault.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace JSON.GTA.Service.Contract
{
    [ServiceContract]
    public interface ILogistics
    {
        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        int UploadNumbers(int accountId,LogisticsNumberType numberType, string[] numberList);

        /// <summary>
        /// Results come back as one LogisticsNumberCollection page, which also carries the total
        /// count.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        LogisticsNumberCollection QueryNumberList(int accountId, LogisticsNumberType numberType, bool isUsed, int pageIndex, int pageSize);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool DeleteAllNumber(int accountId, LogisticsNumberType numberType, bool isUsed);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool DeleteNumberList(int accountId, string[] numberList);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        string[] UseNumber(int accountId, LogisticsNumberType numberType, string user, int useCount);

        /// <summary>
        /// The only difference from UseNumber in the signature is the extra Guid batch number.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        string[] UseNumber2(int accountId, LogisticsNumberType numberType, string user, int useCount, Guid batchNumber);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool SetNumberStatus(int accountId, string[] numberList, bool isUsed, string userName);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        List<LogisticsAccount> QueryAccountList();

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        int UpdateAccount(LogisticsAccount account);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool DeleteAccount(int accountId);
    }
}
