/*
 * Admin pages for creating, listing, editing and deleting MLM plans. Entity Framework does the
 * plan storage, and a raw-SQL DataAccess helper reads users and runs a validation procedure.
 * Create and Edit each bind the plan plus three loose form strings: two Jalali dates, which
 * SharedLogic converts to Miladi, and a percent text, which GetCommission turns into a fraction.
 * When a post fails validation, the typed date text goes back into ViewBag and LoadData refills
 * the dropdowns with the posted plan's selections. PercentIsValid is a separate JSON endpoint that
 * returns a stored procedure's verdict.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using TORSATRA.Data;
using Microsoft.Extensions.Configuration;
using Microsoft.Data.SqlClient;
using System.Data;
using CommandType = System.Data.CommandType;

namespace TORSATRA.Controllers
{
    public class MLMPlansController : AdminRoleNeedeController
    {
        private readonly TORSATRADbContext _context;

        public MLMPlansController(TORSATRADbContext context, IConfiguration   iConfiguration) :base(context)
        {
            // DataAccess is set through its type name here, so the connection string must be
            // assigned before LoadData or PercentIsValid creates a DataAccess instance.
            DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        // GET: MLMPlans
        public async Task<IActionResult> Index(bool? getall=false)
        {
            // Plans come back newest id first, and the context does not track them because the
            // list is only rendered.
            var result = _context.MLMPlans.OrderByDescending(r=>r.MLMPlanId).AsNoTracking();
            // The list is cut to ten only when getall is false, which is the default. A request
            // with getall=true, or with a null getall (null == false is false), shows every plan.
            if (getall == false)
                result = result.Take(10);
            return View(await result.ToListAsync());
        }

        // GET: MLMPlans/Details/5
        public async Task<IActionResult> Details(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var mLMPlan = await _context.MLMPlans
                .FirstOrDefaultAsync(m => m.MLMPlanId == id);
            if (mLMPlan == null)
            {
                return NotFound();
            }

            return View(mLMPlan);
        }

        // GET: MLMPlans/Create
        public IActionResult Create()
        {
            LoadData();
            return View();
        }

        private void LoadData(MLMPlan inData = null)
        {
            // Each lookup call runs only while its SharedLogic list is still null, and its return
            // value is discarded. The lists must be non-null before the SelectLists below read
            // them.
            if (SharedLogic.TransactionProductTypes == null)
                SharedLogic.GetTransactionProductTypeById(1);
            if (SharedLogic.TransactionTypes == null)
                SharedLogic.GetTransactionTypeById(1);

            if (inData != null)
                ViewBag.CommissionStr = inData.CommissionStr = (inData.Commission.GetValueOrDefault() * 100).ToString("0.####") + "%";

            // Keys are the ids and values the display text. inData is null on Create, so no item
            // is preselected.
            ViewBag.TransactionTypeId=new SelectList(SharedLogic.TransactionTypes, "Key", "Value", inData?.TransactionTypeId);
            ViewBag.TransactionProductTypeId=new SelectList(SharedLogic.TransactionProductTypes, "Key", "Value", inData?.TransactionProductTypeId);

            var dataAccess = new DataAccess();
            var list = new List<KeyValuePair<string, string>>();
            // Column 0 is Id and column 1 is UserName. The loop stores UserName as the key (the
            // shown text) and Id as the value, so the form posts the user's Id as ToUserId.
            var dt = dataAccess.GetData("select Id,UserName from [dbo].[AspNetUsers]", null);

            for (var i = 0; i < dt.DataTableValue.Rows.Count; i++)
            {
                list.Add(new KeyValuePair<string, string>(dt.DataTableValue.Rows[i][1].ToString(), dt.DataTableValue.Rows[i][0].ToString()));
            }
            // This Select is deferred, so it runs when the view renders. An item is selected when
            // its Id equals the plan's ToUserId.
            ViewBag.ToUserId = list.Select(a => new SelectListItem()
            {
                Text = a.Key,
                Value = a.Value.ToString(),
                Selected = inData != null && inData.ToUserId == (a.Value)
            });
        }

        // POST: MLMPlans/Create
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("MLMPlanId,LayerLevel,MinimumAmountSale,MinimumAmountSaleGift,TransactionTypeId,TransactionProductTypeId,Commission,FromDate,ToDate,ToUserId,ChildTreshhold,ChildTreshholdGift,ChildMinimumAmountOfSale")] MLMPlan mLMPlan,
            string FromDateJalali, string ToDateJalali, string CommissionStr)
        {
            // The percent is parsed before ModelState.IsValid is checked, because an unparsable
            // percent adds a model error and makes this check fail.
            var commission = GetCommission(CommissionStr);
            if (ModelState.IsValid)
            {
                mLMPlan.Commission = commission;
                // Any FromDate and ToDate bound from the form are overwritten by the converted
                // Jalali text.
                mLMPlan.FromDate = SharedLogic.ToMiladiDate(FromDateJalali);
                mLMPlan.ToDate= SharedLogic.ToMiladiDate(ToDateJalali);

                _context.Add(mLMPlan);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }

            // On a failed post, the user's own date text is sent back so the date boxes keep what
            // was typed.
            ViewBag.FromDateJalali = FromDateJalali;
            ViewBag.ToDateJalali = ToDateJalali;

            LoadData(mLMPlan);

            return View(mLMPlan);
        }
        /// <summary>
        /// Turns the form's percent text into a fraction: "12.5%" becomes 0.125. An empty box yields
        /// null, so the plan is saved with no commission; other text that double.Parse rejects also
        /// yields null and adds a model error, so the form is shown again.
        /// </summary>
        private double? GetCommission(string commissionStr)
        {
            try
            {
                // For example, "12.5%" becomes 12.5 and then 0.125. double.Parse follows the
                // current culture's decimal separator. A null string throws inside the try and is
                // caught; because it counts as blank, no error is added.
                return (double.Parse(commissionStr.Replace("%",""))) / 100;
            }
            catch (Exception)
            {
                if (!string.IsNullOrWhiteSpace(commissionStr))
                    ModelState.AddModelError(string.Empty, "درصد پورسانت معتبر نیست");
                return null;
            }
        }

        /// <summary>
        /// Formats a fraction as a percent with three decimals and culture grouping, so 0.125 gives
        /// "12.500%". A null commission makes .Value throw, and the catch returns an empty string.
        /// </summary>
        private string GetCommission(double? commission)
        {
            try
            {
                return (commission * 100).Value.ToString("N3") + "%";
            }
            catch (Exception)
            {
                return "";
            }
        }

        // GET: MLMPlans/Edit/5
        public async Task<IActionResult> Edit(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var mLMPlan = await _context.MLMPlans.FindAsync(id);
            if (mLMPlan == null)
            {
                return NotFound();
            }

            // The stored Miladi dates are converted to Shamsi text and passed through ViewBag
            // rather than the model, because the form's date boxes hold Jalali strings.
            var FromDateJalali = SharedLogic.ToShamsi(mLMPlan.FromDate);
            var ToDateJalali = SharedLogic.ToShamsi(mLMPlan.ToDate);

            ViewBag.FromDateJalali = FromDateJalali;
            ViewBag.ToDateJalali = ToDateJalali;

            LoadData(mLMPlan);
            return View(mLMPlan);
        }

        // POST: MLMPlans/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, [Bind("MLMPlanId,LayerLevel,MinimumAmountSale,MinimumAmountSaleGift,TransactionTypeId,TransactionProductTypeId,Commission,FromDate,ToDate,ToUserId,ChildTreshhold,ChildTreshholdGift,ChildMinimumAmountOfSale")] MLMPlan mLMPlan,
            string FromDateJalali, string ToDateJalali, string CommissionStr)
        {
            // A posted key that differs from the route id is answered as not found.
            if (id != mLMPlan.MLMPlanId)
            {
                return NotFound();
            }

            var commission = GetCommission(CommissionStr);
            if (ModelState.IsValid)
            {
                try
                {
                    mLMPlan.FromDate = SharedLogic.ToMiladiDate(FromDateJalali);
                    mLMPlan.ToDate = SharedLogic.ToMiladiDate(ToDateJalali);
                    mLMPlan.Commission = commission;
                    // Update attaches the posted plan as modified, so the row is written entirely
                    // from the bound form values.
                    _context.Update(mLMPlan);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // After a concurrency failure, a row that no longer exists yields NotFound.
                    // Otherwise the exception is rethrown.
                    if (!MLMPlanExists(mLMPlan.MLMPlanId))
                    {
                        return NotFound();
                    }
                    else
                    {
                        throw;
                    }
                }
                return RedirectToAction(nameof(Index));
            }

            ViewBag.FromDateJalali = FromDateJalali;
            ViewBag.ToDateJalali = ToDateJalali;

            LoadData(mLMPlan);
            return View(mLMPlan);
        }

        // GET: MLMPlans/Delete/5
        public async Task<IActionResult> Delete(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var mLMPlan = await _context.MLMPlans
                .FirstOrDefaultAsync(m => m.MLMPlanId == id);
            if (mLMPlan == null)
            {
                return NotFound();
            }

            return View(mLMPlan);
        }

        // POST: MLMPlans/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            // This action is reached by a POST to Delete. An id that is already gone yields
            // NotFound instead of an error.
            var mLMPlan = await _context.MLMPlans.FindAsync(id);
            if (mLMPlan == null)
            {
                return NotFound();
            }
            _context.MLMPlans.Remove(mLMPlan);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        private bool MLMPlanExists(int id)
        {
            // This query runs synchronously and is used only inside Edit's concurrency handler.
            return _context.MLMPlans.Any(e => e.MLMPlanId == id);
        }

        [HttpPost]
        [Authorize]
        public IActionResult PercentIsValid(int? ProductId = null, int? TransActionType = null, double? Commission = null, int? id = null)
        {
            var dataAccess = new DataAccess();

            // Each null argument is sent as DBNull, and the signed-in user's id is always added as
            // UserId.
            var dt = dataAccess.ProccessSelectQuery("sp_MLMPlanValidatation", new[]
            {
                new SqlParameter("ProductId", ProductId??(object)DBNull.Value),
                new SqlParameter("TransActionType", TransActionType ?? (object)DBNull.Value),
                new SqlParameter("Commission", Commission ?? (object)DBNull.Value),
                new SqlParameter("id", id ?? (object)DBNull.Value),
                new SqlParameter("UserId", SharedLogic.GetUserId(User))
            }, CommandType.StoredProcedure);

            if (dt != null && dt.Rows.Count > 0)
            {
                // Only the first row is read. A true isValid gives success with an empty message;
                // otherwise the procedure's ErrorDetails text is returned.
                if ((bool)dt.Rows[0]["isValid"])
                    return Json(new { success = true, msg = "" });
                return Json(new { success = false, msg = dt.Rows[0]["ErrorDetails"].ToString() });
            }
            // A null table or a result with no rows gives a fixed generic failure message.
            return Json(new { success = false, msg = "خطایی رخ داده است " });
        }
    }
}
