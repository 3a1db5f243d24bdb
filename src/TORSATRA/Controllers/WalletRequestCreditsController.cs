/*
 * Serves admin pages for WalletRequestCredit rows, keyed by long ids, through Entity Framework on
 * the injected context. It adds two POST actions that skip Entity Framework and run stored
 * procedures through DataAccess. Those two depend on the static DataAccess.ConnectionString that
 * the constructor sets, and they redirect to Index without reading any result from the procedure.
 * The CRUD actions follow the other admin controllers: GET actions load and render, and POST
 * actions validate the bound fields, save and redirect. Edit and Delete confirm the row by id
 * before writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using TORSATRA.Data;
using Microsoft.Extensions.Configuration;
using Microsoft.Data.SqlClient;
using System.Data;
using CommandType = System.Data.CommandType;
using Microsoft.AspNetCore.Authorization;

namespace TORSATRA.Controllers {
    public class WalletRequestCreditsController : AdminRoleNeedeController {
        private readonly TORSATRADbContext _context;

        public WalletRequestCreditsController(TORSATRADbContext context, IConfiguration iConfiguration) : base(context) {
            DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        // GET: WalletRequestCredits
        public async Task<IActionResult> Index(bool? getall = false) {
            // Ten highest ids by default or for false; true or null lists every request, because a
            // null bool? never compares equal to false.
            var query = _context.WalletRequestCredits.OrderByDescending(r => r.WalletRequestCreditId).AsNoTracking();
            if (getall == false) {
                query = query.Take(10);
            }
            return View(await query.ToListAsync());
        }


        // GET: WalletRequestCredits/Details/5
        public async Task<IActionResult> Details(long? id) {
            // Details takes a nullable long, so a request without an id gets 404 before any query.
            if (id == null) {
                return NotFound();
            }

            var walletRequestCredit = await _context.WalletRequestCredits
                .FirstOrDefaultAsync(m => m.WalletRequestCreditId == id);
            if (walletRequestCredit == null) {
                return NotFound();
            }

            return View(walletRequestCredit);
        }

        // GET: WalletRequestCredits/Create
        public IActionResult Create() {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult DeleteAllUserMLMCalcData() {
            // Runs sp_DeleteAllUserMLMGiftCalcData as a stored procedure whose only parameter is
            // the current request user's id from SharedLogic.GetUserId(User). Which rows it
            // removes is decided in the database.
            var da = new DataAccess();
            da.ProccessNoneQuery("sp_DeleteAllUserMLMGiftCalcData", new SqlParameter[] {
                    new SqlParameter("userid",SharedLogic.GetUserId(User)),
                }, ct: CommandType.StoredProcedure);
            return RedirectToAction("Index");
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult SendCreditToUser(string toUserId,long amount) {
            // Sends the caller's id as the sender, together with the posted touserid and amount,
            // to sp_SendCreditToUser. The values go through as bound, so a form amount of 5000
            // becomes the long parameter 5000, and a missing amount binds as 0 because the action
            // runs whatever the model state.
            var da = new DataAccess();
            da.ProccessNoneQuery("sp_SendCreditToUser", new SqlParameter[] {
                    new SqlParameter("userid",SharedLogic.GetUserId(User)),
                    new SqlParameter("touserid",toUserId),
                    new SqlParameter("amount",amount),
                }, ct: CommandType.StoredProcedure);
            // Redirects to Index whatever the procedure did; no return value or row count is read
            // here.
            return RedirectToAction("Index");
        }

        // POST: WalletRequestCredits/Create
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("WalletRequestCreditId,RequestAmount,UserId,DateAdded,ReferenceId,Desc,ResponseDate,AccountCartNumber,AccountIBAN")] WalletRequestCredit walletRequestCredit) {
            // Every bound field, including UserId, DateAdded and ResponseDate, is stored exactly
            // as posted; nothing is filled in on the server before the save.
            if (ModelState.IsValid) {
                _context.Add(walletRequestCredit);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            return View(walletRequestCredit);
        }

        // GET: WalletRequestCredits/Edit/5
        public async Task<IActionResult> Edit(long? id) {
            if (id == null) {
                return NotFound();
            }

            // FindAsync takes the long key and can return a tracked instance without querying the
            // database.
            var walletRequestCredit = await _context.WalletRequestCredits.FindAsync(id);
            if (walletRequestCredit == null) {
                return NotFound();
            }
            return View(walletRequestCredit);
        }

        // POST: WalletRequestCredits/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(long id, [Bind("WalletRequestCreditId,RequestAmount,UserId,DateAdded,ReferenceId,Desc,ResponseDate,AccountCartNumber,AccountIBAN")] WalletRequestCredit walletRequestCredit) {
            // The posted WalletRequestCreditId must equal the route id, otherwise the request gets
            // 404 and nothing is saved.
            if (id != walletRequestCredit.WalletRequestCreditId) {
                return NotFound();
            }

            if (ModelState.IsValid) {
                try {
                    // Update marks all columns as modified, so the whole row is replaced with the
                    // posted values.
                    _context.Update(walletRequestCredit);
                    await _context.SaveChangesAsync();
                } catch (DbUpdateConcurrencyException) {
                    // After a concurrency failure, a row that no longer exists becomes 404;
                    // otherwise the exception is rethrown.
                    if (!WalletRequestCreditExists(walletRequestCredit.WalletRequestCreditId)) {
                        return NotFound();
                    } else {
                        throw;
                    }
                }
                return RedirectToAction(nameof(Index));
            }
            return View(walletRequestCredit);
        }

        // GET: WalletRequestCredits/Delete/5
        public async Task<IActionResult> Delete(long? id) {
            if (id == null) {
                return NotFound();
            }

            var walletRequestCredit = await _context.WalletRequestCredits
                .FirstOrDefaultAsync(m => m.WalletRequestCreditId == id);
            if (walletRequestCredit == null) {
                return NotFound();
            }

            return View(walletRequestCredit);
        }

        // POST: WalletRequestCredits/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(long id) {
            // The row is read again on the confirming POST, so a row already removed gives 404
            // instead of a failed delete.
            var walletRequestCredit = await _context.WalletRequestCredits.FindAsync(id);
            if (walletRequestCredit == null) {
                return NotFound();
            }
            _context.WalletRequestCredits.Remove(walletRequestCredit);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        private bool WalletRequestCreditExists(long id) {
            // Synchronous existence query, called only from the Edit concurrency handler.
            return _context.WalletRequestCredits.Any(e => e.WalletRequestCreditId == id);
        }
    }
}
