/*
 * Serves admin CRUD pages for VoucherType rows and keeps each one paired with a
 * TransactionProductType row that has the same id and title. Create saves the
 * TransactionProductType first and gives its key to the new voucher type. Edit copies the new
 * title onto the paired row within the same save. Index, Details and the Delete pages follow the
 * read-and-render pattern of the other admin controllers, and the POST actions redirect to Index
 * on success or show the form again with validation errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using TORSATRA.Data;

using Microsoft.Extensions.Configuration;

namespace TORSATRA.Controllers {
    public class VoucherTypesController : AdminRoleNeedeController {
        private readonly TORSATRADbContext _context;

        public VoucherTypesController(TORSATRADbContext context, IConfiguration iConfiguration) : base(context) {
            DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        // GET: VoucherTypes
        public async Task<IActionResult> Index(bool? getall = false) {
            // The default or false returns the ten highest ids; true or null returns every row,
            // because a null bool? is not equal to false.
            var query = _context.VoucherTypes.OrderByDescending(r => r.VoucherTypeId).AsNoTracking();
            if (getall == false) {
                query = query.Take(10);
            }
            return View(await query.ToListAsync());
        }

        // GET: VoucherTypes/Details/5
        public async Task<IActionResult> Details(int? id) {
            // A request without an id gets 404 before the database is queried.
            if (id == null) {
                return NotFound();
            }

            var voucherType = await _context.VoucherTypes
                .FirstOrDefaultAsync(m => m.VoucherTypeId == id);
            if (voucherType == null) {
                return NotFound();
            }

            return View(voucherType);
        }

        // GET: VoucherTypes/Create
        public IActionResult Create() {
            return View();
        }

        // POST: VoucherTypes/Create
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("VoucherTypeId,Title,OrderNumber,IsActive")] VoucherType voucherType) {
            if (ModelState.IsValid) {
                // The paired row is created from the posted Title alone and saved first, so that
                // its key is set before the voucher type needs it.
                var tpt = new TransactionProductType() {
                    Title = voucherType.Title
                };
                _context.Add(tpt);
                await _context.SaveChangesAsync();
                // Copies the key read back from tpt after the first save, overwriting any posted
                // VoucherTypeId so both rows share one id. The two saves are separate calls, so if
                // the second fails the TransactionProductType row is already stored.
                voucherType.VoucherTypeId = tpt.TransactionProductTypeId;
                _context.Add(voucherType);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            return View(voucherType);
        }

        // GET: VoucherTypes/Edit/5
        public async Task<IActionResult> Edit(int? id) {
            if (id == null) {
                return NotFound();
            }

            // Primary-key lookup that can return an already tracked entity without a round trip.
            var voucherType = await _context.VoucherTypes.FindAsync(id);
            if (voucherType == null) {
                return NotFound();
            }
            return View(voucherType);
        }

        // POST: VoucherTypes/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, [Bind("VoucherTypeId,Title,OrderNumber,IsActive")] VoucherType voucherType) {
            // The route id and the posted key must match, otherwise the request gets 404 and
            // nothing is written.
            if (id != voucherType.VoucherTypeId) {
                return NotFound();
            }

            if (ModelState.IsValid) {
                try {
                    // Finds the paired row by the shared id set in Create. Because the context
                    // tracks it, assigning Title is enough for the next SaveChangesAsync to write
                    // the title change together with the voucher type update in one call.
                    var tpt = await _context.TransactionProductTypes.FindAsync(id);
                    tpt.Title = voucherType.Title;
                    _context.Update(voucherType);
                    await _context.SaveChangesAsync();
                } catch (DbUpdateConcurrencyException) {
                    // A missing row after a concurrency failure becomes 404; any other concurrency
                    // failure is rethrown.
                    if (!VoucherTypeExists(voucherType.VoucherTypeId)) {
                        return NotFound();
                    } else {
                        throw;
                    }
                }
                return RedirectToAction(nameof(Index));
            }
            return View(voucherType);
        }

        // GET: VoucherTypes/Delete/5
        public async Task<IActionResult> Delete(int? id) {
            if (id == null) {
                return NotFound();
            }

            var voucherType = await _context.VoucherTypes
                .FirstOrDefaultAsync(m => m.VoucherTypeId == id);
            if (voucherType == null) {
                return NotFound();
            }

            return View(voucherType);
        }

        // POST: VoucherTypes/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id) {
            // Looks the row up again on the confirming POST, so a row deleted in the meantime
            // gives 404.
            var voucherType = await _context.VoucherTypes.FindAsync(id);
            if (voucherType == null) {
                return NotFound();
            }
            _context.VoucherTypes.Remove(voucherType);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        private bool VoucherTypeExists(int id) {
            // Synchronous existence query, used only by the Edit concurrency handler.
            return _context.VoucherTypes.Any(e => e.VoucherTypeId == id);
        }
    }
}
