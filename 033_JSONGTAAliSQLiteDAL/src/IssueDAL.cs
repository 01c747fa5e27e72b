/*
 * Persists AliIssueInfo records and their process entries to an SQLite database and reads them
 * back. SaveIssueInfo takes the shared DBLock and opens a connection and transaction. SetIssueInfo
 * then writes the issue row and each of its process rows through SetIssueProcess, and they commit
 * or roll back together. GetAllIssueInfo reads both tables in one batch into a DataSet. GetIssue
 * rebuilds each issue and attaches the process rows whose IssueID matches, through GetProcessInfos
 * and GetProcessInfo. DeleteIssueInfo removes an issue and its process rows with one batched
 * command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System.Data;
using System.Threading;
using System.Data.Common;
namespace JSON.GTA.Ali.SQLiteDAL
{
    public class IssueDAL : IIssueDAL
    {
        /// <summary>
        /// Static, so every IssueDAL instance shares one gate; it starts signaled (true), so the
        /// first WaitOne passes at once. An AutoResetEvent resets itself after releasing one
        /// waiter, which lets one thread at a time through until Set is called again. In this class
        /// only SaveIssueInfo waits on and sets it.
        /// </summary>
        public static AutoResetEvent DBLock = new AutoResetEvent(true);

        public bool SaveIssueInfo(AliIssueInfo issue)
        {
            // Blocks until no other save holds the gate; the finally block below calls Set to hand
            // it to the next waiting thread.
            DBLock.WaitOne();
            using (var connection = new SQLiteConnection(DatabaseInfo.IssueDB.ConnectionString))
            {
                connection.Open();
                // The issue row and all of its process rows are written under this one
                // transaction, so a failure part-way leaves neither in the database.
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // For an issue with three process entries this runs four REPLACE
                        // statements before the commit.
                        SetIssueInfo(issue, transaction);
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Undoes the issue row and any process rows already written in this
                        // transaction before the exception propagates.
                        transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        // The finally block runs after return true as well as after a throw, so
                        // the connection is closed and the gate released on both paths.
                        connection.Close();
                        DBLock.Set();
                    }

                }
            }
        }

        /// <summary>
        /// Writes one issue row with REPLACE: when a row conflicts on a unique key of IssueInfo,
        /// SQLite deletes it and inserts the new one, so a repeated save overwrites the whole row
        /// rather than failing. The caller owns the transaction and commits or rolls it back.
        /// </summary>
        private void SetIssueInfo(AliIssueInfo issue, SQLiteTransaction transaction)
        {

            StringBuilder sqlText = new StringBuilder();
            sqlText.Append("REPLACE into IssueInfo(");
            sqlText.Append("IssueID,ShopID,OrderID,ChildOrderID,IssueStatus,GmtModified,GmtCreate,LimitRefundAmount,LimitRefundLocalAmount,BuyerName,BuyerID,Country,CountryName,ProductID,ProductName,ProductImageURI,ProductURI,ProductAmount,ProductQuantity,SkuCode,SkuProperties,JalbeLixlerOperator,ProductUnit,LotNum,ReasonChinese,ReasonEnglish");
            sqlText.Append(") values(");
            sqlText.Append("@IssueID,@ShopID,@OrderID,@ChildOrderID,@IssueStatus,@GmtModified,@GmtCreate,@LimitRefundAmount,@LimitRefundLocalAmount,@BuyerName,@BuyerID,@Country,@CountryName,@ProductID,@ProductName,@ProductImageURI,@ProductURI,@ProductAmount,@ProductQuantity,@SkuCode,@SkuProperties,@JalbeLixlerOperator,@ProductUnit,@LotNum,@ReasonChinese,@ReasonEnglish");
            sqlText.Append(");");
            // Each name here must match a placeholder in the values list above; a missing or
            // misspelt parameter leaves that placeholder unbound.
            var paramters = new SQLiteParameter[] { 
                new SQLiteParameter("@IssueID",DbType.Int64){Value = issue.IssueID},
                new SQLiteParameter("@ShopID",DbType.Int32){Value = issue.ShopID},
                new SQLiteParameter("@OrderID",DbType.Int64){Value = issue.OrderID},
                new SQLiteParameter("@ChildOrderID",DbType.Int64){Value = issue.ChildOrderID},
                new SQLiteParameter("@IssueStatus",DbType.String,250){Value = issue.IssueStatus},
                new SQLiteParameter("@GmtModified",DbType.DateTime){Value= issue.GmtModified},
                new SQLiteParameter("@GmtCreate",DbType.DateTime){Value= issue.GmtCreate},
                new SQLiteParameter("@LimitRefundAmount",DbType.Double){Value = issue.LimitRefundAmount},
                new SQLiteParameter("@LimitRefundLocalAmount",DbType.Double){Value = issue.LimitRefundLocalAmount},
                new SQLiteParameter("@BuyerName",DbType.String,500){Value = issue.BuyerName},
                new SQLiteParameter("@BuyerID",DbType.String,200){Value = issue.BuyerID},
                new SQLiteParameter("@Country",DbType.String,5){Value = issue.Country},
                new SQLiteParameter("@CountryName",DbType.String,200){Value  = issue.CountryName},
                new SQLiteParameter("@ProductID",DbType.Int64){Value  = issue.ProductID},
                new SQLiteParameter("@ProductName",DbType.String,150){Value = issue.ProductName},
                new SQLiteParameter("@ProductImageURI",DbType.String,500){Value = issue.ProductImageURI},
                new SQLiteParameter("@ProductURI",DbType.String,500){Value = issue.ProductURI},
                new SQLiteParameter("@ProductAmount",DbType.Double){Value = issue.ProductAmount},
                new SQLiteParameter("@ProductQuantity",DbType.Int32){Value = issue.ProductQuantity},
                new SQLiteParameter("@SkuCode",DbType.String,225){Value = issue.SkuCode},
                new SQLiteParameter("@SkuProperties",DbType.String,500){Value = issue.SkuProperties},
                new SQLiteParameter("@JalbeLixlerOperator",DbType.String,225){Value = issue.JalbeLixlerOperator},
                new SQLiteParameter("@ProductUnit",DbType.String,30){Value = issue.ProductUnit},
                new SQLiteParameter("@LotNum",DbType.Int32){Value = issue.LotNum},
                new SQLiteParameter("@ReasonChinese",DbType.String,500){Value = issue.ReasonChinese},
                new SQLiteParameter("@ReasonEnglish",DbType.String,500){Value = issue.ReasonEnglish}
            };
            var result = SqliteHelper.ExecuteNonQuery(transaction, CommandType.Text, sqlText.ToString(), paramters);
            // Process entries are written only when the issue statement reports a positive result.
            if (result > 0)
            {
                // Each entry is REPLACEd on its own; process rows stored earlier for this issue
                // that are absent from the list are not removed.
                foreach (var item in issue.IssueProcessInfos)
                {
                    SetIssueProcess(item, transaction);
                }
            }
        }

        /// <summary>
        /// Writes one process row with REPLACE inside the caller's transaction, so a repeated
        /// ProcessID overwrites the earlier row. The attachments array is flattened to a single
        /// text column by GetAttachments.
        /// </summary>
        private void SetIssueProcess(AliIssueProcessInfo issueProcess, SQLiteTransaction transaction)
        {
            StringBuilder sqlText = new StringBuilder();
            sqlText.Append("REPLACE into IssueProcessInfo(");
            sqlText.Append("ProcessID,IssueID,ActionType,Content,GmtCreate,GmtModified,IsReceivedGoods,SubmitMemberType,Attachments,Reason,IssueRefundSuggestion,RefundAmount,IssueReturnGoods");
            sqlText.Append(") values(");
            sqlText.Append("@ProcessID,@IssueID,@ActionType,@Content,@GmtCreate,@GmtModified,@IsReceivedGoods,@SubmitMemberType,@Attachments,@Reason,@IssueRefundSuggestion,@RefundAmount,@IssueReturnGoods");
            sqlText.Append(");");
            var paramters = new SQLiteParameter[] { 
                new SQLiteParameter("@ProcessID",DbType.Int64){ Value = issueProcess.ProcessID},
                new SQLiteParameter("@IssueID",DbType.Int64){ Value = issueProcess.IssueID},
                new SQLiteParameter("@ActionType",DbType.String,225){ Value  = issueProcess.ActionType},
                new SQLiteParameter("@Content",DbType.String,1000) {Value = issueProcess.Content},
                new SQLiteParameter("@GmtCreate",DbType.DateTime) {Value = issueProcess.GmtCreate},
                new SQLiteParameter("@GmtModified",DbType.DateTime){Value = issueProcess.GmtModified},
                new SQLiteParameter("@IsReceivedGoods",DbType.Boolean){Value = issueProcess.IsReceivedGoods},
                new SQLiteParameter("@SubmitMemberType",DbType.String,225){Value = issueProcess.SubmitMemberType},
                new SQLiteParameter("@Attachments",DbType.String){Value = GetAttachments(issueProcess.Attachments)},
                new SQLiteParameter("@Reason",DbType.String,250){Value = issueProcess.Reason},
                new SQLiteParameter("@IssueRefundSuggestion",DbType.Double){Value = issueProcess.IssueRefundSuggestion},
                new SQLiteParameter("@RefundAmount",DbType.Double){Value = issueProcess.RefundAmount},
                new SQLiteParameter("@IssueReturnGoods",DbType.Boolean){Value = issueProcess.IssueReturnGoods}
            };
            SqliteHelper.ExecuteNonQuery(transaction, CommandType.Text, sqlText.ToString(), paramters);
        }

        /// <summary>
        /// Joins attachment names with commas, for example {"a.jpg","b.jpg"} becomes "a.jpg,b.jpg";
        /// an empty array gives "" and null gives null. GetProcessInfo splits on the same comma to
        /// rebuild the array.
        /// </summary>
        private string GetAttachments(string[] attachments)
        {
            if (attachments != null)
            {
                return string.Join(",", attachments);
            }
            return null;
        }

        public bool UpdateIssueInfo(AliIssueInfo issueInfo)
        {
            // Any call throws NotSupportedException; SaveIssueInfo's REPLACE is the path that
            // overwrites an existing issue.
            throw new NotSupportedException();
        }


        /// <summary>
        /// Loads every issue with its process entries. Both SELECTs run in one command, and the
        /// DataSet holds their results as Tables[0] and Tables[1] in statement order. Empty tables
        /// give an empty array.
        /// </summary>
        public AliIssueInfo[] GetAllIssueInfo()
        {
            try
            {
                var sqlText = new StringBuilder();
                sqlText.Append("select * from IssueInfo;");
                sqlText.Append("select * from IssueProcessInfo;");
                IList<AliIssueInfo> issues = new List<AliIssueInfo>();
                using (var ds = SqliteHelper.ExecuteDataSet(DatabaseInfo.IssueDB.ConnectionString, CommandType.Text, sqlText.ToString(), null))
                {
                    // Table order follows the statement order above: IssueInfo first,
                    // IssueProcessInfo second. Swapping the statements would swap the tables.
                    using (var taIssue = ds.Tables[0])
                    using (var taIssueProcess = ds.Tables[1])
                    {
                        foreach (DataRow dr in taIssue.Rows)
                        {
                            // The whole process table is passed along, so each issue filters its
                            // own rows out of it rather than querying again.
                            issues.Add(GetIssue(dr, taIssueProcess));
                        }
                    }

                }
                return issues.ToArray();
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Copies each IssueInfo column into a new AliIssueInfo, converting numeric, date and
        /// double columns with Convert. It then attaches the matching process entries from
        /// processTable.
        /// </summary>
        private AliIssueInfo GetIssue(DataRow dr, DataTable processTable)
        {
            AliIssueInfo issue = new AliIssueInfo();
            if (dr["IssueID"].ToString() != null)
            { issue.IssueID = System.Convert.ToInt64(dr["IssueID"]); }
            if (dr["ShopID"].ToString() != null)
            {
                issue.ShopID = Convert.ToInt64(dr["ShopID"]);
                // ShopName is looked up from AppContext.AssociatedShops by the ShopID just read,
                // so that collection needs to be filled before issues are loaded.
                issue.ShopName = AppContext.AssociatedShops.FirstOrDefault(s => s.SHOP_ID == issue.ShopID).SHOP_NAME;
            }
            if (dr["OrderID"].ToString() != null)
            { issue.OrderID = System.Convert.ToInt64(dr["OrderID"]); }
            if (dr["ChildOrderID"].ToString() != null)
            { issue.ChildOrderID = System.Convert.ToInt64(dr["ChildOrderID"]); }
            if (dr["IssueStatus"].ToString() != null)
            { issue.IssueStatus = (AliIssueStatusEnum)Enum.Parse(typeof(AliIssueStatusEnum), dr["IssueStatus"].ToString()); }
            if (dr["GmtModified"].ToString() != null)
            { issue.GmtModified = Convert.ToDateTime(dr["GmtModified"]); }
            if (dr["GmtCreate"].ToString() != null)
            { issue.GmtCreate = Convert.ToDateTime(dr["GmtCreate"]); }
            if (dr["LimitRefundAmount"].ToString() != null)
            { issue.LimitRefundAmount = Convert.ToDouble(dr["LimitRefundAmount"]); }
            if (dr["LimitRefundLocalAmount"].ToString() != null)
            { issue.LimitRefundLocalAmount = Convert.ToDouble(dr["LimitRefundLocalAmount"]); }
            if (dr["BuyerName"].ToString() != null)
            { issue.BuyerName = dr["BuyerName"].ToString(); }
            if (dr["BuyerID"].ToString() != null)
            { issue.BuyerID = dr["BuyerID"].ToString(); }
            if (dr["Country"].ToString() != null)
            { issue.Country = dr["Country"].ToString(); }
            if (dr["CountryName"].ToString() != null)
            { issue.CountryName = dr["CountryName"].ToString(); }
            if (dr["ProductID"].ToString() != null)
            { issue.ProductID = Convert.ToInt64(dr["ProductID"]); }
            if (dr["ProductName"].ToString() != null)
            { issue.ProductName = dr["ProductName"].ToString(); }
            if (dr["ProductImageURI"].ToString() != null)
            { issue.ProductImageURI = dr["ProductImageURI"].ToString(); }
            if (dr["ProductURI"].ToString() != null)
            { issue.ProductURI = dr["ProductURI"].ToString(); }
            if (dr["ProductAmount"].ToString() != null)
            { issue.ProductAmount = Convert.ToDouble(dr["ProductAmount"]); }
            if (dr["ProductQuantity"].ToString() != null)
            { issue.ProductQuantity = Convert.ToInt32(dr["ProductQuantity"]); }
            if (dr["SkuCode"].ToString() != null)
            { issue.SkuCode = dr["SkuCode"].ToString(); }
            if (dr["SkuProperties"].ToString() != null)
            { issue.SkuProperties = dr["SkuProperties"].ToString(); }
            if (dr["JalbeLixlerOperator"].ToString() != null)
            { issue.JalbeLixlerOperator = dr["JalbeLixlerOperator"].ToString(); }
            if (dr["ProductUnit"].ToString() != null)
            { issue.ProductUnit = dr["ProductUnit"].ToString(); }
            if (dr["LotNum"].ToString() != null)
            { issue.LotNum = Convert.ToInt32(dr["LotNum"]); }
            if (dr["ReasonChinese"].ToString() != null)
            { issue.ReasonChinese = dr["ReasonChinese"].ToString(); }
            if (dr["ReasonEnglish"].ToString() != null)
            { issue.ReasonEnglish = dr["ReasonEnglish"].ToString(); }
            // Process entries are attached only for a positive IssueID; otherwise
            // IssueProcessInfos keeps whatever the AliIssueInfo constructor gave it.
            if (issue.IssueID > 0)
            {
                issue.IssueProcessInfos = GetProcessInfos(processTable, issue);
            }
            return issue;
        }

        /// <summary>
        /// Builds the process entries of one issue. DataTable.Select takes a filter expression, so
        /// for IssueID 42 it evaluates "IssueID=42" against the in-memory rows. No match gives an
        /// empty array.
        /// </summary>
        private AliIssueProcessInfo[] GetProcessInfos(DataTable processTable, AliIssueInfo issueInfo)
        {
            IList<AliIssueProcessInfo> processInfos = new List<AliIssueProcessInfo>();
            DataRow[] drs = processTable.Select("IssueID=" + issueInfo.IssueID);
            foreach (DataRow dr in drs)
            {
                processInfos.Add(GetProcessInfo(dr, issueInfo));
            }
            return processInfos.ToArray();
        }

        private AliIssueProcessInfo GetProcessInfo(DataRow dr, AliIssueInfo issueInfo)
        {
            // The parent issue is handed to the constructor; the IssueID column of the row is not
            // read here.
            AliIssueProcessInfo processInfo = new AliIssueProcessInfo(issueInfo);
            if (dr["ProcessID"].ToString() != null)
            { processInfo.ProcessID = Convert.ToInt64(dr["ProcessID"]); }
            if (dr["ActionType"].ToString() != null)
            { processInfo.ActionType = dr["ActionType"].ToString(); }
            if (dr["Content"].ToString() != null)
            { processInfo.Content = dr["Content"].ToString(); }
            if (dr["GmtCreate"].ToString() != null)
            { processInfo.GmtCreate = Convert.ToDateTime(dr["GmtCreate"]); }
            if (dr["GmtModified"].ToString() != null)
            { processInfo.GmtModified = Convert.ToDateTime(dr["GmtModified"]); }
            // The boolean columns are compared with DBNull, so a NULL leaves the property at its
            // default instead of reaching Convert.ToBoolean.
            if (dr["IsReceivedGoods"] != DBNull.Value)
            { processInfo.IsReceivedGoods = Convert.ToBoolean(dr["IsReceivedGoods"]); }
            // The stored text must name a MenberType member or be a numeric value, or Enum.Parse
            // throws.
            if (dr["SubmitMemberType"].ToString() != null)
            { processInfo.SubmitMemberType = (MenberType)Enum.Parse(typeof(MenberType), dr["SubmitMemberType"].ToString()); }
            if (dr["Reason"].ToString() != null)
            { processInfo.Reason = dr["Reason"].ToString(); }
            if (dr["IssueRefundSuggestion"].ToString() != null)
            { processInfo.IssueRefundSuggestion = Convert.ToDouble(dr["IssueRefundSuggestion"]); }
            if (dr["RefundAmount"].ToString() != null)
            { processInfo.RefundAmount = Convert.ToDouble(dr["RefundAmount"]); }
            if (dr["IssueReturnGoods"] != DBNull.Value)
            { processInfo.IssueReturnGoods = Convert.ToBoolean(dr["IssueReturnGoods"]); }
            // NULL, empty or whitespace text leaves Attachments unset; "a.jpg,b.jpg" becomes
            // {"a.jpg","b.jpg"}, which reverses GetAttachments.
            if (!string.IsNullOrWhiteSpace(dr["Attachments"].ToString()))
            {
                processInfo.Attachments = dr["Attachments"].ToString().Split(',');
            }
            return processInfo;
        }

        /// <summary>
        /// Deletes the issue row and its process rows in one batched command and returns true when
        /// the reported count is positive. The id is a long formatted straight into the SQL text,
        /// for example 42 gives "delete from IssueInfo where IssueID=42;".
        /// </summary>
        public bool DeleteIssueInfo(long issueID)
        {
            try
            {

                var sqlText = new StringBuilder();
                sqlText.AppendFormat("delete from IssueInfo where IssueID={0};", issueID);
                sqlText.AppendFormat("delete from IssueProcessInfo where IssueID={0};", issueID);
                var isSuccess = SqliteHelper.ExecuteNonQuery(DatabaseInfo.IssueDB.ConnectionString, CommandType.Text, sqlText.ToString(), (SQLiteParameter[])null);
                return (isSuccess > 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


    }
}
