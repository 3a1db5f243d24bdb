/*
 * Lists, shows, creates, edits and deletes database run log detail rows through Entity Framework
 * Core, with every action using the context injected into the constructor. Reads eager-load the
 * command type, the parent database run log and the workflow run log detail. The create and edit
 * forms get their dropdown lists through ViewData. Each POST passes the anti-forgery check and
 * model binding, saves, and then redirects to Index; a failed validation rebuilds the dropdowns
 * and shows the form again. Deleting takes two steps: a GET confirmation page, then the POST
 * DeleteConfirmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using TORSATRA.Data;

namespace TORSATRA.Controllers
{
    public class DatabaseRunLogDetailsController : AdminRoleNeedeController
    {
        /// <summary>
        /// The same context instance is also handed to the AdminRoleNeedeController base, and every
        /// query and save below goes through it.
        /// </summary>
        private readonly TORSATRADbContext _context;
        public DatabaseRunLogDetailsController(TORSATRADbContext context, IConfiguration iConfiguration) : base(context)
        {
            // Every construction of this controller overwrites the shared static connection string
            // with the "TORSATRADbContext" entry from configuration, so other DataAccess users see
            // whatever value was last read here.
            DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        // GET: DatabaseRunLogDetails
        public async Task<IActionResult> Index(bool? getall = false)
        {
            // The list reads through the raw SELECT on the view rather than the table, and EF Core
            // builds the includes and any Take on top of that SQL. AsNoTracking fits here because
            // the rows are only displayed.
            var databaseRunLogDetails = _context.DatabaseRunLogDetailses
                .FromSqlRaw("select * from viewFortblDatabaseRunLogDetails")
                .Include(d => d.CurrentCommandType)
                .Include(d => d.CurrentDatabaseRunLog)
                .Include(d => d.CurrentWorkFlowRunLogDetails)
                .AsNoTracking();

            // The test matches only false, not null. Leaving getall out gives its default of false
            // and returns 10 rows, ?getall=true returns every row, and a null value also returns
            // every row. No ordering is applied, so the ten rows are whichever ones the view query
            // yields first.
            if (getall == false)
                databaseRunLogDetails = databaseRunLogDetails.Take(10);

            // The query runs here, only once.
            var data = await databaseRunLogDetails.ToListAsync();

            return View(data);
        }

        // GET: DatabaseRunLogDetails/Details/5
        public async Task<IActionResult> Details(long? id)
        {
            // A missing route id gives a 404 before any query runs.
            if (id == null)
            {
                return NotFound();
            }

            // Unlike Index, this reads the table set directly rather than the view, and it loads
            // the three related entities for display.
            var databaseRunLogDetails = await _context.DatabaseRunLogDetailses
                .Include(d => d.CurrentCommandType)
                .Include(d => d.CurrentDatabaseRunLog)
                .Include(d => d.CurrentWorkFlowRunLogDetails)
                .FirstOrDefaultAsync(m => m.DatabaseRunLogDetailsId == id);
            if (databaseRunLogDetails == null)
            {
                return NotFound();
            }

            return View(databaseRunLogDetails);
        }

        // GET: DatabaseRunLogDetails/Create
        public IActionResult Create()
        {
            // Command types are labelled by Title, while run logs and workflow run log details
            // show only their own id as text.
            ViewData["CommandTypeId"] = new SelectList(_context.CommandTypes, "CommandTypeId", "Title");
            ViewData["DatabaseRunLogId"] = new SelectList(_context.DatabaseRunLogs, "DatabaseRunLogId", "DatabaseRunLogId");
            ViewData["WorkFlowRunLogDetailsId"] = new SelectList(_context.WorkFlowRunLogDetailses, "WorkFlowRunLogDetailsId", "WorkFlowRunLogDetailsId");
            return View();
        }

        // POST: DatabaseRunLogDetails/Create
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("DatabaseRunLogDetailsId,DatabaseRunLogId,InputData,ResultData,Status,CommandTypeId,WorkFlowRunLogDetailsId")] DatabaseRunLogDetails databaseRunLogDetails)
        {
            // The Bind list limits which posted fields reach the entity, and any other property
            // keeps its default value.
            if (ModelState.IsValid)
            {
                _context.Add(databaseRunLogDetails);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            // ViewData does not carry over from the GET request, so the lists are rebuilt here
            // with the posted ids preselected.
            ViewData["CommandTypeId"] = new SelectList(_context.CommandTypes, "CommandTypeId", "Title", databaseRunLogDetails.CommandTypeId);
            ViewData["DatabaseRunLogId"] = new SelectList(_context.DatabaseRunLogs, "DatabaseRunLogId", "DatabaseRunLogId", databaseRunLogDetails.DatabaseRunLogId);
            ViewData["WorkFlowRunLogDetailsId"] = new SelectList(_context.WorkFlowRunLogDetailses, "WorkFlowRunLogDetailsId", "WorkFlowRunLogDetailsId", databaseRunLogDetails.WorkFlowRunLogDetailsId);
            return View(databaseRunLogDetails);
        }

        // GET: DatabaseRunLogDetails/Edit/5
        public async Task<IActionResult> Edit(long? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // FindAsync looks the row up by primary key without loading related entities, which
            // the edit form does not need.
            var databaseRunLogDetails = await _context.DatabaseRunLogDetailses.FindAsync(id);
            if (databaseRunLogDetails == null)
            {
                return NotFound();
            }
            ViewData["CommandTypeId"] = new SelectList(_context.CommandTypes, "CommandTypeId", "Title", databaseRunLogDetails.CommandTypeId);
            ViewData["DatabaseRunLogId"] = new SelectList(_context.DatabaseRunLogs, "DatabaseRunLogId", "DatabaseRunLogId", databaseRunLogDetails.DatabaseRunLogId);
            ViewData["WorkFlowRunLogDetailsId"] = new SelectList(_context.WorkFlowRunLogDetailses, "WorkFlowRunLogDetailsId", "WorkFlowRunLogDetailsId", databaseRunLogDetails.WorkFlowRunLogDetailsId);
            return View(databaseRunLogDetails);
        }

        // POST: DatabaseRunLogDetails/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(long id, [Bind("DatabaseRunLogDetailsId,DatabaseRunLogId,InputData,ResultData,Status,CommandTypeId,WorkFlowRunLogDetailsId")] DatabaseRunLogDetails databaseRunLogDetails)
        {
            // The route id must equal the posted key, so a mismatch gives a 404 instead of writing
            // to a different row.
            if (id != databaseRunLogDetails.DatabaseRunLogDetailsId)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // Update attaches the posted entity and marks all of its properties as
                    // modified, so every column is written from the form values. A field left out
                    // of Bind is therefore written with its default.
                    _context.Update(databaseRunLogDetails);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // A concurrency exception caused by a row that has since been deleted becomes
                    // a 404, and any other cause is rethrown.
                    if (!DatabaseRunLogDetailsExists(databaseRunLogDetails.DatabaseRunLogDetailsId))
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
            ViewData["CommandTypeId"] = new SelectList(_context.CommandTypes, "CommandTypeId", "Title", databaseRunLogDetails.CommandTypeId);
            ViewData["DatabaseRunLogId"] = new SelectList(_context.DatabaseRunLogs, "DatabaseRunLogId", "DatabaseRunLogId", databaseRunLogDetails.DatabaseRunLogId);
            ViewData["WorkFlowRunLogDetailsId"] = new SelectList(_context.WorkFlowRunLogDetailses, "WorkFlowRunLogDetailsId", "WorkFlowRunLogDetailsId", databaseRunLogDetails.WorkFlowRunLogDetailsId);
            return View(databaseRunLogDetails);
        }

        // GET: DatabaseRunLogDetails/Delete/5
        public async Task<IActionResult> Delete(long? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // Related data is loaded so that the confirmation page can show it.
            var databaseRunLogDetails = await _context.DatabaseRunLogDetailses
                .Include(d => d.CurrentCommandType)
                .Include(d => d.CurrentDatabaseRunLog)
                .Include(d => d.CurrentWorkFlowRunLogDetails)
                .FirstOrDefaultAsync(m => m.DatabaseRunLogDetailsId == id);
            if (databaseRunLogDetails == null)
            {
                return NotFound();
            }

            return View(databaseRunLogDetails);
        }

        // POST: DatabaseRunLogDetails/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(long id)
        {
            // This runs under the Delete action name. A row that is already gone gives a 404
            // rather than an exception from Remove.
            var databaseRunLogDetails = await _context.DatabaseRunLogDetailses.FindAsync(id);
            if (databaseRunLogDetails == null)
            {
                return NotFound();
            }
            _context.DatabaseRunLogDetailses.Remove(databaseRunLogDetails);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// This is a synchronous existence check, used only by the concurrency handler in the Edit
        /// POST.
        /// </summary>
        private bool DatabaseRunLogDetailsExists(long id)
        {
            return _context.DatabaseRunLogDetailses.Any(e => e.DatabaseRunLogDetailsId == id);
        }
    }
}
