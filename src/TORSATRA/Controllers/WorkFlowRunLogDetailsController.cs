/*
 * Lists, shows, creates, edits and deletes WorkFlowRunLogDetails rows through the injected EF Core
 * context. GET actions load a row or a list and hand it to a view, while POST actions bind a fixed
 * set of properties, validate, save, then redirect to Index. Create and Edit fill the same two
 * ViewData dropdowns each time a form is shown, including when a POST fails validation and the
 * form is shown again. A separate property bag, dataClass, is declared alongside the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using TORSATRA.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;

namespace TORSATRA.Controllers
{
    /// <summary>
    /// Passes the context to its base class and also keeps its own reference for the queries below.
    /// </summary>
    public class WorkFlowRunLogDetailsController : AdminRoleNeedeController
    {
        /// <summary>
        /// Injected per request, and every query and save in the actions goes through it.
        /// </summary>
        private readonly TORSATRADbContext _context;

        public WorkFlowRunLogDetailsController(TORSATRADbContext context, IConfiguration iConfiguration) : base(context)
        {
            // Sets a static connection string shared by every DataAccess user, so each
            // construction of this controller overwrites it with the "TORSATRADbContext" entry from
            // configuration.
            DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        // GET: WorkFlowRunLogDetails
        public async Task<IActionResult> Index(bool? getall = false)
        {
            // Both navigation properties are eager-loaded so the list view can show related data,
            // and ordering by descending id puts the newest rows first. AsNoTracking skips change
            // tracking because these entities are only displayed.
            var torsaTraDbContext = _context.WorkFlowRunLogDetailses.Include(w => w.CurrentWorkFlowDetails).Include(w => w.CurrentWorkFlowRunLog).OrderByDescending(r => r.WorkFlowRunLogDetailsId).AsNoTracking();

            // A request without getall binds the default false and shows the 10 newest rows, while
            // getall=true returns every row. A null value also fails this test, so it returns
            // every row as well.
            if (getall == false)
            {
                // Take runs after the ordering, so with ids 1 to 50 this keeps ids 50 down to 41.
                torsaTraDbContext = torsaTraDbContext.Take(10);
            }

            return View(await torsaTraDbContext.ToListAsync());
        }

        // GET: WorkFlowRunLogDetails/Details/5
        public async Task<IActionResult> Details(long? id)
        {
            // Id is null when the route or query string carries none, and that answers 404 instead
            // of querying.
            if (id == null)
            {
                return NotFound();
            }

            // FirstOrDefaultAsync is used instead of FindAsync so that the two Include calls can
            // load the related rows the view shows.
            var workFlowRunLogDetails = await _context.WorkFlowRunLogDetailses
                .Include(w => w.CurrentWorkFlowDetails)
                .Include(w => w.CurrentWorkFlowRunLog)
                .FirstOrDefaultAsync(m => m.WorkFlowRunLogDetailsId == id);
            if (workFlowRunLogDetails == null)
            {
                return NotFound();
            }

            return View(workFlowRunLogDetails);
        }

        // GET: WorkFlowRunLogDetails/Create
        public IActionResult Create()
        {
            // The WorkFlowDetailsId list shows each row's Name, while the WorkFlowRunLogId list
            // uses the id as both value and text. The ViewData keys match the property names so
            // the form's select fields bind to them.
            ViewData["WorkFlowDetailsId"] = new SelectList(_context.WorkFlowDetailses, "WorkFlowDetailsId", "Name");
            ViewData["WorkFlowRunLogId"] = new SelectList(_context.WorkFlowRunLogs, "WorkFlowRunLogId", "WorkFlowRunLogId");
            return View();
        }

        // POST: WorkFlowRunLogDetails/Create
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("WorkFlowRunLogDetailsId,WorkFlowRunLogId,WorkFlowDetailsId,CreateDate,UserIdRunner,ResposeDate")] WorkFlowRunLogDetails workFlowRunLogDetails)
        {
            // Only the properties named in Bind are taken from the post, so any other property
            // keeps its default.
            if (ModelState.IsValid)
            {
                _context.Add(workFlowRunLogDetails);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            // The posted ids are passed as selected values, so the dropdowns keep the user's
            // choices when the form is shown again.
            ViewData["WorkFlowDetailsId"] = new SelectList(_context.WorkFlowDetailses, "WorkFlowDetailsId", "Name", workFlowRunLogDetails.WorkFlowDetailsId);
            ViewData["WorkFlowRunLogId"] = new SelectList(_context.WorkFlowRunLogs, "WorkFlowRunLogId", "WorkFlowRunLogId", workFlowRunLogDetails.WorkFlowRunLogId);
            return View(workFlowRunLogDetails);
        }

        // GET: WorkFlowRunLogDetails/Edit/5
        public async Task<IActionResult> Edit(long? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // FindAsync looks up by primary key without includes, because the edit form needs only
            // the foreign keys and the dropdowns.
            var workFlowRunLogDetails = await _context.WorkFlowRunLogDetailses.FindAsync(id);
            if (workFlowRunLogDetails == null)
            {
                return NotFound();
            }
            ViewData["WorkFlowDetailsId"] = new SelectList(_context.WorkFlowDetailses, "WorkFlowDetailsId", "Name", workFlowRunLogDetails.WorkFlowDetailsId);
            ViewData["WorkFlowRunLogId"] = new SelectList(_context.WorkFlowRunLogs, "WorkFlowRunLogId", "WorkFlowRunLogId", workFlowRunLogDetails.WorkFlowRunLogId);
            return View(workFlowRunLogDetails);
        }

        // POST: WorkFlowRunLogDetails/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(long id, [Bind("WorkFlowRunLogDetailsId,WorkFlowRunLogId,WorkFlowDetailsId,CreateDate,UserIdRunner,ResposeDate")] WorkFlowRunLogDetails workFlowRunLogDetails)
        {
            // The id in the route must match the posted key, so one form cannot update a row other
            // than the one the URL names.
            if (id != workFlowRunLogDetails.WorkFlowRunLogDetailsId)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // Update attaches the bound entity and marks every mapped property as
                    // modified, so all columns are written from the posted values.
                    _context.Update(workFlowRunLogDetails);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // The row may have been deleted since the form loaded. If it is gone the
                    // action answers 404; if it still exists the exception is rethrown.
                    if (!WorkFlowRunLogDetailsExists(workFlowRunLogDetails.WorkFlowRunLogDetailsId))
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
            ViewData["WorkFlowDetailsId"] = new SelectList(_context.WorkFlowDetailses, "WorkFlowDetailsId", "Name", workFlowRunLogDetails.WorkFlowDetailsId);
            ViewData["WorkFlowRunLogId"] = new SelectList(_context.WorkFlowRunLogs, "WorkFlowRunLogId", "WorkFlowRunLogId", workFlowRunLogDetails.WorkFlowRunLogId);
            return View(workFlowRunLogDetails);
        }

        // GET: WorkFlowRunLogDetails/Delete/5
        public async Task<IActionResult> Delete(long? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var workFlowRunLogDetails = await _context.WorkFlowRunLogDetailses
                .Include(w => w.CurrentWorkFlowDetails)
                .Include(w => w.CurrentWorkFlowRunLog)
                .FirstOrDefaultAsync(m => m.WorkFlowRunLogDetailsId == id);
            if (workFlowRunLogDetails == null)
            {
                return NotFound();
            }

            return View(workFlowRunLogDetails);
        }

        // POST: WorkFlowRunLogDetails/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(long id)
        {
            // A second post for an id that is already deleted makes FindAsync return null, which
            // answers 404.
            var workFlowRunLogDetails = await _context.WorkFlowRunLogDetailses.FindAsync(id);
            if (workFlowRunLogDetails == null)
            {
                return NotFound();
            }
            // Remove only marks the entity as deleted, and the DELETE statement runs in
            // SaveChangesAsync. The redirect that follows means a browser refresh does not post
            // the form again.
            _context.WorkFlowRunLogDetailses.Remove(workFlowRunLogDetails);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// This runs a synchronous EXISTS-style query, and only the concurrency handler in Edit
        /// calls it.
        /// </summary>
        private bool WorkFlowRunLogDetailsExists(long id)
        {
            return _context.WorkFlowRunLogDetailses.Any(e => e.WorkFlowRunLogDetailsId == id);
        }

    }

    /// <summary>
    /// Plain holder with settable auto-properties and no behaviour of its own.
    /// </summary>
    public class dataClass
    {
        public int WorkFlowId { get; set; }
        public long WorkFlowRunLogId { get; set; }
        public string UserName { get; set; }
        public string Pass { get; set; }
        public long Credit { get; set; }
        public string UserId { get; set; }
        public string json { get; set; }
    }
}
