/*
 * Lists, shows, creates, edits and deletes RoutConfig rows, each holding a FromUrl and a ToUrl,
 * through the Entity Framework context and renders a view for each step. Edit and Delete each use
 * a GET action that loads the row for display and a POST action, guarded by an antiforgery token,
 * that writes the change and redirects to Index. A second controller class reads the signed-in
 * user's id from the NameIdentifier claim and falls back to an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using TORSATRA.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;


namespace TORSATRA.Controllers
{
    public class RoutConfigsController : AdminRoleNeedeController
    {
        private readonly TORSATRADbContext _context;

        public RoutConfigsController(TORSATRADbContext context, IConfiguration iConfiguration) : base(context)
        {
            // Each time the controller is constructed, the configured "TORSATRADbContext"
            // connection string is written to DataAccess.ConnectionString.
            DataAccess.ConnectionString =
                    iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }



        public async Task<IActionResult> Index(bool? getall = false)
        {
            // Sorting by descending id makes Take(10) keep the newest ten, so ids 1 to 25 show 25
            // down to 16; AsNoTracking fits because the rows are only read.
            var getData = _context.RoutConfigs.OrderByDescending(r => r.RoutConfigId).AsNoTracking();
            // Only an explicit false limits the list, since null == false is false for bool?, so a
            // null getall also shows every row.
            if (getall == false)
            {
                getData = getData.Take(10);
            }
            var model = await getData.ToListAsync();
            return View(model);
        }

        #region Detail
        public async Task<IActionResult> Details(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var routConfig = await _context.RoutConfigs.FirstOrDefaultAsync(m => m.RoutConfigId == id);
            if (routConfig == null)
            {
                return NotFound();
            }

            return View(routConfig);
        }
        #endregion

        #region create
        public IActionResult Create()
        {
            return View();
        }

        /// <summary>
        /// Bind limits model binding to the three listed form fields; any other property keeps its
        /// default.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("RoutConfigId,FromUrl,ToUrl")] RoutConfig routConfig)
        {
            if (ModelState.IsValid)
            {
                _context.Add(routConfig);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            // An invalid model re-renders the form with the posted values and validation messages.
            return View(routConfig);
        }
        #endregion

        #region Edit
        public async Task<IActionResult> Edit(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var routConfig = await _context.RoutConfigs.FindAsync(id);
            if (routConfig == null)
            {
                return NotFound();
            }
            return View(routConfig);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, [Bind("RoutConfigId,FromUrl,ToUrl")] RoutConfig routConfig)
        {
            // The route id must match the posted RoutConfigId, otherwise the request answers 404
            // before anything is saved.
            if (id != routConfig.RoutConfigId)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // Update marks every property modified, so the whole row is overwritten with
                    // the posted values.
                    _context.Update(routConfig);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // A concurrency failure on a row that no longer exists answers 404; any other
                    // concurrency failure is rethrown.
                    if (!RoutConfigExists(routConfig.RoutConfigId))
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
            return View(routConfig);
        }

        #endregion

        #region Delete
        public async Task<IActionResult> Delete(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var routConfig = await _context.RoutConfigs.FirstOrDefaultAsync(m => m.RoutConfigId == id);
            if (routConfig == null)
            {
                return NotFound();
            }

            return View(routConfig);
        }

        /// <summary>
        /// ActionName maps this POST to the Delete URL while the C# signature stays distinct from
        /// the GET Delete(int?).
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            // FindAsync returns null for an unknown id, which answers 404.
            var routConfig = await _context.RoutConfigs.FindAsync(id);
            if (routConfig == null)
            {
                return NotFound();
            }
            _context.RoutConfigs.Remove(routConfig);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        #endregion

        /// <summary>
        /// Issues a synchronous existence query; it is called only from Edit's concurrency handler.
        /// </summary>
        private bool RoutConfigExists(int id)
        {
            return _context.RoutConfigs.Any(e => e.RoutConfigId == id);
        }
    }

    public class NonStaticSharedLogic : Controller
    {
        private readonly TORSATRADbContext _context;

        public NonStaticSharedLogic()
        {

        }

        /// <summary>
        /// Returns the NameIdentifier claim for an authenticated user, which FindFirstValue gives
        /// as null when the claim is absent, and "" for an anonymous user. Any exception, such as a
        /// null HttpContext when the class is constructed outside MVC, also yields "".
        /// </summary>
        public string GetCurrentUserId()
        {
            string UserID;
            try
            {
                if (HttpContext.User.Identity.IsAuthenticated)
                {
                    UserID = HttpContext.User.FindFirstValue(ClaimTypes.NameIdentifier);
                }
                else
                {
                    UserID = "";
                }
                return UserID;
            }
            catch (Exception)
            {
                return "";
            }
        }

    }

}
