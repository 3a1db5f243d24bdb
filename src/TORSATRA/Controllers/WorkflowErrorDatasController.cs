/*
 * Provides the create, list, view, edit and delete pages for WorkflowErrorDatas records, each tied
 * to a workflow-details row through CurrentWorkFlowDetail. It works only through the injected
 * TORSATRADbContext and derives directly from Controller. GET actions render a view. POST actions
 * save and redirect to Index, or show the form again. The Create and Edit forms get a dropdown of
 * WorkFlowDetailses, listed by Name with the highest id first, and the dropdown is rebuilt
 * whenever a form is shown.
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
using CsvHelper;

namespace TORSATRA.Controllers
{
    public class WorkflowErrorDatasController : Controller
    {
        private readonly TORSATRADbContext _context;

        public WorkflowErrorDatasController(TORSATRADbContext context)
        {
            _context = context;
        }

        // GET: WorkflowErrorDatas
        public async Task<IActionResult> Index(bool? getall = false)
        {
            // Loads each error record with its linked workflow-details row, highest id first,
            // without tracking because the list is read-only.
            var vGetItemssql = _context.WorkflowErrorDatas
                .Include(c => c.CurrentWorkFlowDetail)
                .OrderByDescending(r => r.WorkflowErrorDataId).AsNoTracking()
                ;
            // Only false limits the list to ten rows; a null getall does not equal false, so it
            // returns every row, as true does.
            if (getall == false)
            {
                vGetItemssql = vGetItemssql.Take(10);
            }
            var vData = await vGetItemssql.ToListAsync();

            return View(vData);
        }

        // GET: WorkflowErrorDatas/Details/5
        public async Task<IActionResult> Details(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // Unlike Index, this query has no Include, so it does not load the linked
            // workflow-details row.
            var workflowErrorData = await _context.WorkflowErrorDatas
                .FirstOrDefaultAsync(m => m.WorkflowErrorDataId == id);
            if (workflowErrorData == null)
            {
                return NotFound();
            }

            return View(workflowErrorData);
        }

        // GET: WorkflowErrorDatas/Create
        public IActionResult Create()
        {
            // Values are WorkFlowDetailsId and the shown text is Name, highest ids at the top; the
            // view reads the list under this ViewData key.
            ViewData["WorkFlowDetailsId"] = new SelectList(_context.WorkFlowDetailses.OrderByDescending(r => r.WorkFlowDetailsId), "WorkFlowDetailsId", "Name");
            return View();
        }

        // POST: WorkflowErrorDatas/Create
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("WorkflowErrorDataId,DateAdded,WorkflowDetailId,ResultParamName,ResultParamName2,ResultParamName3,ResultParamName4")] WorkflowErrorData workflowErrorData)
        {
            // Bind copies only the listed form fields; invalid input skips the insert and
            // redisplays the form.
            if (ModelState.IsValid)
            {
                _context.Add(workflowErrorData);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            // ViewData does not carry over from the GET request, so the dropdown must be built
            // again before the form is redisplayed.
            ViewData["WorkFlowDetailsId"] = new SelectList(_context.WorkFlowDetailses.OrderByDescending(r => r.WorkFlowDetailsId), "WorkFlowDetailsId", "Name");
            
            return View(workflowErrorData);
        }

        // GET: WorkflowErrorDatas/Edit/5
        public async Task<IActionResult> Edit(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // FindAsync checks tracked entities first and then queries by primary key.
            var workflowErrorData = await _context.WorkflowErrorDatas.FindAsync(id);
            if (workflowErrorData == null)
            {
                return NotFound();
            }
            ViewData["WorkFlowDetailsId"] = new SelectList(_context.WorkFlowDetailses.OrderByDescending(r => r.WorkFlowDetailsId), "WorkFlowDetailsId", "Name");

            return View(workflowErrorData);
        }

        // POST: WorkflowErrorDatas/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, [Bind("WorkflowErrorDataId,DateAdded,WorkflowDetailId,ResultParamName,ResultParamName2,ResultParamName3,ResultParamName4")] WorkflowErrorData workflowErrorData)
        {
            // The route id must match the id posted in the form, or the request gets 404 before
            // any database work.
            if (id != workflowErrorData.WorkflowErrorDataId)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // Update marks all properties of the posted object as modified, so every
                    // column is written on save.
                    _context.Update(workflowErrorData);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // If the row was deleted between load and save, the result is 404; any other
                    // concurrency failure is rethrown.
                    if (!WorkflowErrorDataExists(workflowErrorData.WorkflowErrorDataId))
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
            ViewData["WorkFlowDetailsId"] = new SelectList(_context.WorkFlowDetailses.OrderByDescending(r => r.WorkFlowDetailsId), "WorkFlowDetailsId", "Name");

            return View(workflowErrorData);
        }

        // GET: WorkflowErrorDatas/Delete/5
        public async Task<IActionResult> Delete(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // Shows the record for confirmation only; removal happens in the POST handler.
            var workflowErrorData = await _context.WorkflowErrorDatas
                .FirstOrDefaultAsync(m => m.WorkflowErrorDataId == id);
            if (workflowErrorData == null)
            {
                return NotFound();
            }

            return View(workflowErrorData);
        }

        // POST: WorkflowErrorDatas/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            // The POST for /Delete/{id} looks the record up again, so an id that is already gone
            // returns 404.
            var workflowErrorData = await _context.WorkflowErrorDatas.FindAsync(id);
            if (workflowErrorData == null)
            {
                return NotFound();
            }
            _context.WorkflowErrorDatas.Remove(workflowErrorData);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// Synchronous existence check by key, used only when Edit hits a concurrency error.
        /// </summary>
        private bool WorkflowErrorDataExists(int id)
        {
            return _context.WorkflowErrorDatas.Any(e => e.WorkflowErrorDataId == id);
        }
    }
}
