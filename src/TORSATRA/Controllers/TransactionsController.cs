/*
 * Serves admin pages that search transactions, list user activity logs, summarise transactions for
 * pivot views and trace workflow runs. Each report action turns Jalali date strings into Gregorian
 * dates and builds SQL parameters, sending DBNull or -1 for absent filters. It then runs a stored
 * procedure or query through DataAccess and copies the result rows into model objects one field at
 * a time, ignoring any field that fails to convert. Dropdown and lookup data come from DataAccess
 * queries or the EF context and reach the views through ViewBag, some as JSON strings. The
 * workflow action builds a two-level tree from EF-loaded run logs and fills each step's input and
 * result from a log table chosen by the step's type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CommandType = System.Data.CommandType;
using System.Linq;
using System.Threading.Tasks;
using TORSATRA.Data;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace TORSATRA.Controllers
{
    /// <summary>
    /// Actions mix raw ADO.NET through DataAccess, used for stored procedures and ad hoc SQL, with
    /// EF queries through _context, used for typed lookup lists and the workflow trace.
    /// </summary>
    public class TransactionsController : AdminRoleNeedeController
    {
        /// <summary>
        /// EF context used for the dropdown lookup tables, the workflow run logs and the per-type
        /// step log tables.
        /// </summary>
        private readonly TORSATRADbContext _context;
        /// <summary>
        /// Sets the static DataAccess connection string from configuration each time the controller
        /// is built, so every DataAccess instance the actions create afterwards uses the
        /// TORSATRADbContext connection string.
        /// </summary>
        public TransactionsController(TORSATRADbContext context, IConfiguration iConfiguration) : base(context)
        {
            DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }


        /// <summary>
        /// Lists transactions matching the optional filters by calling sp_GetTransactionData, which
        /// receives every filter plus a row-count value. Returns the mapped rows as the model and
        /// fills ViewBag with the submitted filters, the summary table and the dropdown lists.
        /// </summary>
        public async Task<IActionResult> Index(long? transactionid, int? productId, int? transationtypeid, long? mobile, string userid,
            DateTime? fromDate, DateTime? todate, int? typeOfTransaction = null, string FromDateJalali = null,
            string ToDateJalali = null,string Count=null)
        {
            // Echo the raw filter values back to the view so the search form can show what was
            // submitted.
            ViewBag.transactionid = transactionid;
            ViewBag.mobile = mobile;
            ViewBag.userid = userid;
            ViewBag.fromDate = fromDate;
            ViewBag.todate = todate;
            ViewBag.typeOfTransaction = typeOfTransaction;
            ViewBag.FromDateJalali = FromDateJalali;
            ViewBag.ToDateJalali = ToDateJalali;
            ViewBag.Count = Count;


            
            // The date range comes only from the Jalali strings: any fromDate or todate bound from
            // the request is overwritten here, so a request with fromDate but no FromDateJalali
            // filters by whatever ToMiladiDate returns for a null string.
            fromDate = SharedLogic.ToMiladiDate(FromDateJalali);
            todate = SharedLogic.ToMiladiDate(ToDateJalali);
            
            
            DataAccess dataccess = new DataAccess();
            // Every filter is added whether or not it was supplied, with DBNull for a missing one,
            // so the procedure always gets the same set of named parameters.
            List<SqlParameter> para = new List<SqlParameter>();
            if (transactionid != null)
            {
                para.Add(new SqlParameter("transactionid", transactionid));
            }
            else
            {
                para.Add(new SqlParameter("transactionid", DBNull.Value));
            }
            if (productId != null)
            {
                para.Add(new SqlParameter("productId", productId));
            }
            else
            {
                para.Add(new SqlParameter("productId", DBNull.Value));
            }

            if (transationtypeid != null)
            {
                para.Add(new SqlParameter("transationtypeid", transationtypeid));
            }
            else
            {
                para.Add(new SqlParameter("transationtypeid", DBNull.Value));
            }

            if (mobile != null)
            {
                para.Add(new SqlParameter("mobile", mobile));
            }
            else
            {
                para.Add(new SqlParameter("mobile", DBNull.Value));
            }

            if (userid != null)
            {
                para.Add(new SqlParameter("userid", userid));
            }
            else
            {
                para.Add(new SqlParameter("userid", DBNull.Value));
            }

            if (fromDate != null)
            {
                para.Add(new SqlParameter("fromDate", fromDate));
            }
            else
            {
                para.Add(new SqlParameter("fromDate", DBNull.Value));
            }

            if (todate != null)
            {
                para.Add(new SqlParameter("todate", todate));
            }
            else
            {
                para.Add(new SqlParameter("todate", DBNull.Value));
            }
            // An absent typeOfTransaction is sent as -1 rather than DBNull, so for this filter a
            // missing value arrives as -1, not NULL.
            para.Add(new SqlParameter("typeOfTransaction", typeOfTransaction ?? -1));
            // Count is passed through as a string; when it is absent the string "5" is sent as
            // cnt.
            if (Count != null)
            {
                para.Add(new SqlParameter("cnt", Count));
            }
            else
            {
                para.Add(new SqlParameter("cnt", "5"));
            }
            // Runs as a stored procedure and returns a DataSet: table 0 holds the transaction rows
            // and table 1, when present, the summary.
            var res = dataccess.GetDs("sp_GetTransactionData " , para.ToArray(), CommandType.StoredProcedure);

            List<Transaction> tTransactions = new List<Transaction>();
            for (int i = 0; i < res.Tables[0].Rows.Count; i++)
            {
                // Each column is copied in its own try, so a missing column, a NULL or a type
                // mismatch only leaves that property at its default. Unboxing DBNull to long or to
                // a nullable such as DateTime? throws and is swallowed, while ToString on DBNull
                // yields an empty string: a NULL TraceNumber becomes "" but a NULL ResponseDate is
                // left unset.
                Transaction tTransaction = new Transaction();
                try
                {
                    // Unboxing needs the exact boxed type, so an Amount column stored as int
                    // rather than bigint would throw here and leave the default; the same holds
                    // for every cast below.
                    tTransaction.Amount = (long)res.Tables[0].Rows[i]["Amount"];
                }
                catch { }
                try
                {
                    tTransaction.BankAndTerminal = res.Tables[0].Rows[i]["BankAndTerminal"].ToString();
                }
                catch { }
                try
                {
                    tTransaction.DateAdded = (DateTime?)res.Tables[0].Rows[i]["DateAdded"];
                }
                catch { }
                try
                {
                    tTransaction.FromPhoneNumber = (long?)res.Tables[0].Rows[i]["FromPhoneNumber"];
                }
                catch { }
                try
                {
                    tTransaction.IsNet = (bool?)res.Tables[0].Rows[i]["IsNet"];
                }
                catch { }
                try
                {
                    tTransaction.OpratorId = (int?)res.Tables[0].Rows[i]["OpratorId"];
                }
                catch { }
                try
                {
                    tTransaction.PaymentStatus = res.Tables[0].Rows[i]["PaymentStatus"].ToString();
                }
                catch { }
                try
                {
                    tTransaction.ProductStatus = res.Tables[0].Rows[i]["ProductStatus"].ToString();
                }
                catch { }
                try
                {
                    tTransaction.ProductType = res.Tables[0].Rows[i]["ProductType"].ToString();
                }
                catch { }
                try
                {
                    tTransaction.Product_CartId = (long?)res.Tables[0].Rows[i]["Product_CartId"];
                }
                catch { }
                try
                {
                    tTransaction.ReferenceNumber = res.Tables[0].Rows[i]["ReferenceNumber"].ToString();
                }
                catch { }
                try
                {
                    tTransaction.ResponseDate = (DateTime?)res.Tables[0].Rows[i]["ResponseDate"];
                }
                catch { }
                try
                {
                    tTransaction.SimTypeId = (int?)res.Tables[0].Rows[i]["SimTypeId"];
                }
                catch { }
                try
                {
                    tTransaction.ToPhoneNumber = (long?)res.Tables[0].Rows[i]["ToPhoneNumber"];
                }
                catch { }
                try
                {
                    tTransaction.TraceNumber = res.Tables[0].Rows[i]["TraceNumber"].ToString();
                }
                catch { }
                try
                {
                    tTransaction.TransactionId = (long)res.Tables[0].Rows[i]["TransactionId"];
                }
                catch { }
                try
                {
                    tTransaction.TransactionType = res.Tables[0].Rows[i]["TransactionType"].ToString();
                }
                catch { }
                try
                {
                    tTransaction.WorkFlowRunId = (long?)res.Tables[0].Rows[i]["WorkFlowRunId"];
                }
                catch { }
                try
                {
                    tTransaction.UserName = res.Tables[0].Rows[i]["UserName"].ToString();
                }
                catch { }
                try
                {
                    tTransaction.Email = res.Tables[0].Rows[i]["Email"].ToString();
                }
                catch { }
                try
                {
                    tTransaction.Name = res.Tables[0].Rows[i]["Name"].ToString();
                }
                catch { }
                try
                {
                    tTransaction.LastName = res.Tables[0].Rows[i]["LastName"].ToString();
                }
                catch { }
                try
                {
                    tTransaction.ExtraAmount = (long)res.Tables[0].Rows[i]["ExtraAmount"];
                }
                catch { }
                try
                {
                    tTransaction.ExtraAmountTitle = res.Tables[0].Rows[i]["ExtraAmountTitle"].ToString();
                }
                catch { }
                tTransactions.Add(tTransaction);
            }

            try
            {
                // A missing second result set makes Tables[1] throw; the catch then leaves
                // ViewBag.Summery unset, so the view sees it as null.
                ViewBag.Summery = res.Tables[1];
            }
            catch (Exception e)
            {
            }
            // Builds the user dropdown with UserName (column 1) as text and Id (column 0) as
            // value; the item whose Id equals the userid filter is marked selected, so a filtered
            // page keeps its choice.
            List<KeyValuePair<string, string>> users = new List<KeyValuePair<string, string>>();
            var usersData=dataccess.GetData("select Id,UserName from [dbo].[AspNetUsers]", null);
            for (int i = 0; i < usersData.DataTableValue.Rows.Count; i++)
            {
                users.Add(new KeyValuePair<string, string>(usersData.DataTableValue.Rows[i][1].ToString(), usersData.DataTableValue.Rows[i][0].ToString()));
            }
            ViewBag.Users= users.Select(a => new Microsoft.AspNetCore.Mvc.Rendering.SelectListItem()  { Text = a.Key, Value = a.Value.ToString(),Selected= userid==a.Value });


            // Lookups are read with AsNoTracking because they are only displayed; the current
            // transationtypeid and productId become the SelectList selected values.
            ViewBag.transationtypeids =new SelectList(_context.TransactionTypes.AsNoTracking().ToList(), "TransactionTypeId", "Title",transationtypeid);
            ViewBag.productIds = new SelectList(_context.TransactionProductTypes.AsNoTracking().ToList(), "TransactionProductTypeId", "Title", productId);

            return View(tTransactions);
        }








        /// <summary>
        /// Shows user activity log entries from sp_getUserLogger, filtered by date range, user
        /// name, URL and an errors-only flag, together with a user-name dropdown.
        /// </summary>
        public async Task<IActionResult> LoggerInfo(DateTime? fromDate, DateTime? todate, string FromDateJalali, string ToDateJalali,string UserName,string url,bool OnlyError=false)
        {
            // As in Index, the bound fromDate and todate are replaced by the converted Jalali
            // strings.
            fromDate = SharedLogic.ToMiladiDate(FromDateJalali);
            todate = SharedLogic.ToMiladiDate(ToDateJalali);


            DataAccess dataccess = new DataAccess();
            List<SqlParameter> para = new List<SqlParameter>();
            // Absent dates are sent as DBNull so that both date parameters are always present in
            // the positional call below.
            if (fromDate != null)
            {
                para.Add(new SqlParameter("fromDate", fromDate));
            }
            else
            {
                para.Add(new SqlParameter("fromDate", DBNull.Value));
            }

            if (todate != null)
            {
                para.Add(new SqlParameter("todate", todate));
            }
            else
            {
                para.Add(new SqlParameter("todate", DBNull.Value));
            }
            // Unlike Index, empty strings also count as absent here, so a cleared text box sends
            // NULL instead of "".
            if (!string.IsNullOrEmpty(UserName))
            {
                para.Add(new SqlParameter("username", UserName));
            }
            else
            {
                para.Add(new SqlParameter("username", DBNull.Value));
            }
            if (!string.IsNullOrEmpty(url))
            {
                para.Add(new SqlParameter("url", url));
            }
            else
            {
                para.Add(new SqlParameter("url", DBNull.Value));
            }
            // OnlyErr is always sent as a bool and defaults to false when the request omits it.
            para.Add(new SqlParameter("OnlyErr", OnlyError));
            // The command text is built from the parameter names in insertion order, giving
            // "sp_getUserLogger @fromDate,@todate,@username,@url,@OnlyErr". Values bind by name,
            // but the EXEC passes them by position, so reordering the Add calls above would shift
            // the arguments.
            var result = dataccess.GetData($"sp_getUserLogger { string.Join(",",para.Select(r=>"@"+r.ParameterName))}", para.ToArray());

            // Rows are mapped as in Index: each column sits in its own try, so a bad or NULL
            // column leaves that property at its default while the row is still added.
            List<Logger> loggers = new List<Logger>();
            for (int i = 0; i < result.DataTableValue.Rows.Count; i++)
            {
                Logger logger = new Logger();
                try
                {
                    logger.LoggerId = (long)result.DataTableValue.Rows[i]["LoggerId"];
                }
                catch { }
                try
                {
                    logger.Browser = result.DataTableValue.Rows[i]["Browser"].ToString();
                }
                catch { }
                try
                {
                    logger.OS = result.DataTableValue.Rows[i]["OS"].ToString();
                }
                catch { }
                try
                {
                    logger.Url = result.DataTableValue.Rows[i]["Url"].ToString();
                }
                catch { }
                try
                {
                    logger.Username = result.DataTableValue.Rows[i]["Username"].ToString();
                }
                catch { }
                try
                {
                    logger.Browser = result.DataTableValue.Rows[i]["Browser"].ToString();
                }
                catch { }
                try
                {
                    logger.DateAdded = (DateTime?)result.DataTableValue.Rows[i]["DateAdded"];
                }
                catch { }
                try
                {
                    logger.ExceptionMessage = result.DataTableValue.Rows[i]["ExceptionMessage"].ToString();
                }
                catch { }
                try
                {
                    logger.ExceptionStackTrace = result.DataTableValue.Rows[i]["ExceptionStackTrace"].ToString();
                }
                catch { }
                try
                {
                    logger.LogTime = (DateTime?)result.DataTableValue.Rows[i]["LogTime"];
                }
                catch { }
                try
                {
                    logger.IP = result.DataTableValue.Rows[i]["IP"].ToString();
                }
                catch { }
                loggers.Add(logger);
            }
            
            // Here both the text and the value of each item are the user name, which matches the
            // username filter passed to the procedure; Id is read but not used.
            List<string> users = new List<string>();
            var usersData = dataccess.GetData("select Id,UserName from [dbo].[AspNetUsers]with(nolock)", null);
            for (int i = 0; i < usersData.DataTableValue.Rows.Count; i++)
            {
                users.Add(usersData.DataTableValue.Rows[i][1].ToString());
            }
            ViewBag.ToUserId = users.Select(a => new Microsoft.AspNetCore.Mvc.Rendering.SelectListItem() { Text = a, Value = a.ToString() });


            return View(loggers);
        }







        /// <summary>
        /// Aggregates transactions with sp_getTransactionPivot over a date range and optional
        /// product and payment status. It hands the rows and three lookup tables to the view as
        /// JSON strings and leaves the pivot layout to the view.
        /// </summary>
        public async Task<IActionResult> Pivot(int? productStatus, int? paymentStatus, DateTime? fromDate, DateTime? todate, string FromDateJalali, string ToDateJalali)
        {

            fromDate = SharedLogic.ToMiladiDate(FromDateJalali);
            todate = SharedLogic.ToMiladiDate(ToDateJalali);


            DataAccess dataccess = new DataAccess();
            List<SqlParameter> para = new List<SqlParameter>();
            if (fromDate != null)
            {
                para.Add(new SqlParameter("fromDate", fromDate));
            }
            else
            {
                para.Add(new SqlParameter("fromDate", DBNull.Value));
            }

            if (todate != null)
            {
                para.Add(new SqlParameter("todate", todate));
            }
            else
            {
                para.Add(new SqlParameter("todate", DBNull.Value));
            }
            // Absent statuses become -1, so both status parameters are always sent as integers,
            // never NULL.
            productStatus = productStatus ?? -1;
            paymentStatus = paymentStatus ?? -1;
            para.Add(new SqlParameter("productStatus", productStatus));
            para.Add(new SqlParameter("paymentStatus", paymentStatus));
            // Expands to "sp_getTransactionPivot @fromDate,@todate,@productStatus,@paymentStatus",
            // so the Add order above fixes the positional argument order.
            var res = dataccess.GetData($"sp_getTransactionPivot { string.Join(",", para.Select(r => "@" + r.ParameterName))}", para.ToArray());
            var pivotList = new List<PivotData>();

            // sumAmount is read as long? and cnt_all as long; any cast that throws, including one
            // on NULL, leaves that field at its default while the row is still added.
            for(int i=0;i<res.DataTableValue.Rows.Count;i++)
            {
                var pivotData = new PivotData();
                try
                {
                    pivotData.sumAmount = (long?)res.DataTableValue.Rows[i]["sumAmount"];
                }
                catch { }
                try
                {
                    pivotData.TransactionProductTypeId = (int?)res.DataTableValue.Rows[i]["TransactionProductTypeId"];
                }
                catch { }
                try
                {
                    pivotData.TransactionTypeId = (int?)res.DataTableValue.Rows[i]["TransactionTypeId"];
                }
                catch { }
                try
                {
                    pivotData.TransactionBankAndTerminalId = (int?)res.DataTableValue.Rows[i]["TransactionBankAndTerminalId"];
                }
                catch { }
                try
                {
                    pivotData.cnt_all = (long)res.DataTableValue.Rows[i]["cnt_all"];
                }
                catch { }
                pivotList.Add(pivotData);
            }
            // Serialized with Newtonsoft defaults, so the JSON keys keep their C# names and
            // casing, such as sumAmount and cnt_all.
            ViewBag.pivot = JsonConvert.SerializeObject(pivotList);

            // Product types joined to their company give Title, Profit and the company Name, keyed
            // by TransactionProductTypeId so the pivot rows can be labelled.
            var res2 = dataccess.GetData($"select TransactionProductTypeId,Title,Profit,Name from  tblTransactionProductType join tblcompany on tblcompany.companyid=tblTransactionProductType.companyid", null);
            ViewBag.TransactionProductTypeId = JsonConvert.SerializeObject(res2.DataTableValue.AsEnumerable().Select(r => new { TransactionProductTypeId = r["TransactionProductTypeId"], Title = r["Title"],Profit=r["Profit"],Name=r["Name"] }));
            
            // select * with r[0] and r[1] relies on the table's column order: the first column is
            // taken as the id and the second as the title.
            var res3 = dataccess.GetData($"select * from  tblTransactionType", null);
            ViewBag.TransactionTypeId= JsonConvert.SerializeObject(res3.DataTableValue.AsEnumerable().Select(r => new { TransactionTypeId = r[0], Title = r[1] }));
            
            // Uses the same positional reading: column 0 becomes TransactionBankAndTerminalId and
            // column 1 becomes Title.
            var res4 = dataccess.GetData($"select * from  tblTransactionBankAndTerminal", null);
            ViewBag.TransactionBankAndTerminalId = JsonConvert.SerializeObject(res4.DataTableValue.AsEnumerable().Select(r => new { TransactionBankAndTerminalId = r[0], Title = r[1] }));


            return View();

        }








        /// <summary>
        /// Follows the same flow as Pivot but calls sp_getTransactionPivotWithSKU and also maps sku
        /// and SKUTitle for each row; the lookup JSON in ViewBag is built the same way.
        /// </summary>
        public async Task<IActionResult> PivotSKU(int? productStatus, int? paymentStatus, DateTime? fromDate, DateTime? todate, string FromDateJalali, string ToDateJalali)
        {

            fromDate = SharedLogic.ToMiladiDate(FromDateJalali);
            todate = SharedLogic.ToMiladiDate(ToDateJalali);


            DataAccess dataccess = new DataAccess();
            List<SqlParameter> para = new List<SqlParameter>();
            if (fromDate != null)
            {
                para.Add(new SqlParameter("fromDate", fromDate));
            }
            else
            {
                para.Add(new SqlParameter("fromDate", DBNull.Value));
            }

            if (todate != null)
            {
                para.Add(new SqlParameter("todate", todate));
            }
            else
            {
                para.Add(new SqlParameter("todate", DBNull.Value));
            }
            // As in Pivot, absent statuses are sent as -1.
            productStatus = productStatus ?? -1;
            paymentStatus = paymentStatus ?? -1;
            para.Add(new SqlParameter("productStatus", productStatus));
            para.Add(new SqlParameter("paymentStatus", paymentStatus));
            // The parameter order here sets the SKU procedure's positional arguments, in the same
            // way as in Pivot.
            var res = dataccess.GetData($"sp_getTransactionPivotWithSKU { string.Join(",", para.Select(r => "@" + r.ParameterName))}", para.ToArray());
            var pivotList = new List<PivotData>();

            for (int i = 0; i < res.DataTableValue.Rows.Count; i++)
            {
                var pivotData = new PivotData();
                try
                {
                    pivotData.sumAmount = (long?)res.DataTableValue.Rows[i]["sumAmount"];
                }
                catch { }
                try
                {
                    pivotData.TransactionProductTypeId = (int?)res.DataTableValue.Rows[i]["TransactionProductTypeId"];
                }
                catch { }
                try
                {
                    pivotData.TransactionTypeId = (int?)res.DataTableValue.Rows[i]["TransactionTypeId"];
                }
                catch { }
                try
                {
                    pivotData.TransactionBankAndTerminalId = (int?)res.DataTableValue.Rows[i]["TransactionBankAndTerminalId"];
                }
                catch { }
                try
                {
                    // sku is unboxed as long?, so a column of any other numeric type leaves it at
                    // its default.
                    pivotData.sku = (long?)res.DataTableValue.Rows[i]["sku"];
                }
                catch { }
                try
                {
                    pivotData.SKUTitle = res.DataTableValue.Rows[i]["SKUTitle"].ToString();
                }
                catch { }
                try
                {
                    pivotData.cnt_all = (long)res.DataTableValue.Rows[i]["cnt_all"];
                }
                catch { }
                pivotList.Add(pivotData);
            }
            ViewBag.pivot = JsonConvert.SerializeObject(pivotList);

            var res2 = dataccess.GetData($"select TransactionProductTypeId,Title,Profit,Name from  tblTransactionProductType join tblcompany on tblcompany.companyid=tblTransactionProductType.companyid", null);
            ViewBag.TransactionProductTypeId = JsonConvert.SerializeObject(res2.DataTableValue.AsEnumerable().Select(r => new { TransactionProductTypeId = r["TransactionProductTypeId"], Title = r["Title"], Profit = r["Profit"], Name = r["Name"] }));

            var res3 = dataccess.GetData($"select * from  tblTransactionType", null);
            ViewBag.TransactionTypeId = JsonConvert.SerializeObject(res3.DataTableValue.AsEnumerable().Select(r => new { TransactionTypeId = r[0], Title = r[1] }));

            var res4 = dataccess.GetData($"select * from  tblTransactionBankAndTerminal", null);
            ViewBag.TransactionBankAndTerminalId = JsonConvert.SerializeObject(res4.DataTableValue.AsEnumerable().Select(r => new { TransactionBankAndTerminalId = r[0], Title = r[1] }));


            return View();

        }







        /// <summary>
        /// Shows up to three workflow runs, newest WorkFlowRunLogId first, as a JSON tree of run
        /// and step nodes. Each supplied filter narrows the same query, so the filters combine with
        /// AND; with no filters the three latest runs are shown.
        /// </summary>
        public async Task<IActionResult> WorkflowIndex(long? WorkFlowRunLogId, long? transactionid, long? phone)
        {
            // Run logs are loaded with their detail rows and each detail's CurrentWorkFlowDetails,
            // which the trace below reads to get each step's type.
            var wfrds = _context.WorkFlowRunLogs.
                Include(m => m.WorkFlowRunLogDetailses).ThenInclude(m => m.CurrentWorkFlowDetails).AsQueryable();

            if (WorkFlowRunLogId != null)
            {
                wfrds = wfrds.Where(r => r.WorkFlowRunLogId == WorkFlowRunLogId).Include(r => r.WorkFlowRunLogDetailses);
            }
            // The transaction's WorkFlowRunId is looked up with raw SQL, and only the first row is
            // used. When the row is missing or its run id is NULL, Where(r => false) yields an
            // empty result instead of dropping the filter.
            if (transactionid != null)
            {
                DataAccess dataAccess = new DataAccess();
                var result = dataAccess.GetData($"select WorkFlowRunId from tbltransaction with(nolock) where transactionid=@tid",
                    new[] { new SqlParameter("tid", transactionid) });
                if (result.DataTableValue != null && result.DataTableValue.Rows.Count>0 && !result.DataTableValue.Rows[0].IsNull(0))
                {
                    wfrds = wfrds.Where(r => r.WorkFlowRunLogId==(long)result.DataTableValue.Rows[0][0])
                        .Include(r => r.WorkFlowRunLogDetailses);
                }
                else
                {
                    wfrds = wfrds.Where(r => false);
                }
            }
            // A phone can match several runs, so the procedure's ids are collected into a list and
            // matched with Contains.
            if (phone != null)
            {
                DataAccess dataAccess = new DataAccess();
                var result = dataAccess.GetData($"sp_getWFRIDFromPhone @phone",
                    new[] { new SqlParameter("@phone", phone) });
                // A NULL run id is skipped in any row; with no run id left the list is empty.
                if (result.DataTableValue != null && result.DataTableValue.Rows.Count > 0)
                {
                    List<long> ids = new List<long>();
                    for (int i = 0; i < result.DataTableValue.Rows.Count; i++)
                    {
                        if (!result.DataTableValue.Rows[i].IsNull(0))
                            ids.Add((long)result.DataTableValue.Rows[i][0]);
                    }
                    wfrds = wfrds.Where(r => ids.Contains(r.WorkFlowRunLogId))
                        .Include(r => r.WorkFlowRunLogDetailses);
                }
                else
                {
                    wfrds = wfrds.Where(r => false);
                }
            }


            // ToList runs the query here; everything after this works on at most three runs in
            // memory.
            var wfrdsList = wfrds.OrderByDescending(r => r.WorkFlowRunLogId).Take(3).ToList();
            // Each run becomes a top node typed "Workflow Run", and each of its detail rows
            // becomes a child; a detail with no CurrentWorkFlowDetails gets WorkFlowTypeId 0.
            var wfrdsTrace = wfrdsList.Select(r => new WorkFlowTrace()
            {
                data = new WorkFlowTraceInfo()
                {
                    Type = "Workflow Run", WorkFlowRunLogId = r.WorkFlowRunLogId,
                    CreateDate= r.CreateDate,
                    ResposeDate= r.ResposeDate,
                },kids=r.WorkFlowRunLogDetailses.Select(t => new WorkFlowTrace()
                {
                    data = new WorkFlowTraceInfo()
                    {
                       WorkFlowRunLogDetailsId=t.WorkFlowRunLogDetailsId,
                       WorkFlowTypeId = t.CurrentWorkFlowDetails != null ? t.CurrentWorkFlowDetails.WorkFlowTypeId : 0,
                        CreateDate = t.CreateDate,
                        ResposeDate= t.ResposeDate
                    }
                }).ToList()
            }).ToList();
            
            // Second pass over the children: it resolves the type name, then splits the
            // "input@@@result" string from GetInputData, which queries the database once per step.
            // For "a@@@b", InputData becomes "a" and ResultData "b". For "", index [1] throws,
            // ResultData stays unset and InputData becomes "". A result that itself contains @@@
            // is cut at its next marker.
            wfrdsTrace.ForEach(r =>
            {
                r.kids.ForEach(t =>
                {
                    t.data.Type = GetWorkFlowDetailsType(t.data.WorkFlowTypeId);
                    t.data.InputData = GetInputData(t);
                    try
                    {
                        t.data.ResultData = t.data.InputData.Split("@@@")[1];
                    }
                    catch { }
                    try
                    {
                        t.data.InputData = t.data.InputData.Split("@@@")[0];
                    }
                    catch { }
                    // Leaf steps get an empty kids list, so each child serializes with an empty
                    // array rather than no key.
                    t.kids = new List<WorkFlowTrace>();
                });
            });
            
            // Null properties are left out of the JSON, so a step whose ResultData was never set
            // has no ResultData key at all.
            ViewBag.DataJson = JsonConvert.SerializeObject(wfrdsTrace, Formatting.None, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
            });
            
            return View();

            
            
            
        }

        /// <summary>
        /// Returns the first row of sp_getTransactionDetails as a flat JSON array that alternates
        /// column name and value and skips NULL columns. For columns A=1, B=NULL and C=x the result
        /// is ["A","1","C","x"]; no rows gives [].
        /// </summary>
        [HttpPost]
        public ActionResult GetTransactionData(long id)
        {
            DataAccess dataAccess = new DataAccess();
            var result = dataAccess.GetData($"sp_getTransactionDetails @tid",
                new[] { new SqlParameter("tid", id) });

            List<string> namesAndValues = new List<string>();
            if (result.DataTableValue != null && result.DataTableValue.Rows.Count > 0)
            {
                for (int i = 0; i < result.DataTableValue.Columns.Count; i++)
                {
                    if (!result.DataTableValue.Rows[0].IsNull(i))
                    {
                        namesAndValues.AddRange(new[] {result.DataTableValue.Columns[i].ColumnName,result.DataTableValue.Rows[0][i].ToString()});
                    }
                }
            }
            return Json(namesAndValues);
        }

        /// <summary>
        /// Picks the step log table by WorkFlowTypeId (database object, web service or shopping
        /// page) and returns that row's InputData and ResultData joined by "@@@", the marker
        /// WorkflowIndex splits on. Any other type, or no log row for the step, gives "". A null
        /// part concatenates as empty, so the result is never null.
        /// </summary>
        private string GetInputData(WorkFlowTrace t)
        {
            if (t.data.WorkFlowTypeId == (int)SharedLogic.WorkFlowType.Database_object)
            {
                var wfrd = _context.DatabaseRunLogDetailses.FirstOrDefault(r =>
                    r.WorkFlowRunLogDetailsId == t.data.WorkFlowRunLogDetailsId);
                if (wfrd == null)
                {
                    return "";
                }
                return wfrd.InputData+"@@@"+wfrd.ResultData;
            }
            if (t.data.WorkFlowTypeId == (int)SharedLogic.WorkFlowType.Webservice)
            {
                var wfrd = _context.WebServiceRunLogDetails.FirstOrDefault(r =>
                    r.WorkFlowRunLogDetailsId == t.data.WorkFlowRunLogDetailsId);
                if (wfrd == null)
                {
                    return "";
                }
                return wfrd.InputData + "@@@" + wfrd.ResultData;
            }
            if (t.data.WorkFlowTypeId == (int)SharedLogic.WorkFlowType.ShoppingPage)
            {
                var wfrd = _context.ShoppingPageRunLogDetailses.FirstOrDefault(r =>
                    r.WorkFlowRunLogDetailsId == t.data.WorkFlowRunLogDetailsId);
                if (wfrd == null)
                {
                    return "";
                }
                return wfrd.InputData + "@@@" + wfrd.ResultData;
            }
            return "";
        }
        /// <summary>
        /// Turns the type id into its WorkFlowType member name. A null id makes .Value throw, so ""
        /// is returned; a number with no named member does not throw and comes back as its digits.
        /// </summary>
        private string GetWorkFlowDetailsType(int? workFlowTypeId)
        {
            try
            {
                return ((SharedLogic.WorkFlowType) workFlowTypeId.Value).ToString();
            }
            catch (Exception e)
            {
                return "";
            }

        }


    }



}
