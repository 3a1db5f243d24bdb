/*
 * Admin controller for the MLM pages. It lists plan rows, starts a calculation run and lists runs,
 * and lets an admin assign an introducer to a user. The constructor writes the connection string
 * into a static field on DataAccess, and every action then builds its own DataAccess that relies
 * on that shared value. Query results come back as DataTables and are mapped by hand into models,
 * ViewBag entries or select lists for the views.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity.UI.V4.Pages.Internal.Account;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using TORSATRA.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using System.Data;

namespace TORSATRA.Controllers
{
    public class MLMController : AdminRoleNeedeController
    {
        /// <summary>
        /// Overwrites the static connection string on each request, since a controller instance is
        /// created per request; all DataAccess instances in the process read this one value.
        /// </summary>
        public MLMController(Data.TORSATRADbContext context, IConfiguration iConfiguration) : base(context)
        {

            Data.DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
        }
        public IActionResult Plan()
        {
            Data.DataAccess dataAccess = new Data.DataAccess();
            var r = dataAccess.GetData("sp_GetMLMPlan", null);
            List<MLMPlan> pr = new List<MLMPlan>();
            // Each column is copied in its own try/catch, so a DBNull, a missing column or a type
            // mismatch leaves only that property at its default while the rest of the row still
            // loads.
            for (int i = 0; i < r.DataTableValue.Rows.Count; i++)
            {
                MLMPlan p = new MLMPlan();
                try { p.ChildMinimumAmountOfSale = (long)r.DataTableValue.Rows[i]["ChildMinimumAmountOfSale"]; } catch { }
                try { p.ChildTreshhold = (int)r.DataTableValue.Rows[i]["ChildTreshhold"]; } catch { }
                try { p.ChildTreshholdGift = (long)r.DataTableValue.Rows[i]["ChildTreshholdGift"]; } catch { }
                try { p.Commission = (double)r.DataTableValue.Rows[i]["Commission"]; } catch { }
                // Unboxing DBNull to DateTime? throws rather than yielding null, so a NULL date
                // ends up null through the catch.
                try { p.FromDate = (DateTime?)r.DataTableValue.Rows[i]["FromDate"]; } catch { }
                try { p.LayerLevel = (int?)r.DataTableValue.Rows[i]["LayerLevel"]; } catch { }
                try { p.MLMPlanId = (int)r.DataTableValue.Rows[i]["MLMPlanId"]; } catch { }
                try { p.ToDate = (DateTime?)r.DataTableValue.Rows[i]["ToDate"]; } catch { }
                try { p.ToUserId = r.DataTableValue.Rows[i]["ToUserId"].ToString(); } catch { }
                try { p.TransactionProductTypeId = (int?)r.DataTableValue.Rows[i]["TransactionProductTypeId"]; } catch { }
                try { p.TransactionTypeId = (int?)r.DataTableValue.Rows[i]["TransactionTypeId"]; } catch { }

                pr.Add(p);
            }



            return View(pr);
        }

        [HttpPost]
        [AutoValidateAntiforgeryToken]
        public IActionResult RunMLMNow()
        {
            Data.DataAccess dataAccess = new Data.DataAccess();
            // Runs the CalcMLM stored procedure synchronously, then redirects to Runner so the
            // list reflects the new run and a browser refresh does not post again.
            dataAccess.ProccessSqlValue("CalcMLM", null, System.Data.CommandType.StoredProcedure);
            return RedirectToAction("Runner");
        }
        public IActionResult Runner()
        {
            Data.DataAccess dataAccess = new Data.DataAccess();
            var r = dataAccess.GetData("sp_GetMLMRunner", null);
            List<MLMRunnerData> runners = new List<MLMRunnerData>();
            for (int i = 0; i < r.DataTableValue.Rows.Count; i++)
            {
                MLMRunnerData runner = new MLMRunnerData();
                try { runner.MLMRunner = (long)r.DataTableValue.Rows[i]["MLMRunner"]; } catch { }
                try { runner.FromTransactionId = (long?)r.DataTableValue.Rows[i]["FromTransactionId"]; } catch { }
                try { runner.ToTransactionId = (long?)r.DataTableValue.Rows[i]["ToTransactionId"]; } catch { }
                try { runner.DateAdded = (DateTime?)r.DataTableValue.Rows[i]["DateAdded"]; } catch { }
                try { runner.FinishDate = (DateTime?)r.DataTableValue.Rows[i]["FinishDate"]; } catch { }
                try { runner.SumCredit = (long?)r.DataTableValue.Rows[i]["SumCredit"]; } catch { }
                try { runner.SumPerson = (long?)r.DataTableValue.Rows[i]["SumPerson"]; } catch { }
                try { runner.MLMPlanId = (int?)r.DataTableValue.Rows[i]["MLMPlanId"]; } catch { }

                // Skips rows whose MLMRunner is 0 or negative, which includes any row where that
                // cast failed and the field kept its default of 0.
                if (runner.MLMRunner > 0)
                {
                    runners.Add(runner);
                }
            }

            return View(runners);
        }

        public IActionResult Introducer()
        {


            // With a null userid, no current-introducer lookup runs and no user is preselected.
            LoadIntroducerData(null);


            return View();
        }
        /// <summary>
        /// Fills ViewBag for the Introducer view. When userid is non-empty, it first loads that
        /// user's current introducer. It then always loads the introduce table and the full user
        /// list for the select box.
        /// </summary>
        private void LoadIntroducerData(string userid)
        {
            TORSATRA.Data.DataAccess dataAccess = new Data.DataAccess();
            if (!string.IsNullOrEmpty(userid))
            {
                var res = dataAccess.GetData("exec sp_getCurrentUserIntroducer @userid", new SqlParameter[] { new SqlParameter("@userid", userid) });
                // Only the first row is used: column 0 goes to Username and column 1 to Email.
                // With no row, Info is set to an empty string instead.
                if (res != null && res.DataTableValue.Rows.Count > 0)
                {

                    try { ViewBag.Username = res.DataTableValue.Rows[0][0].ToString(); } catch { }
                    try { ViewBag.Email = res.DataTableValue.Rows[0][1].ToString(); } catch { }
                }
                else
                {
                    ViewBag.Info = "";
                }
            }
            List<string[]> Collection = new List<string[]>();
            var introduceData = dataAccess.GetData("exec sp_GetIntroduceData", null);
            if (introduceData != null && introduceData.DataTableValue.Rows.Count > 0)
            {
                for(int i=0;i<introduceData.DataTableValue.Rows.Count;i++)
                {
                    // Keeps only the first three columns of each row, as strings, in column order.
                    Collection.Add(new string[] { introduceData.DataTableValue.Rows[i][0].ToString(), introduceData.DataTableValue.Rows[i][1].ToString(), introduceData.DataTableValue.Rows[i][2].ToString() });
                }
            }
            ViewBag.Collection = Collection;
            List<KeyValuePair<string, string>> users = new List<KeyValuePair<string, string>>();
            var usersData = dataAccess.GetData("select Id,UserName from [dbo].[AspNetUsers]", null);
            for (int i = 0; i < usersData.DataTableValue.Rows.Count; i++)
            {
                // The pair is stored as (UserName, Id), so in the select list below the text is
                // the user name and the posted value is the Id.
                users.Add(new KeyValuePair<string, string>(usersData.DataTableValue.Rows[i][1].ToString(), usersData.DataTableValue.Rows[i][0].ToString()));
            }



            // Selected matches userid against the Id. For example, a userid of "abc" marks only
            // the user whose Id is "abc".
            ViewBag.Users = users.Select(a => new Microsoft.AspNetCore.Mvc.Rendering.SelectListItem()
            {
                Text = a.Key,
                Value = a.Value.ToString(),
                Selected = userid==a.Value
            });

        }
        [HttpPost]
        public IActionResult Introducer(string Username,string Introducer)
        {
            var username = Username;

            if(!string.IsNullOrEmpty(username))
            {
                // IsValidIntroducer returns a pair: Key tells whether the introducer may be set,
                // and Value holds the error text shown when it may not.
                var validation = SharedLogic.IsValidIntroducer(Introducer, false, username);
                if(validation.Key==true)
                {
                    SharedLogic.SubmitIntroducer(Introducer, username);
                    ViewBag.Info="معرف شما با موفقیت ثبت شد.";
                }
                else
                {
                    ViewBag.IntroducerError = validation.Value;
                }
            }
            else
            {
                ViewBag.IntroducerError = "این نام کاربری موجود نیست";
            }
            
            // The posted Username value is passed on as userid, so the current-introducer lookup
            // and the preselected list item both use it.
            LoadIntroducerData(username);
            return View();
        }
        private string getuserId(string username)
        {
            TORSATRA.Data.DataAccess dataAccess = new Data.DataAccess();
            // Matches the value against either UserName or Email and takes one Id.
            var result = dataAccess.GetData("select top 1 Id from AspNetUsers where UserName=@user or Email=@user", new SqlParameter[] { new SqlParameter("@user", username) });
            try
            {
                return result.DataTableValue.Rows[0][0].ToString();
            }
            catch (Exception)
            {
                // When no row matches, Rows[0] throws and an empty string is returned.
                return "";
            }
        }
    }
}
