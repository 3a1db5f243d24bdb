/*
 * Serves admin list, view, create, edit and delete pages for VoucherStatus rows through Entity
 * Framework on the injected TORSATRADbContext. Each GET action loads one row or a list and hands
 * it to a view. Each POST action checks the bound model, writes with SaveChangesAsync and
 * redirects to Index, or shows the form again when validation fails. Edit and Delete work as
 * GET-then-POST pairs, and the POST half looks the row up again by id before writing.
 * VoucherStatusExists is consulted only after a concurrency failure during Edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using TORSATRA.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;

namespace TORSATRA.Controllers {
    public class VoucherStatusController : AdminRoleNeedeController {
        /// <summary>
        /// Request-scoped context used by every action; the same instance is also handed to the
        /// base controller constructor.
        /// </summary>
        private readonly TORSATRADbContext _context;

        public VoucherStatusController(TORSATRADbContext context, IConfiguration iConfiguration) : base(context) {
            // Sets a static connection string on DataAccess each time the controller is built, so
            // any DataAccess created later uses the configured "TORSATRADbContext" connection.
            DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        // GET: VoucherStatus
        public async Task<IActionResult> Index(bool? getall = false) {
            // Newest rows first by id, untracked because the list is only displayed. The getall ==
            // false test holds for the default and for an explicit false, so with 25 rows and no
            // parameter the view gets ids 25 down to 16. Only true or a null value skip the Take
            // and return every row, since a null bool? never equals false.
            var query = _context.VoucherStatuses.OrderByDescending(r => r.VoucherStatusId).AsNoTracking();
            if (getall == false) {
                query = query.Take(10);
            }
            return View(await query.ToListAsync());
        }

        // GET: VoucherStatus/Details/5
        public async Task<IActionResult> Details(int? id) {
            // A request without an id gets 404 before any query runs.
            if (id == null) {
                return NotFound();
            }

            var voucherStatus = await _context.VoucherStatuses
                .FirstOrDefaultAsync(m => m.VoucherStatusId == id);
            if (voucherStatus == null) {
                return NotFound();
            }

            return View(voucherStatus);
        }

        // GET: VoucherStatus/Create
        public IActionResult Create() {
            return View();
        }

        // POST: VoucherStatus/Create
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("VoucherStatusId,Title")] VoucherStatus voucherStatus) {
            // Only VoucherStatusId and Title are bound from the form; with invalid model state
            // nothing is added and the posted values go back to the form.
            if (ModelState.IsValid) {
                _context.Add(voucherStatus);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            return View(voucherStatus);
        }

        // GET: VoucherStatus/Edit/5
        public async Task<IActionResult> Edit(int? id) {
            if (id == null) {
                return NotFound();
            }

            // FindAsync looks up by primary key and returns an instance the context already tracks
            // without querying, unlike the FirstOrDefaultAsync used by Details.
            var voucherStatus = await _context.VoucherStatuses.FindAsync(id);
            if (voucherStatus == null) {
                return NotFound();
            }
            return View(voucherStatus);
        }

        // POST: VoucherStatus/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, [Bind("VoucherStatusId,Title")] VoucherStatus voucherStatus) {
            // The route id must equal the posted key, otherwise the request gets 404 and nothing
            // is written.
            if (id != voucherStatus.VoucherStatusId) {
                return NotFound();
            }

            if (ModelState.IsValid) {
                try {
                    // Update marks every column as modified, so the whole row is overwritten with
                    // the posted values.
                    _context.Update(voucherStatus);
                    await _context.SaveChangesAsync();
                } catch (DbUpdateConcurrencyException) {
                    // On a concurrency failure a vanished row becomes 404; if the row still exists
                    // the exception propagates to the caller.
                    if (!VoucherStatusExists(voucherStatus.VoucherStatusId)) {
                        return NotFound();
                    } else {
                        throw;
                    }
                }
                return RedirectToAction(nameof(Index));
            }
            return View(voucherStatus);
        }

        // GET: VoucherStatus/Delete/5
        public async Task<IActionResult> Delete(int? id) {
            if (id == null) {
                return NotFound();
            }

            var voucherStatus = await _context.VoucherStatuses
                .FirstOrDefaultAsync(m => m.VoucherStatusId == id);
            if (voucherStatus == null) {
                return NotFound();
            }

            return View(voucherStatus);
        }

        // POST: VoucherStatus/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id) {
            // Looks the row up again instead of relying on the confirmation page, so a row removed
            // in the meantime yields 404 rather than a failed delete.
            var voucherStatus = await _context.VoucherStatuses.FindAsync(id);
            if (voucherStatus == null) {
                return NotFound();
            }
            _context.VoucherStatuses.Remove(voucherStatus);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        private bool VoucherStatusExists(int id) {
            // Synchronous existence query, called only from the Edit concurrency handler.
            return _context.VoucherStatuses.Any(e => e.VoucherStatusId == id);
        }
    }
}
