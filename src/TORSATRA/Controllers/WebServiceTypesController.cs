/*
 * Lists, shows, creates, edits and deletes WebServiceType records through the Entity Framework
 * context and returns MVC views or redirects. Each request reads or writes through the injected
 * context. The constructor also stores the configured connection string in the static
 * DataAccess.ConnectionString, which is state shared outside this controller. GET actions load a
 * record or form for a view. The matching anti-forgery-protected POST actions save changes and
 * then redirect to Index.
 */
#nullable disable
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using TORSATRA.Data;

namespace TORSATRA.Controllers
{
    public class WebServiceTypesController : AdminRoleNeedeController
    {
        private readonly TORSATRADbContext _context;

        public WebServiceTypesController(TORSATRADbContext context, Microsoft.Extensions.Configuration.IConfiguration iConfiguration) : base(context)
        {
            // This overwrites the static value each time the controller is constructed, using the
            // connection string named "TORSATRADbContext" from configuration.
            DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        // GET: WebServiceTypes
        public async Task<IActionResult> Index(bool? getall = false)
        {
            // Newest records come first by descending id. AsNoTracking suits this read-only
            // listing.
            var result = _context.WebServiceTypes.OrderByDescending(r => r.WebServiceTypeId).AsNoTracking();
            // A missing getall takes the default false and keeps only the 10 highest ids. An
            // explicit null fails this comparison, so it lists every row, just as true does.
            if (getall==false)
                result = result.Take(10);

            return View(await result.ToListAsync());
        }

        // GET: WebServiceTypes/Details/5
        public async Task<IActionResult> Details(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var webServiceType = await _context.WebServiceTypes
                .FirstOrDefaultAsync(m => m.WebServiceTypeId == id);
            if (webServiceType == null)
            {
                return NotFound();
            }

            return View(webServiceType);
        }

        // GET: WebServiceTypes/Create
        public IActionResult Create()
        {
            return View();
        }

        // POST: WebServiceTypes/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("WebServiceTypeId,Title")] WebServiceType webServiceType)
        {
            if (ModelState.IsValid)
            {
                _context.Add(webServiceType);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            return View(webServiceType);
        }

        // GET: WebServiceTypes/Edit/5
        public async Task<IActionResult> Edit(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // FindAsync returns an entity the context already tracks before it queries the
            // database.
            var webServiceType = await _context.WebServiceTypes.FindAsync(id);
            if (webServiceType == null)
            {
                return NotFound();
            }
            return View(webServiceType);
        }

        // POST: WebServiceTypes/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, [Bind("WebServiceTypeId,Title")] WebServiceType webServiceType)
        {
            // The id from the route must match the posted WebServiceTypeId. Otherwise the request
            // gets NotFound and nothing is saved.
            if (id != webServiceType.WebServiceTypeId)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // Update attaches the posted entity as modified, so SaveChangesAsync writes
                    // its values for that key.
                    _context.Update(webServiceType);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // After a concurrency failure, a row that no longer exists becomes NotFound.
                    // Any other cause is rethrown unchanged.
                    if (!WebServiceTypeExists(webServiceType.WebServiceTypeId))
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
            return View(webServiceType);
        }

        // GET: WebServiceTypes/Delete/5
        public async Task<IActionResult> Delete(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var webServiceType = await _context.WebServiceTypes
                .FirstOrDefaultAsync(m => m.WebServiceTypeId == id);
            if (webServiceType == null)
            {
                return NotFound();
            }

            return View(webServiceType);
        }

        // POST: WebServiceTypes/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            // The record is looked up again by id, so one deleted since the confirmation page
            // loaded returns NotFound.
            var webServiceType = await _context.WebServiceTypes.FindAsync(id);
            if (webServiceType == null)
            {
                return NotFound();
            }
            _context.WebServiceTypes.Remove(webServiceType);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// This runs a synchronous existence query and is called only from the concurrency handler
        /// in Edit.
        /// </summary>
        private bool WebServiceTypeExists(int id)
        {
            return _context.WebServiceTypes.Any(e => e.WebServiceTypeId == id);
        }
    }
}
