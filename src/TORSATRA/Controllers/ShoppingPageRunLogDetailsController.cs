/*
 * Serves list, detail, create, edit and delete pages for shopping page run log detail rows through
 * Entity Framework Core, with every action working on the injected TORSATRADbContext. The list
 * reads from a raw SQL view. Details and the delete confirmation read the entity set with its
 * three navigation properties loaded, while edit loads only the bare row by key. Create and edit
 * forms draw on three ViewData select lists, which are rebuilt whenever a post fails validation so
 * the form can be shown again with the posted choices selected. Deleting takes two requests: a GET
 * confirmation page, then an anti-forgery-checked POST that removes the row.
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
    public class ShoppingPageRunLogDetailsController : AdminRoleNeedeController
    {
        private readonly Data.TORSATRADbContext _context;


        /// <summary>
        /// Every construction writes the configured connection string into the static
        /// Data.DataAccess.ConnectionString, so all code reading that static shares the value set
        /// by the last controller built; the same context is also passed to the base controller.
        /// </summary>
        public ShoppingPageRunLogDetailsController(Data.TORSATRADbContext context, IConfiguration iConfiguration)
            : base(context)
        {
            Data.DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        public async Task<IActionResult> Index(bool? getall = false)
        {
            // Rows come from the database view "viewFortblShoppingPageRunLogDetails" rather than
            // the table, with the three navigations composed on top and ordered newest id first;
            // AsNoTracking leaves the listed entities unattached to the context.
            var query = _context.ShoppingPageRunLogDetailses.FromSqlRaw("select * from viewFortblShoppingPageRunLogDetails").Include(s => s.CurrentShoppingPage).Include(s => s.CurrentShoppingPageRunLog).Include(s => s.CurrentWorkFlowRunLogDetails).OrderByDescending(r => r.ShoppingPageRunLogDetailsId).AsNoTracking();

            // Only an explicit false trims the list: a null getall makes the lifted comparison
            // null == false evaluate to false, so null, like true, returns every row.
            if (getall == false)
            {
                // Take follows the descending sort, so the ten rows kept are those with the
                // highest ids.
                query = query.Take(10);
            }
            // The composed query reaches the database only here, in one round trip.
            var applicationDbContext = await query.ToListAsync();
            return View(applicationDbContext);
        }

        /// <summary>
        /// A missing id and an id with no matching row both answer 404; the row is loaded with its
        /// page, run log and workflow run log details so the view can show them.
        /// </summary>
        public async Task<IActionResult> Details(long? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var shoppingPageRunLogDetails = await _context.ShoppingPageRunLogDetailses.Include(s => s.CurrentShoppingPage).Include(s => s.CurrentShoppingPageRunLog).Include(s => s.CurrentWorkFlowRunLogDetails)
                .FirstOrDefaultAsync(m => m.ShoppingPageRunLogDetailsId == id);
            if (shoppingPageRunLogDetails == null)
            {
                return NotFound();
            }

            return View(shoppingPageRunLogDetails);
        }

        public IActionResult Create()
        {
            // Each list uses the key column as the option value; the page list shows Name, while
            // the two run log lists show the id itself as the text.
            ViewData["ShoppingPageId"] = new SelectList(_context.ShoppingPage, "ShoppingPageId", "Name");
            ViewData["ShoppingPageRunLogId"] = new SelectList(_context.ShoppingPageRunLogs, "ShoppingPageRunLogId", "ShoppingPageRunLogId");
            // The workflow run log details list is stored under the "ShoppingPageRunLogDetailsId"
            // key, and views must read it by that exact key.
            ViewData["ShoppingPageRunLogDetailsId"] = new SelectList(_context.WorkFlowRunLogDetailses, "WorkFlowRunLogDetailsId", "WorkFlowRunLogDetailsId");
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("ShoppingPageRunLogDetailsId,ShoppingPageRunLogId,ShoppingPageId,InputData,ResultData,Status,BeforeCallShoppingPage,AfterCallShoppingPage,WorkFlowRunLogDetailsId")] Data.ShoppingPageRunLogDetails shoppingPageRunLogDetails)
        {
            // Bind limits model binding to the listed properties, and ShoppingPageRunLogDetailsId
            // is among them, so a posted key value reaches Add unchanged.
            if (ModelState.IsValid)
            {
                _context.Add(shoppingPageRunLogDetails);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            // This point is reached only on invalid input; the lists are rebuilt with the posted
            // foreign keys selected, because ViewData does not carry over from the GET request.
            ViewData["ShoppingPageId"] = new SelectList(_context.ShoppingPage, "ShoppingPageId", "Name", shoppingPageRunLogDetails.ShoppingPageId);
            ViewData["ShoppingPageRunLogId"] = new SelectList(_context.ShoppingPageRunLogs, "ShoppingPageRunLogId", "ShoppingPageRunLogId", shoppingPageRunLogDetails.ShoppingPageRunLogId);
            ViewData["ShoppingPageRunLogDetailsId"] = new SelectList(_context.WorkFlowRunLogDetailses, "WorkFlowRunLogDetailsId", "WorkFlowRunLogDetailsId", shoppingPageRunLogDetails.WorkFlowRunLogDetailsId);
            return View(shoppingPageRunLogDetails);
        }

        public async Task<IActionResult> Edit(long? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // FindAsync looks up by primary key and loads no navigations, which the edit form does
            // not need.
            var shoppingPageRunLogDetails = await _context.ShoppingPageRunLogDetailses.FindAsync(id);
            if (shoppingPageRunLogDetails == null)
            {
                return NotFound();
            }
            ViewData["ShoppingPageId"] = new SelectList(_context.ShoppingPage, "ShoppingPageId", "Name", shoppingPageRunLogDetails.ShoppingPageId);
            ViewData["ShoppingPageRunLogId"] = new SelectList(_context.ShoppingPageRunLogs, "ShoppingPageRunLogId", "ShoppingPageRunLogId", shoppingPageRunLogDetails.ShoppingPageRunLogId);
            ViewData["ShoppingPageRunLogDetailsId"] = new SelectList(_context.WorkFlowRunLogDetailses, "WorkFlowRunLogDetailsId", "WorkFlowRunLogDetailsId", shoppingPageRunLogDetails.WorkFlowRunLogDetailsId);
            return View(shoppingPageRunLogDetails);
        }

        // POST: ShoppingPageRunLogDetails/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(long id, [Bind("ShoppingPageRunLogDetailsId,ShoppingPageRunLogId,ShoppingPageId,InputData,ResultData,Status,BeforeCallShoppingPage,AfterCallShoppingPage,WorkFlowRunLogDetailsId")] Data.ShoppingPageRunLogDetails shoppingPageRunLogDetails)
        {
            // The route id must equal the posted key, so a form cannot edit a row other than the
            // one named in its URL.
            if (id != shoppingPageRunLogDetails.ShoppingPageRunLogDetailsId)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // Update attaches the posted entity with every property marked modified, so
                    // the whole row is written, and a property left out of the Bind list would be
                    // saved with its default value.
                    _context.Update(shoppingPageRunLogDetails);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // On a concurrency failure, a row that no longer exists answers 404; any other
                    // conflict is rethrown to the caller.
                    if (!ShoppingPageRunLogDetailsExists(shoppingPageRunLogDetails.ShoppingPageRunLogDetailsId))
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
            ViewData["ShoppingPageId"] = new SelectList(_context.ShoppingPage, "ShoppingPageId", "Name", shoppingPageRunLogDetails.ShoppingPageId);
            ViewData["ShoppingPageRunLogId"] = new SelectList(_context.ShoppingPageRunLogs, "ShoppingPageRunLogId", "ShoppingPageRunLogId", shoppingPageRunLogDetails.ShoppingPageRunLogId);
            ViewData["ShoppingPageRunLogDetailsId"] = new SelectList(_context.WorkFlowRunLogDetailses, "WorkFlowRunLogDetailsId", "WorkFlowRunLogDetailsId", shoppingPageRunLogDetails.WorkFlowRunLogDetailsId);
            return View(shoppingPageRunLogDetails);
        }

        // GET: ShoppingPageRunLogDetails/Delete/5
        public async Task<IActionResult> Delete(long? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var shoppingPageRunLogDetails = await _context.ShoppingPageRunLogDetailses.Include(s => s.CurrentShoppingPage).Include(s => s.CurrentShoppingPageRunLog).Include(s => s.CurrentWorkFlowRunLogDetails)
                .FirstOrDefaultAsync(m => m.ShoppingPageRunLogDetailsId == id);
            if (shoppingPageRunLogDetails == null)
            {
                return NotFound();
            }

            return View(shoppingPageRunLogDetails);
        }

        /// <summary>
        /// ActionName routes this POST to Delete, while the distinct C# name keeps it apart from
        /// the GET Delete method.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(long id)
        {
            // FindAsync returns null for an unknown id, which answers 404.
            var shoppingPageRunLogDetails = await _context.ShoppingPageRunLogDetailses.FindAsync(id);
            if (shoppingPageRunLogDetails == null)
            {
                return NotFound();
            }
            _context.ShoppingPageRunLogDetailses.Remove(shoppingPageRunLogDetails);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// A synchronous existence check by key, called from the edit concurrency handler.
        /// </summary>
        private bool ShoppingPageRunLogDetailsExists(long id)
        {
            return _context.ShoppingPageRunLogDetailses.Any(e => e.ShoppingPageRunLogDetailsId == id);
        }
    }
}
