/*
 * Entity Framework Core entity classes are mapped to tables through data annotations: the database
 * assigns identity keys and computed DateAdded values, string columns have length limits, and
 * navigation properties join related rows such as Survey to SurveyQuastion, DiscountPlan to
 * DiscountPlanUser and UnregisterCustomer to UnregisterCustomerAssign. FireBaseData is kept out of
 * the model and only carries configuration strings. DataAccess runs raw ADO.NET commands on one
 * SqlConnection per instance, built from the static ConnectionString, which must be set before any
 * instance is created. Each of its methods opens that connection, runs one command and closes it
 * in a finally block, so calls on one instance must not overlap. Failures come back differently by
 * method: captured in ResultOfDatabase.Error, rethrown, or turned into a null result.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;

namespace TORSATRA.Data
{
    /// <summary>
    /// Ties one role, through its 36-character RoleId, to one TransactionProductType with a
    /// CountOfProduct and an IsActive flag; the two navigation properties reach the related role
    /// and product type rows.
    /// </summary>
    public class RoleThreshold
    {
        /// <summary>
        /// Identity means the database assigns this key on insert and EF Core reads it back after
        /// SaveChanges, so a new object leaves it at 0.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int RoleThresholdId { get; set; }

        [StringLength(36)]
        public string RoleId { get; set; }



        [StringLength(4000)]
        public int TransactionProductTypeId { get; set; }
        public int CountOfProduct { get; set; }


        public virtual AspNetRole CurrentAspNetRole { get; set; }

        public virtual TransactionProductType CurrentTransactionProductType { get; set; }
        /// <summary>
        /// Computed means EF Core never writes this column and reads the database's value back
        /// after insert or update, so any value set in code is ignored when saving.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime DateAdded { get; set; }

        public bool IsActive { get; set; }
    }

    /// <summary>
    /// EF Core creates no table for this class; it only carries eight configuration strings in
    /// memory.
    /// </summary>
    [NotMapped]
    public class FireBaseData
    {
        public string apiKey { get; set; }
        public string authDomain { get; set; }
        public string databaseURL { get; set; }
        public string projectId { get; set; }
        public string storageBucket { get; set; }
        public string messagingSenderId { get; set; }
        public string appId { get; set; }
        public string measurementId { get; set; }
    }

    /// <summary>
    /// A survey with an optional date window and optional gift amount; its questions are the
    /// SurveyQuastion rows whose SurveyId equals this key.
    /// </summary>
    public class Survey
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int SurveyId { get; set; }

        [StringLength(4000)]
        public string Name { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool IsActive { get; set; }

        public long? SurveyGiftAmount { get; set; }

        public ICollection<SurveyQuastion> SurveyQuastions { get; set; }
    }

    /// <summary>
    /// Each question keeps its answers in five fixed option columns rather than in a child table,
    /// so a question with fewer answers leaves the later options null.
    /// </summary>
    public class SurveyQuastion
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int SurveyQuastionId { get; set; }
        public int SurveyId { get; set; }

        [StringLength(4000)]
        public string SurveyQuastionTitle { get; set; }

        [StringLength(4000)]
        public string SurveyOption { get; set; }

        [StringLength(4000)]
        public string SurveyOption2 { get; set; }


        [StringLength(4000)]
        public string SurveyOption3 { get; set; }

        [StringLength(4000)]
        public string SurveyOption4 { get; set; }

        [StringLength(4000)]
        public string SurveyOption5 { get; set; }

        public virtual Survey CurrentSurvey { get; set; }
    }

    /// <summary>
    /// One social media post, made of media paths and text, with one flag per target channel.
    /// </summary>
    public class SocialMedia
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long SocialMediaId { get; set; }

        [StringLength(1000)]
        public string ImagesPath { get; set; }

        [StringLength(1000)]
        public string ThumbnailPath { get; set; }

        [StringLength(1000)]
        public string VideoPath { get; set; }

        [StringLength(4000)]
        public string Text { get; set; }
        public bool SendToInsta { get; set; }
        public bool SendToTelegram { get; set; }

        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime DateAdded { get; set; }
    }


    /// <summary>
    /// A user's credit request with a nullable amount, a reference, a description and bank account
    /// fields; only UserId links it to the user.
    /// </summary>
    public class WalletRequestCredit
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long WalletRequestCreditId { get; set; }
        public long? RequestAmount { get; set; }

        [StringLength(36)]
        public string UserId { get; set; }

        /// <summary>
        /// No column backs this, so it stays null on loaded rows unless calling code fills it, for
        /// example from the user record.
        /// </summary>
        [NotMapped]
        public string UserName { get; set; }

        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime DateAdded { get; set; }


        [StringLength(50)]
        public string ReferenceId { get; set; }

        [StringLength(4000)]
        public string Desc { get; set; }

        /// <summary>
        /// تاریخ پاسخ به درخواست
        /// </summary>
        public DateTime? ResponseDate { get; set; }

        /// <summary>
        /// شماره حساب
        /// </summary>
        [StringLength(30)]
        public string AccountCartNumber { get; set; }

        /// <summary>
        /// شماره شبا
        /// </summary>
        [StringLength(30)]
        public string AccountIBAN { get; set; }
    }

    /// <summary>
    /// A history row copying site-setting fields, plus Action and HistoryDate; it has its own
    /// identity key, so one SiteSettingId can have many history rows.
    /// </summary>
    public class SiteSettings_History
    {

        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int SiteSettings_HistoryID { get; set; }
        public int SiteSettingId { get; set; }

        [StringLength(250)]
        public string SiteTitle { get; set; }

        [StringLength(4000)]
        public string Keywords { get; set; }

        [StringLength(4000)]
        public string description { get; set; }

        /// <summary>
        /// EmailAddress only checks the format during model validation such as MVC binding; EF Core
        /// does not run it when saving.
        /// </summary>
        [StringLength(4000)]
        [EmailAddress]
        public string AdminEmail { get; set; }


        [StringLength(4000)]
        public string AffiliateText { get; set; }

        public bool CanAffiliateTextSendBySMS { get; set; }

        /// <summary>
        /// عمق استفاده از معرفی
        /// </summary>
        public int? IntroduceDepth { get; set; }


        /// <summary>
        /// مهلت یادآوری خرید در سبد خرید
        /// </summary>
        public int? RememberEmailLeftShoppingCart { get; set; }

        [StringLength(100)]
        public string InstaUser { get; set; }

        [StringLength(100)]
        public string InstaPass { get; set; }

        [StringLength(20)]
        public string Action { get; set; }
        public DateTime? HistoryDate { get; set; }
    }

    /// <summary>
    /// A per-user discount percent for one product type and workflow, limited to the
    /// AccessFromDate–AccessToDate window.
    /// </summary>
    public class B2BDiscountPlan
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int B2BDiscountPlanId { get; set; }
        public double DiscountPercent { get; set; }

        [StringLength(36)]
        public string B2BUserId { get; set; }


        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime DateAdded { get; set; }


        public int ProductTypeId { get; set; }
        public int WorkflowId { get; set; }
        public DateTime AccessFromDate { get; set; }
        public DateTime AccessToDate { get; set; }

        #region navidational

        public TransactionProductType CurrentProductType { get; set; }
        public WorkFlow CurrentWorkFlow { get; set; }
        #endregion
    }

    /// <summary>
    /// A discount plan for one transaction type and product type over FromDate–ToDate, with an
    /// optional code, a per-user use limit and the users it was used by or given to.
    /// </summary>
    public class DiscountPlan
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int DiscountPlanId { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }

        /// <summary>
        /// The percent is kept as a fraction: 0.15 passes for 15%, while 15 fails validation; {0}
        /// is the display name and {1} and {2} the bounds. EF Core does not check this when saving.
        /// </summary>
        [Range(0, 1, ErrorMessage = "مقدار {0} باید ما بین {1} و {2} باشد")]
        public double DiscountPercent { get; set; }
        public long UpToAmount { get; set; }
        public bool IsGeneral { get; set; }
        public int TransactionTypeId { get; set; }
        public int TransactionProductTypeId { get; set; }
        public int EachUserMaxUsed { get; set; }


        #region Navigation
        public TransactionProductType CurrentTransactionProductType { get; set; }
        public TransactionType CurrentTransactionType { get; set; }
        #endregion


        [StringLength(50)]
        public string DiscountCode { get; set; }


        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime DateAdded { get; set; }

        /// <summary>
        /// Stays null unless the query includes it or code sets it.
        /// </summary>
        public ICollection<DiscountPlanUser> DiscountPlanUsers { get; set; }
    }

    public class DiscountPlanUser
    {
        /// <summary>
        /// The attribute still applies to the property below despite the blank line between them.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]

        public int DiscountPlanUserId { get; set; }

        public int DiscountPlanId { get; set; }

        [StringLength(50)]
        public string UserId { get; set; }

        #region Navigation
        public DiscountPlan CurrentDiscountPlan { get; set; }

        #endregion
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime DateAdded { get; set; }
    }

    /// <summary>
    /// A person known only by phone number and optional name, sex and age, who can be assigned to
    /// users through UnregisterCustomerAssign rows.
    /// </summary>
    public class UnregisterCustomer
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int UnregisterCustomerId { get; set; }
        public long PhoneNumber { get; set; }

        [StringLength(500)]
        public string Name { get; set; }

        [StringLength(500)]
        public string Family { get; set; }
        public bool? IsMan { get; set; }

        /// <summary>
        /// No column backs this; it holds only what code assigns after loading.
        /// </summary>
        [NotMapped]
        public int Row { get; set; }
        public int? Age { get; set; }
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime DateAdded { get; set; }

        #region navigation
        public ICollection<UnregisterCustomerAssign> UnregisterCustomerAssigns { get; set; }
        #endregion
    }

    /// <summary>
    /// A per-user token with an expiry date and an IsDeleted flag, so the row can be marked deleted
    /// while staying in the table.
    /// </summary>
    public class MobileSessionData
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime? DateAdded { get; set; }
        public bool IsDeleted { get; set; }

        [StringLength(36)]
        public string UserId { get; set; }
        public Guid Token { get; set; }

        public DateTime ExpDate { get; set; }
    }

    /// <summary>
    /// Up to four result parameter names recorded against one workflow detail step.
    /// </summary>
    public class WorkflowErrorData
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int WorkflowErrorDataId { get; set; }
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime? DateAdded { get; set; }
        /// <summary>
        /// ForeignKey names the navigation property below, which makes this the key for that
        /// relation even though its name does not follow the navigation-name pattern.
        /// </summary>
        [ForeignKey("CurrentWorkFlowDetail")]
        public int WorkflowDetailId { get; set; }
        public WorkFlowDetails CurrentWorkFlowDetail { get; set; }

        [StringLength(4000)]
        public string ResultParamName { get; set; }

        [StringLength(4000)]
        public string ResultParamName2 { get; set; }

        [StringLength(4000)]
        public string ResultParamName3 { get; set; }

        [StringLength(4000)]
        public string ResultParamName4 { get; set; }

    }

    /// <summary>
    /// Assigns one UnregisterCustomer to one user (ToUserId); several rows can share a customer.
    /// </summary>
    public class UnregisterCustomerAssign
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int UnregisterCustomerAssignId { get; set; }

        public int UnregisterCustomerId { get; set; }

        [StringLength(36)]
        public string ToUserId { get; set; }


        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime DateAdded { get; set; }

        #region Navigation
        public UnregisterCustomer CurrentUnregisterCustomer { get; set; }
        #endregion
    }
    #region Database
    public class DataAccess
    {
        /// <summary>
        /// Created once in the constructor from the ConnectionString in force at that moment, so
        /// later changes to ConnectionString do not reach existing instances.
        /// </summary>
        private Microsoft.Data.SqlClient.SqlConnection Conn;
        /// <summary>
        /// Static and shared by every instance; it is read only by the constructor.
        /// </summary>
        public static string ConnectionString { get; set; }
        public DataAccess()
        {
            Conn = new Microsoft.Data.SqlClient.SqlConnection(ConnectionString);
        }
        /// <summary>
        /// Shorthand for ProccessSqlValue with CommandType.Text; parameters may be null.
        /// </summary>
        public ResultOfDatabase GetData(string query, SqlParameter[] parameters)
        {
            return ProccessSqlValue(query, parameters, System.Data.CommandType.Text);
        }

        /// <summary>
        /// Errors never escape as SqlException here: the caller must inspect Error. If Open fails,
        /// DataTableValue is null; if Fill fails, it holds the new DataTable with whatever rows
        /// were loaded. Exceptions of other types propagate after the connection is closed.
        /// </summary>
        public ResultOfDatabase ProccessSqlValue(string query, SqlParameter[] parameters, System.Data.CommandType ct)
        {
            ResultOfDatabase r = new ResultOfDatabase();
            Microsoft.Data.SqlClient.SqlCommand CmdScalar = new Microsoft.Data.SqlClient.SqlCommand();
            CmdScalar.CommandText = query;
            if (parameters != null)
            {
                CmdScalar.Parameters.AddRange(parameters);
            }
            CmdScalar.CommandType = ct;
            // The exact name "CalcMLM", or any text beginning "sp_getTransactionPivot" (for
            // example "sp_getTransactionPivot @id"), gets 600 seconds; every other command keeps
            // SqlCommand's default of 30 seconds. Both tests are case-sensitive, so "calcmlm"
            // keeps the default.
            if (query == "CalcMLM" || query.StartsWith("sp_getTransactionPivot"))
            {
                CmdScalar.CommandTimeout = 60 * 10;
            }
            CmdScalar.Connection = Conn;
            // The connection is opened before Fill, so the adapter leaves it open, and the finally
            // block is what closes it.
            Microsoft.Data.SqlClient.SqlDataAdapter sda = new Microsoft.Data.SqlClient.SqlDataAdapter(CmdScalar);
            DataTable dataTable = null;
            try
            {
                Conn.Open();
                dataTable = new DataTable();
                sda.Fill(dataTable);

            }
            catch (Microsoft.Data.SqlClient.SqlException ex)
            {
                // Unlike the DataSet and select methods, this catch does not reset dataTable to
                // null.
                r.Error = ex;
            }
            finally
            {
                Conn.Close();
            }
            try
            {
                r.DataTableValue = dataTable;
                return r;
            }
            catch (Exception ex)
            {
                r.Error = ex;
                return r;
            }
        }

        /// <summary>
        /// Returns nothing, so callers cannot tell how many rows it touched; a failing command
        /// throws its SqlException.
        /// </summary>
        public void ProccessNoneQuery(string query, SqlParameter[] parameters, System.Data.CommandType ct)
        {
            Microsoft.Data.SqlClient.SqlCommand CmdScalar = new Microsoft.Data.SqlClient.SqlCommand();
            // For stored procedures, any text from the first '@' onward is dropped: "sp_Save @a,
            // @b" becomes "sp_Save " (the trailing space is kept). An '@' at index 0 is not cut,
            // and Text commands are left untouched. Values still come only from the parameters
            // array.
            if (ct == System.Data.CommandType.StoredProcedure && query.IndexOf('@') > 0)
            {
                CmdScalar.CommandText = query.Substring(0, query.IndexOf('@'));
            }
            else
            {
                CmdScalar.CommandText = query;
            }
            if (parameters != null)
            {
                CmdScalar.Parameters.AddRange(parameters);
            }
            CmdScalar.CommandType = ct;

            CmdScalar.Connection = Conn;
            try
            {
                Conn.Open();
                CmdScalar.ExecuteNonQuery();

            }
            catch (Microsoft.Data.SqlClient.SqlException)
            {
                throw;
            }
            finally
            {
                Conn.Close();
            }
        }

        /// <summary>
        /// Both a failed command and one that returns no result set, such as a procedure with no
        /// SELECT, come back as null; a caller cannot tell them apart.
        /// </summary>
        internal DataSet GetDs(string query, SqlParameter[] sqlParameter, System.Data.CommandType storedProcedure)
        {
            DataSet ds = ProccessSqlDataset(query, sqlParameter, storedProcedure);
            if (ds == null || ds.Tables.Count == 0)
            {
                return null;
            }
            return ds;
        }

        /// <summary>
        /// Fill adds one DataTable per result set, in the order the command returns them.
        /// </summary>
        public DataSet ProccessSqlDataset(string query, SqlParameter[] parameters, System.Data.CommandType ct)
        {
            Microsoft.Data.SqlClient.SqlCommand CmdScalar = new Microsoft.Data.SqlClient.SqlCommand();
            CmdScalar.CommandText = query;
            if (parameters != null)
            {
                CmdScalar.Parameters.AddRange(parameters);
            }
            CmdScalar.CommandType = ct;
            CmdScalar.Connection = Conn;
            Microsoft.Data.SqlClient.SqlDataAdapter sda = new Microsoft.Data.SqlClient.SqlDataAdapter(CmdScalar);
            // This is null whenever the command fails, so the method then returns null.
            DataSet dataset = null;
            try
            {
                Conn.Open();
                dataset = new DataSet();
                sda.Fill(dataset);
            }
            catch (Microsoft.Data.SqlClient.SqlException)
            {
                dataset = null;
            }
            finally
            {
                Conn.Close();
            }
            try
            {
                return dataset;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The connection is closed in finally on every path; exceptions other than SqlException
        /// propagate after it closes.
        /// </summary>
        public DataTable ProccessSelectQuery(string query, Microsoft.Data.SqlClient.SqlParameter[] parameters, System.Data.CommandType ct)
        {
            Microsoft.Data.SqlClient.SqlCommand cmdScalar = new Microsoft.Data.SqlClient.SqlCommand();
            cmdScalar.CommandText = query;
            if (parameters != null)
            {
                cmdScalar.Parameters.AddRange(parameters);
            }
            cmdScalar.CommandType = ct;
            cmdScalar.Connection = Conn;
            Microsoft.Data.SqlClient.SqlDataAdapter sda = new Microsoft.Data.SqlClient.SqlDataAdapter(cmdScalar);
            // This is null whenever the command fails, so callers can tell a failure from a query
            // that found no rows.
            DataTable dataTable = null;
            try
            {
                Conn.Open();
                dataTable = new DataTable();
                sda.Fill(dataTable);
            }
            catch (Microsoft.Data.SqlClient.SqlException)
            {
                dataTable = null;
            }
            finally
            {
                Conn.Close();
            }
            try
            {
                return dataTable;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    #endregion

    /// <summary>
    /// Carrier for ProccessSqlValue's result: Error is null when the command succeeded.
    /// </summary>
    public class ResultOfDatabase
    {
        public DataTable DataTableValue { get; set; }
        public Exception Error { get; set; }

    }
}
