/*
 * Lists, shows, creates, edits and deletes database run log rows through Entity Framework Core. It
 * follows the same action flow as the run log details controller: reads eager-load the command,
 * the database object and the workflow run log; forms get their dropdowns through ViewData; and
 * each POST validates, saves and redirects to Index. On each construction the constructor writes
 * the "TORSATRADbContext" connection string from configuration into the static
 * DataAccess.ConnectionString. The only difference in listing is that Index orders rows newest id
 * first before it limits them.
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
    public class DatabaseRunLogsController : AdminRoleNeedeController
    {
        private readonly TORSATRADbContext _context;
        public DatabaseRunLogsController(TORSATRADbContext context, IConfiguration iConfiguration) : base(context)
        {
            // This sets the same static value that the details controller sets, so whichever
            // controller was constructed last decides it.
            DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        // GET: DatabaseRunLogs
        public async Task<IActionResult> Index(bool? getall = false)
        {
            // The query reads the table set directly and sorts by descending id, so the limit
            // below picks the newest rows.
            var databaseRunLogs = _context.DatabaseRunLogs
                .Include(d => d.CurrentCommand)
                .Include(d => d.CurrentDatabaseObject)
                .Include(d => d.CurrentWorkFlowRunLog)
                .OrderByDescending(r => r.DatabaseRunLogId)
                .AsNoTracking();

            // With the default getall of false this keeps the ten highest ids; for example, ids 1
            // to 25 give 25 down to 16. Passing ?getall=true, or a null value (because null ==
            // false is false), returns every row.
            if (getall == false)
                databaseRunLogs = databaseRunLogs.Take(10);

            // The query is sent to the database here.
            var data = await databaseRunLogs.ToListAsync();

            return View(data);
        }

        // GET: DatabaseRunLogs/Details/5
        public async Task<IActionResult> Details(long? id)
        {
            // A missing route id gives a 404 before any query runs.
            if (id == null)
            {
                return NotFound();
            }

            // The three related entities are loaded so that the details view can show them.
            var databaseRunLog = await _context.DatabaseRunLogs
                .Include(d => d.CurrentCommand)
                .Include(d => d.CurrentDatabaseObject)
                .Include(d => d.CurrentWorkFlowRunLog)
                .FirstOrDefaultAsync(m => m.DatabaseRunLogId == id);
            if (databaseRunLog == null)
            {
                return NotFound();
            }

            return View(databaseRunLog);
        }

        // GET: DatabaseRunLogs/Create
        public IActionResult Create()
        {
            // Commands are labelled by CommandName. Database objects are labelled by Name and fill
            // the DatabaseId field with DatabaseObjectId values. Workflow run logs show only their
            // id.
            ViewData["CommandId"] = new SelectList(_context.Commands, "CommandId", "CommandName");
            ViewData["DatabaseId"] = new SelectList(_context.DatabaseObjects, "DatabaseObjectId", "Name");
            ViewData["WorkFlowRunLogId"] = new SelectList(_context.WorkFlowRunLogs, "WorkFlowRunLogId", "WorkFlowRunLogId");
            return View();
        }

        // POST: DatabaseRunLogs/Create
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("DatabaseRunLogId,DatabaseId,CommandId,CreateDate,ResponseDate,WorkFlowRunLogId")] DatabaseRunLog databaseRunLog)
        {
            // Dates come from the posted form as they are; nothing here fills CreateDate or
            // ResponseDate.
            if (ModelState.IsValid)
            {
                _context.Add(databaseRunLog);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            // After a validation failure the dropdowns are rebuilt with the posted ids
            // preselected, because ViewData from the GET request is not kept.
            ViewData["CommandId"] = new SelectList(_context.Commands, "CommandId", "CommandName", databaseRunLog.CommandId);
            ViewData["DatabaseId"] = new SelectList(_context.DatabaseObjects, "DatabaseObjectId", "Name", databaseRunLog.DatabaseId);
            ViewData["WorkFlowRunLogId"] = new SelectList(_context.WorkFlowRunLogs, "WorkFlowRunLogId", "WorkFlowRunLogId", databaseRunLog.WorkFlowRunLogId);
            return View(databaseRunLog);
        }

        // GET: DatabaseRunLogs/Edit/5
        public async Task<IActionResult> Edit(long? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // FindAsync loads only the row itself, and the form needs nothing more.
            var databaseRunLog = await _context.DatabaseRunLogs.FindAsync(id);
            if (databaseRunLog == null)
            {
                return NotFound();
            }
            ViewData["CommandId"] = new SelectList(_context.Commands, "CommandId", "CommandName", databaseRunLog.CommandId);
            ViewData["DatabaseId"] = new SelectList(_context.DatabaseObjects, "DatabaseObjectId", "Name", databaseRunLog.DatabaseId);
            ViewData["WorkFlowRunLogId"] = new SelectList(_context.WorkFlowRunLogs, "WorkFlowRunLogId", "WorkFlowRunLogId", databaseRunLog.WorkFlowRunLogId);
            return View(databaseRunLog);
        }

        // POST: DatabaseRunLogs/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(long id, [Bind("DatabaseRunLogId,DatabaseId,CommandId,CreateDate,ResponseDate,WorkFlowRunLogId")] DatabaseRunLog databaseRunLog)
        {
            // The route id and the posted key must match, otherwise the response is a 404.
            if (id != databaseRunLog.DatabaseRunLogId)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // Update marks every property as modified, so all bound columns, including
                    // both dates, are overwritten with the posted values.
                    _context.Update(databaseRunLog);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // A row deleted during the edit turns the concurrency exception into a 404,
                    // and any other cause is rethrown.
                    if (!DatabaseRunLogExists(databaseRunLog.DatabaseRunLogId))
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
            ViewData["CommandId"] = new SelectList(_context.Commands, "CommandId", "CommandName", databaseRunLog.CommandId);
            ViewData["DatabaseId"] = new SelectList(_context.DatabaseObjects, "DatabaseObjectId", "Name", databaseRunLog.DatabaseId);
            ViewData["WorkFlowRunLogId"] = new SelectList(_context.WorkFlowRunLogs, "WorkFlowRunLogId", "WorkFlowRunLogId", databaseRunLog.WorkFlowRunLogId);
            return View(databaseRunLog);
        }

        // GET: DatabaseRunLogs/Delete/5
        public async Task<IActionResult> Delete(long? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // Related data is loaded for the confirmation page.
            var databaseRunLog = await _context.DatabaseRunLogs
                .Include(d => d.CurrentCommand)
                .Include(d => d.CurrentDatabaseObject)
                .Include(d => d.CurrentWorkFlowRunLog)
                .FirstOrDefaultAsync(m => m.DatabaseRunLogId == id);
            if (databaseRunLog == null)
            {
                return NotFound();
            }

            return View(databaseRunLog);
        }

        // POST: DatabaseRunLogs/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(long id)
        {
            // A row that is already missing gives a 404, so Remove is only called on a row that
            // was found.
            var databaseRunLog = await _context.DatabaseRunLogs.FindAsync(id);
            if (databaseRunLog == null)
            {
                return NotFound();
            }
            _context.DatabaseRunLogs.Remove(databaseRunLog);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// This is a synchronous existence check, used only by the concurrency handler in the Edit
        /// POST.
        /// </summary>
        private bool DatabaseRunLogExists(long id)
        {
            return _context.DatabaseRunLogs.Any(e => e.DatabaseRunLogId == id);
        }
    }
}
