/*
 * Serves the admin pages that list, show, create, edit and delete WebServiceMethodType rows
 * through the EF Core context. Each time the controller is constructed, it copies the
 * "TORSATRADbContext" connection string into the static DataAccess.ConnectionString. Edit and
 * Delete each pair a GET with a POST. The GET loads the row into a form or confirmation view, and
 * the POST commits the change and redirects to Index.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;
using TORSATRA.Data;
using System;
using System.Linq;
using Microsoft.Extensions.Configuration;

namespace TORSATRA.Controllers
{
    public class WebServiceMethodTypesController : AdminRoleNeedeController
    {
        private readonly TORSATRADbContext _context;

        public WebServiceMethodTypesController(TORSATRADbContext context, IConfiguration iConfiguration) : base(context)
        {
            DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        /// <summary>
        /// Rows come newest first by id. Only getall equal to false, the default, cuts the list to
        /// ten, so true or a null value loads every row. AsNoTracking fits because the list is only
        /// displayed and never saved back.
        /// </summary>
        public async Task<IActionResult> Index(bool? getall = false)
        {
            var methods = _context.WebServiceMethodTypes.OrderByDescending(r => r.WebServiceMethodTypeId).AsNoTracking();

            if (getall == false)
            {
                methods = methods.Take(10);
            }

            var list = await methods.ToListAsync();

            return View(list);
        }

        public async Task<IActionResult> Details(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var webServiceMethodType = await _context.WebServiceMethodTypes
                .FirstOrDefaultAsync(m => m.WebServiceMethodTypeId == id);
            if (webServiceMethodType == null)
            {
                return NotFound();
            }

            return View(webServiceMethodType);
        }

        public IActionResult Create()
        {
            return View();
        }

        /// <summary>
        /// Only WebServiceMethodTypeId and Title are bound from the posted form. When validation
        /// fails, nothing is saved and the posted values are shown again in the same view.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("WebServiceMethodTypeId,Title")] WebServiceMethodType webServiceMethodType)
        {
            if (ModelState.IsValid)
            {
                _context.Add(webServiceMethodType);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            return View(webServiceMethodType);
        }

        public async Task<IActionResult> Edit(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var webServiceMethodType = await _context.WebServiceMethodTypes.FindAsync(id);
            if (webServiceMethodType == null)
            {
                return NotFound();
            }
            return View(webServiceMethodType);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, [Bind("WebServiceMethodTypeId,Title")] WebServiceMethodType webServiceMethodType)
        {
            // The route id must match the posted id, so a form posted to another record's URL gets
            // 404 instead of updating a different row.
            if (id != webServiceMethodType.WebServiceMethodTypeId)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    _context.Update(webServiceMethodType);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // A concurrency failure means the update matched no row. If the row no longer
                    // exists the answer is 404; otherwise the exception propagates to the caller.
                    if (!WebServiceMethodTypeExists(webServiceMethodType.WebServiceMethodTypeId))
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
            return View(webServiceMethodType);
        }

        public async Task<IActionResult> Delete(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var webServiceMethodType = await _context.WebServiceMethodTypes
                .FirstOrDefaultAsync(m => m.WebServiceMethodTypeId == id);
            if (webServiceMethodType == null)
            {
                return NotFound();
            }

            return View(webServiceMethodType);
        }

        /// <summary>
        /// ActionName maps this POST to the Delete URL, so the confirmation form posts back to the
        /// same address as the GET page.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            var webServiceMethodType = await _context.WebServiceMethodTypes.FindAsync(id);
            // A row deleted between the confirmation page and this post gives null here, and the
            // answer is 404.
            if (webServiceMethodType == null)
            {
                return NotFound();
            }
            _context.WebServiceMethodTypes.Remove(webServiceMethodType);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// Synchronous existence query, called only after a concurrency failure in Edit.
        /// </summary>
        private bool WebServiceMethodTypeExists(int id)
        {
            return _context.WebServiceMethodTypes.Any(e => e.WebServiceMethodTypeId == id);
        }
    }
}
