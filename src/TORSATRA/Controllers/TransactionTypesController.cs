/*
 * Defines plain data shapes for workflow traces, pivot rows and log entries, and an MVC controller
 * that lists, shows, creates, edits and deletes TransactionType rows through the injected
 * TORSATRADbContext. Each GET action loads a row and renders a view. Each POST action changes the
 * context and calls SaveChangesAsync before redirecting to Index. The constructor also stores the
 * configured connection string on the static DataAccess.ConnectionString. Deletion is refused for
 * ids below 7.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using TORSATRA.Data;
using Microsoft.AspNetCore.Authorization;

namespace TORSATRA.Controllers
{
    public class WorkFlowTraceInfo
    {
        public string Type { get; set; }
        public long? WorkFlowRunLogId { get; set; }
        public long? WorkFlowRunLogDetailsId { get; set; }
        public int? WorkFlowTypeId { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? ResposeDate { get; set; }
        public string InputData { get; set; }
        public string ResultData { get; set; }
    }

    /// <summary>
    /// One node of a trace tree: data holds this node's values and kids holds its child nodes, so
    /// nested lists can reach any depth.
    /// </summary>
    public class WorkFlowTrace
    {
        public WorkFlowTraceInfo data { get; set; }
        public List<WorkFlowTrace> kids { get; set; }
    }

    public class PivotData
    {
        public long cnt_all { get; set; }
        public long? sku { get; set; }
        public string SKUTitle { get; set; }

        public int? TransactionBankAndTerminalId { get; set; }
        public int? TransactionTypeId { get; set; }
        public int? TransactionProductTypeId { get; set; }

        public long? sumAmount { get; set; }

    }

    public class Logger
    {
        public Int64 LoggerId { get; set; }
        public string ExceptionMessage { get; set; }
        public string ExceptionStackTrace { get; set; }
        public string Url { get; set; }
        public DateTime? LogTime { get; set; }
        public string PostedParam { get; set; }
        public string Username { get; set; }
        public DateTime? DateAdded { get; set; }
        public string IP { get; set; }
        public string OS { get; set; }
        public string Browser { get; set; }
    }
}

namespace TORSATRA.Controllers
{

    /// <summary>
    /// The base class receives the same context instance that this class keeps in _context.
    /// </summary>
    public class TransactionTypesController : AdminRoleNeedeController
    {
        private readonly TORSATRADbContext _context;

        public TransactionTypesController(TORSATRADbContext context, Microsoft.Extensions.Configuration.IConfiguration iConfiguration) : base(context)
        {
            // Runs each time the controller is built, overwriting the static
            // DataAccess.ConnectionString with the TORSATRADbContext entry from configuration.
            DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        /// <summary>
        /// Lists types with the newest id first and shows only the 10 highest ids unless getall is
        /// true. AsNoTracking fits because the list is only read.
        /// </summary>
        public async Task<IActionResult> Index(bool? getall = false)
        {
            var data = _context.TransactionTypes
                .OrderByDescending(r => r.TransactionTypeId)
                .AsNoTracking();
            // The limit applies only when getall is false, either passed or by default. A null
            // getall compares unequal to false, so every row is loaded.
            if (getall == false)
            {
                data = data.Take(10);
            }
            return View(await data.ToListAsync());
        }

        public async Task<IActionResult> Details(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var transactionType = await _context.TransactionTypes
                .FirstOrDefaultAsync(m => m.TransactionTypeId == id);
            if (transactionType == null)
            {
                return NotFound();
            }

            return View(transactionType);
        }


        public IActionResult Create()
        {
            return View();
        }


        /// <summary>
        /// Bind limits model binding to TransactionTypeId and Title. On invalid input the form is
        /// shown again with the posted values.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("TransactionTypeId,Title")] TransactionType transactionType)
        {
            if (ModelState.IsValid)
            {
                _context.Add(transactionType);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            return View(transactionType);
        }


        public async Task<IActionResult> Edit(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var transactionType = await _context.TransactionTypes.FindAsync(id);
            if (transactionType == null)
            {
                return NotFound();
            }
            return View(transactionType);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, [Bind("TransactionTypeId,Title")] TransactionType transactionType)
        {
            // The route id must match the posted key, otherwise NotFound is returned before
            // anything is saved.
            if (id != transactionType.TransactionTypeId)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    _context.Update(transactionType);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // A concurrency failure means the update touched no row. If the row is gone
                    // the result is NotFound, otherwise the exception is rethrown.
                    if (!TransactionTypeExists(transactionType.TransactionTypeId))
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
            return View(transactionType);
        }


        public async Task<IActionResult> Delete(int? id)
        {
            // Ids below 7 are rejected before any lookup. A null id makes this comparison false,
            // so it reaches the null check below. For example, id 3 gives NotFound and id 9
            // proceeds.
            if (id < 7)
            {
                return NotFound();
            }

            if (id == null)
            {
                return NotFound();
            }

            var transactionType = await _context.TransactionTypes
                .FirstOrDefaultAsync(m => m.TransactionTypeId == id);
            if (transactionType == null)
            {
                return NotFound();
            }

            return View(transactionType);
        }

        // POST: TransactionTypes/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            // The POST applies the same below-7 rule as the GET, so a posted id below 7 is refused
            // even without the confirmation page.
            if (id < 7)
            {
                return NotFound();
            }
            var transactionType = await _context.TransactionTypes.FindAsync(id);
            if (transactionType == null)
            {
                return NotFound();
            }
            _context.TransactionTypes.Remove(transactionType);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        private bool TransactionTypeExists(int id)
        {
            // Called only after a concurrency failure in Edit. It runs a synchronous database
            // query.
            return _context.TransactionTypes.Any(e => e.TransactionTypeId == id);
        }
    }
}
