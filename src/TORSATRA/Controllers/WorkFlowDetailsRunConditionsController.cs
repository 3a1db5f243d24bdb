/*
 * Provides the admin create, list, view, edit and delete pages for WorkFlowDetailsRunConditions
 * records, each linked to a workflow-details condition and a run-log-details row. Every action
 * works through the injected TORSATRADbContext. The constructor also writes the configured
 * connection string into the static DataAccess.ConnectionString, which every construction of this
 * controller overwrites. GET actions load data for a view. POST actions change the table and
 * redirect to Index on success, or show the form again with its dropdowns rebuilt. Deleting takes
 * two requests: Delete shows the record, and a POST to the same action name removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using TORSATRA.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Authorization;
using InstagramApiSharp.Classes.Models;
using Microsoft.AspNetCore.Identity;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http;
using RestSharp;
using CsvHelper;

namespace TORSATRA.Controllers
{
    /// <summary>
    /// The base class receives the same context instance as this controller.
    /// </summary>
    public class WorkFlowDetailsRunConditionsController : AdminRoleNeedeController
    {
        private readonly TORSATRADbContext _context;

        public WorkFlowDetailsRunConditionsController(TORSATRADbContext context, IConfiguration iConfiguration) : base(context)
        {
            // GetConnectionString reads the entry named TORSATRADbContext under ConnectionStrings
            // and returns null if it is missing.
            DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        // GET: WorkFlowDetailsRunConditions
        public async Task<IActionResult> Index(bool? getall = false)
        {
            // Only builds the query without running it: highest ids first, each row with its
            // linked condition and run-log-details rows, and no change tracking because the rows
            // are only displayed.
            var vGetItemssql = _context.WorkFlowDetailsRunConditions
                .Include(w => w.CurrentWorkFlowDetailsCondition)
                .Include(w => w.CurrentWorkFlowRunLogDetails)
                .OrderByDescending(r => r.WorkFlowDetailsRunConditionId).AsNoTracking()
                ;
            // For a bool?, null does not equal false, so only false limits the list; false is also
            // the default when getall is absent. For example, no parameter gives the ten highest
            // ids, while ?getall=true returns every row.
            if (getall == false)
            {
                vGetItemssql = vGetItemssql.Take(10);
            }
            // The query runs here, once, with the Take applied in the database.
            var vData = await vGetItemssql.ToListAsync();

            return View(vData);
        }

        // GET: WorkFlowDetailsRunConditions/Details/5
        public async Task<IActionResult> Details(long? id)
        {
            // A request with no id segment, such as /Details, binds id as null.
            if (id == null)
            {
                return NotFound();
            }

            // Loads both linked rows so the view can show them; FirstOrDefaultAsync yields null
            // when no row has this key.
            var workFlowDetailsRunCondition = await _context.WorkFlowDetailsRunConditions
                .Include(w => w.CurrentWorkFlowDetailsCondition)
                .Include(w => w.CurrentWorkFlowRunLogDetails)
                .FirstOrDefaultAsync(m => m.WorkFlowDetailsRunConditionId == id);
            if (workFlowDetailsRunCondition == null)
            {
                return NotFound();
            }

            return View(workFlowDetailsRunCondition);
        }

        // GET: WorkFlowDetailsRunConditions/Create
        public IActionResult Create()
        {
            // Both dropdowns list every row of their table and use the key as both the value and
            // the shown text.
            ViewData["WorkFlowDetailsConditionId"] = new SelectList(_context.WorkFlowDetailsConditions, "WorkFlowDetailsConditionId", "WorkFlowDetailsConditionId");
            ViewData["WorkFlowRunLogDetailsId"] = new SelectList(_context.WorkFlowRunLogDetailses, "WorkFlowRunLogDetailsId", "WorkFlowRunLogDetailsId");
            return View();
        }

        // POST: WorkFlowDetailsRunConditions/Create
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("WorkFlowDetailsRunConditionId,WorkFlowDetailsConditionId,WorkFlowRunLogDetailsId,Result,FalseConditionMessage,BeforeCheckCondtionCall,AfterCheckCondtionCall")] WorkFlowDetailsRunCondition workFlowDetailsRunCondition)
        {
            // Bind copies only the listed form fields; failed validation skips the insert and
            // falls through to redisplay the form.
            if (ModelState.IsValid)
            {
                _context.Add(workFlowDetailsRunCondition);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            // ViewData lasts only for this response, so the dropdowns are rebuilt with the posted
            // ids preselected before the form is shown again with its errors.
            ViewData["WorkFlowDetailsConditionId"] = new SelectList(_context.WorkFlowDetailsConditions, "WorkFlowDetailsConditionId", "WorkFlowDetailsConditionId", workFlowDetailsRunCondition.WorkFlowDetailsConditionId);
            ViewData["WorkFlowRunLogDetailsId"] = new SelectList(_context.WorkFlowRunLogDetailses, "WorkFlowRunLogDetailsId", "WorkFlowRunLogDetailsId", workFlowDetailsRunCondition.WorkFlowRunLogDetailsId);
            return View(workFlowDetailsRunCondition);
        }

        // GET: WorkFlowDetailsRunConditions/Edit/5
        public async Task<IActionResult> Edit(long? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // FindAsync returns an already tracked entity or queries by key; no linked rows are
            // loaded because the form needs only their ids.
            var workFlowDetailsRunCondition = await _context.WorkFlowDetailsRunConditions.FindAsync(id);
            if (workFlowDetailsRunCondition == null)
            {
                return NotFound();
            }
            ViewData["WorkFlowDetailsConditionId"] = new SelectList(_context.WorkFlowDetailsConditions, "WorkFlowDetailsConditionId", "WorkFlowDetailsConditionId", workFlowDetailsRunCondition.WorkFlowDetailsConditionId);
            ViewData["WorkFlowRunLogDetailsId"] = new SelectList(_context.WorkFlowRunLogDetailses, "WorkFlowRunLogDetailsId", "WorkFlowRunLogDetailsId", workFlowDetailsRunCondition.WorkFlowRunLogDetailsId);
            return View(workFlowDetailsRunCondition);
        }

        // POST: WorkFlowDetailsRunConditions/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(long id, [Bind("WorkFlowDetailsRunConditionId,WorkFlowDetailsConditionId,WorkFlowRunLogDetailsId,Result,FalseConditionMessage,BeforeCheckCondtionCall,AfterCheckCondtionCall")] WorkFlowDetailsRunCondition workFlowDetailsRunCondition)
        {
            // Rejects a post whose route id and form id differ, for example /Edit/5 with a hidden
            // id of 6.
            if (id != workFlowDetailsRunCondition.WorkFlowDetailsRunConditionId)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // Update marks every property of the posted object as modified, so the save
                    // writes all its columns.
                    _context.Update(workFlowDetailsRunCondition);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // A concurrency error arises when the update affects no row. If the record no
                    // longer exists the result is 404; otherwise the exception is rethrown.
                    if (!WorkFlowDetailsRunConditionExists(workFlowDetailsRunCondition.WorkFlowDetailsRunConditionId))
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
            ViewData["WorkFlowDetailsConditionId"] = new SelectList(_context.WorkFlowDetailsConditions, "WorkFlowDetailsConditionId", "WorkFlowDetailsConditionId", workFlowDetailsRunCondition.WorkFlowDetailsConditionId);
            ViewData["WorkFlowRunLogDetailsId"] = new SelectList(_context.WorkFlowRunLogDetailses, "WorkFlowRunLogDetailsId", "WorkFlowRunLogDetailsId", workFlowDetailsRunCondition.WorkFlowRunLogDetailsId);
            return View(workFlowDetailsRunCondition);
        }

        // GET: WorkFlowDetailsRunConditions/Delete/5
        public async Task<IActionResult> Delete(long? id)
        {
            // This GET only shows the confirmation page; nothing is removed until the POST.
            if (id == null)
            {
                return NotFound();
            }

            var workFlowDetailsRunCondition = await _context.WorkFlowDetailsRunConditions
                .Include(w => w.CurrentWorkFlowDetailsCondition)
                .Include(w => w.CurrentWorkFlowRunLogDetails)
                .FirstOrDefaultAsync(m => m.WorkFlowDetailsRunConditionId == id);
            if (workFlowDetailsRunCondition == null)
            {
                return NotFound();
            }

            return View(workFlowDetailsRunCondition);
        }

        // POST: WorkFlowDetailsRunConditions/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(long id)
        {
            // ActionName makes this method the POST target of /Delete/{id}. The record is looked
            // up again by key, and an unknown id gives 404 instead of an exception on Remove.
            var workFlowDetailsRunCondition = await _context.WorkFlowDetailsRunConditions.FindAsync(id);
            if (workFlowDetailsRunCondition == null)
            {
                return NotFound();
            }
            _context.WorkFlowDetailsRunConditions.Remove(workFlowDetailsRunCondition);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// Runs a synchronous existence query; only Edit's concurrency handler calls it.
        /// </summary>
        private bool WorkFlowDetailsRunConditionExists(long id)
        {
            return _context.WorkFlowDetailsRunConditions.Any(e => e.WorkFlowDetailsRunConditionId == id);
        }
    }
}
