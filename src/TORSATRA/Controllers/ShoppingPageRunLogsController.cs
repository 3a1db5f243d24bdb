/*
 * Serves list, detail, create, edit and delete pages for shopping page run log rows through the
 * injected TORSATRADbContext, loading each row's workflow run log for display. The list runs
 * newest-first and is capped at ten rows unless all are requested. The forms offer one select list
 * of workflow run log ids, which is rebuilt when a post fails validation. An edit replaces the
 * whole row and maps a concurrency failure on a vanished row to 404. Deleting takes a GET
 * confirmation followed by an anti-forgery-checked POST.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TORSATRA.Controllers
{   
    public class ShoppingPageRunLogsController : AdminRoleNeedeController
    {
        private readonly Data.TORSATRADbContext _context;

        /// <summary>
        /// Each construction overwrites the static Data.DataAccess.ConnectionString with the
        /// configured "TORSATRADbContext" string, and every reader of that static shares the value;
        /// the context is also passed to the base controller.
        /// </summary>
        public ShoppingPageRunLogsController(Data.TORSATRADbContext context, IConfiguration iConfiguration)
            : base(context)
        {
            Data.DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        // GET: ShoppingPageRunLogs
        public async Task<IActionResult> Index(bool? getall = false)
        {

            // Reads the entity set directly, sorted by id descending and untracked, so after
            // Take(10) the ten highest ids remain.
            var query= _context.ShoppingPageRunLogs.Include(s => s.CurrentWorkFlowRunLog).OrderByDescending(r => r.ShoppingPageRunLogId).AsNoTracking();
            // Only an explicit false limits the result; true, or a null getall (since null ==
            // false is false), returns every row.
            if (getall == false)
            {
                query=query.Take(10);
            }
            var applicationDbContext = await query.ToListAsync();
            return View(applicationDbContext);
        }

        /// <summary>
        /// A null id and an unknown id both answer 404; the workflow run log is loaded alongside
        /// the row for the view.
        /// </summary>
        public async Task<IActionResult> Details(long? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var shoppingPageRunLog = await _context.ShoppingPageRunLogs.Include(s => s.CurrentWorkFlowRunLog)
                .FirstOrDefaultAsync(m => m.ShoppingPageRunLogId == id);
            if (shoppingPageRunLog == null)
            {
                return NotFound();
            }

            return View(shoppingPageRunLog);
        }

        // GET: ShoppingPageRunLogs/Create
        public IActionResult Create()
        {
            // The workflow run log is the only list offered, with its id serving as both the
            // option value and the text.
            ViewData["WorkFlowRunLogId"] = new SelectList(_context.WorkFlowRunLogs, "WorkFlowRunLogId", "WorkFlowRunLogId");
            return View();
        }

        // POST: ShoppingPageRunLogs/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("ShoppingPageRunLogId,ShoppingPageId,CreateDate,ResponseDate,WorkFlowRunLogId")] Data.ShoppingPageRunLog shoppingPageRunLog)
        {
            // Bind admits only the five listed properties; on an invalid post the list is rebuilt
            // with the posted WorkFlowRunLogId selected so the form can be shown again.
            if (ModelState.IsValid)
            {
                _context.Add(shoppingPageRunLog);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            ViewData["WorkFlowRunLogId"] = new SelectList(_context.WorkFlowRunLogs, "WorkFlowRunLogId", "WorkFlowRunLogId", shoppingPageRunLog.WorkFlowRunLogId);
            return View(shoppingPageRunLog);
        }

        // GET: ShoppingPageRunLogs/Edit/5
        public async Task<IActionResult> Edit(long? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // FindAsync looks up by primary key without loading the workflow run log, which the
            // edit form does not use.
            var shoppingPageRunLog = await _context.ShoppingPageRunLogs.FindAsync(id);
            if (shoppingPageRunLog == null)
            {
                return NotFound();
            }
            ViewData["WorkFlowRunLogId"] = new SelectList(_context.WorkFlowRunLogs, "WorkFlowRunLogId", "WorkFlowRunLogId", shoppingPageRunLog.WorkFlowRunLogId);
            return View(shoppingPageRunLog);
        }

        // POST: ShoppingPageRunLogs/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(long id, [Bind("ShoppingPageRunLogId,ShoppingPageId,CreateDate,ResponseDate,WorkFlowRunLogId")] Data.ShoppingPageRunLog shoppingPageRunLog)
        {
            // The route id must match the posted key, or the request answers 404 before validation
            // runs.
            if (id != shoppingPageRunLog.ShoppingPageRunLogId)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // Update marks every property modified, so the whole row is overwritten with
                    // the bound values.
                    _context.Update(shoppingPageRunLog);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // After a concurrency failure, a missing row yields 404; otherwise the
                    // exception propagates unchanged.
                    if (!ShoppingPageRunLogExists(shoppingPageRunLog.ShoppingPageRunLogId))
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
            ViewData["WorkFlowRunLogId"] = new SelectList(_context.WorkFlowRunLogs, "WorkFlowRunLogId", "WorkFlowRunLogId", shoppingPageRunLog.WorkFlowRunLogId);
            return View(shoppingPageRunLog);
        }

      
        // GET: ShoppingPageRunLogs/Delete/5
        public async Task<IActionResult> Delete(long? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var shoppingPageRunLog = await _context.ShoppingPageRunLogs.Include(s => s.CurrentWorkFlowRunLog)
                .FirstOrDefaultAsync(m => m.ShoppingPageRunLogId == id);
            if (shoppingPageRunLog == null)
            {
                return NotFound();
            }

            return View(shoppingPageRunLog);
        }

        /// <summary>
        /// Registered as the POST Delete action; the separate C# name keeps it distinct from the
        /// GET Delete method.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(long id)
        {
            // An unknown id yields null, which answers 404.
            var shoppingPageRunLog = await _context.ShoppingPageRunLogs.FindAsync(id);
            if (shoppingPageRunLog == null)
            {
                return NotFound();
            }
            _context.ShoppingPageRunLogs.Remove(shoppingPageRunLog);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// A synchronous key lookup, used by the edit concurrency handler.
        /// </summary>
        private bool ShoppingPageRunLogExists(long id)
        {
            return _context.ShoppingPageRunLogs.Any(e => e.ShoppingPageRunLogId == id);
        }
    }
}
