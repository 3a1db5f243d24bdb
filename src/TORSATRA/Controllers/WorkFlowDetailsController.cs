/*
 * Serves the admin pages that list, show, create, edit and delete workflow detail rows. Each row
 * links to a workflow, a type, an optional earlier detail row, a shopping page, and a command or
 * web service method. LoadCombos returns the input parameters of one command or web service method
 * as JSON, with any default values already saved for a detail row. Create and Edit receive those
 * values back as parallel arrays of values and parameter ids and store one default-parameter row
 * per non-empty value. Only after saving do they run sp_setWorkflowDetailsOrder for the row's
 * workflow.
 */
using TORSATRA.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Data;
using CommandType = System.Data.CommandType;
using System.Linq;
using System.Threading.Tasks;

namespace TORSATRA.Controllers
{
    /// <summary>
    /// Every action uses the injected context; the two save actions also use a DataAccess instance
    /// for a stored-procedure call that is outside that context.
    /// </summary>
    public class WorkFlowDetailsController : AdminRoleNeedeController
    {
        private readonly TORSATRADbContext _context;

        /// <summary>
        /// Reads the "TORSATRADbContext" connection string from configuration and assigns it to
        /// DataAccess. Because it is set through the type name and not an instance, the value is
        /// shared and is written again each time a controller is constructed.
        /// </summary>
        public WorkFlowDetailsController(TORSATRADbContext context, IConfiguration iConfiguration) : base(context)
        {
            DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        /// <summary>
        /// Takes a command or a web service method and returns JSON holding a type tag ("database"
        /// or "webservice") and that source's input parameters, newest id first. A non-zero
        /// WorkFlowDetailsId also fills each parameter's saved default value.
        /// </summary>
        [HttpPost]
        public IActionResult LoadCombos(int WebServiceMethodId, int CommandId, int WorkFlowDetailsId)
        {
            InOutWebServiceDatabase result = new InOutWebServiceDatabase();
            // A non-zero CommandId wins over WebServiceMethodId. For example, CommandId=5 with
            // WebServiceMethodId=3 takes the command branch and ignores the method.
            if (CommandId != 0)
            {
                // SingleOrDefault gives null when no command has this id, which leads to the 404
                // below.
                var command = _context.Commands.Include(m=>m.CommandParameters).SingleOrDefault(r => r.CommandId == CommandId);
                if (command == null)
                {
                    return NotFound();
                }
                result.secondType = "database";
                // Keeps only parameters with IsInput set. For each one, the id and display name
                // are copied into a fresh InOutCollection.
                result.secondCollections = command.CommandParameters.Where(r => r.IsInput).Select(r => new InOutCollection
                {CommandParameterId = r.CommandParameterId,FullName = r.FullName}).OrderByDescending(r => r.CommandParameterId).ToList();
                if (WorkFlowDetailsId != 0)
                {
                    result.secondCollections.ForEach(r =>
                    {
                        // Runs one query per parameter. FirstOrDefault leaves DefaultValue null
                        // when no saved default matches the detail row and the parameter.
                        r.DefaultValue = _context.WorkFlowDetailsDefaultParameters.Where(x => x.WorkFlowDetailsId
                            == WorkFlowDetailsId && x.CommandParameterId == r.CommandParameterId).Select(x => x.Value).FirstOrDefault();
                    });
                }
            }
            else
            {
                // This branch is reached whenever CommandId is 0. If WebServiceMethodId is also 0
                // and no method has that id, the action returns 404.
                var webserivePara = _context.WebServiceMethods.Include(m => m.WebServiceParams).SingleOrDefault(r => r.WebServiceMethodId == WebServiceMethodId);
                if (webserivePara == null)
                {
                    return NotFound();
                }
                result.secondType = "webservice";
                result.secondCollections = webserivePara.WebServiceParams.Where(r => r.IsInput).Select(r => new InOutCollection
                { WebServiceParamId = r.WebServiceParamId, FullParamName = r.FullParamName }).OrderByDescending(r=>r.WebServiceParamId).ToList();
                if (WorkFlowDetailsId != 0)
                {
                    result.secondCollections.ForEach(r =>
                    {
                        // Matches saved defaults on WebServiceParameterId, the same column that
                        // Create and Edit fill from webservices_ids.
                        r.DefaultValue = _context.WorkFlowDetailsDefaultParameters.Where(x => x.WorkFlowDetailsId
                            == WorkFlowDetailsId && x.WebServiceParameterId == r.WebServiceParamId).Select(x => x.Value).FirstOrDefault();
                    });
                }
            }
            
            return Json(result);
        }

        // GET: WorkFlowDetails
        public async Task<IActionResult> Index(bool? getall=false)
        {
            // Rows are read through the database view ViewForTblWorkFlowDetails and not the base
            // table. The Include calls load the related entities, and AsNoTracking skips change
            // tracking because the list is read-only.
            var query = _context.WorkFlowDetailses.FromSqlRaw("select * from ViewForTblWorkFlowDetails")
               .Include(w=>w.CurrentShoppingPage)
               .Include(w=>w.CurrentCommand)
               .Include(w=>w.CurrentBeforeWorkFlowDetails)
               .Include(w=>w.CurrentWebServiceMethod)
               .Include(w=>w.CurrentWorkFlow)
               .Include(w=>w.CurrentWorkFlowType)
               .AsNoTracking();

            // Only an explicit false limits the list. A request with no getall value uses the
            // default false and gets 10 rows. A null getall fails the comparison and returns every
            // row.
            if (getall == false)
            {
                // Take adds no ordering, so which 10 rows come back depends on the order the view
                // returns them in.
                query = query.Take(10);
            }
            var result = await query.ToListAsync();
            return View(result);
        }

        // GET: WorkFlowDetails/Details/5
        public async Task<IActionResult> Details(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // Loads four of the related entities for display. FirstOrDefaultAsync gives null for
            // an unknown id, which leads to the 404 below.
            var workFlowDetails = await _context.WorkFlowDetailses
                .Include(w => w.CurrentBeforeWorkFlowDetails)
                .Include(w => w.CurrentWebServiceMethod)
                .Include(w => w.CurrentWorkFlow)
                .Include(w => w.CurrentWorkFlowType)
                .FirstOrDefaultAsync(m => m.WorkFlowDetailsId == id);
            if (workFlowDetails == null)
            {
                return NotFound();
            }

            return View(workFlowDetails);
        }

        // GET: WorkFlowDetails/Create
        public IActionResult Create()
        {
            // Each drop-down list shows its source newest id first. Every select list on this page
            // is built the same way here and again in both Edit actions and in the
            // failed-validation path of Create.
            ViewData["BeforeWorkFlowDetailsId"] = new SelectList(_context.WorkFlowDetailses.OrderByDescending(r=>r.WorkFlowDetailsId)
                , "WorkFlowDetailsId", "Name");
            ViewData["WebServiceMethodId"] = new SelectList(_context.WebServiceMethods.OrderByDescending(r => r.WebServiceMethodId)
                , "WebServiceMethodId", "MethodName");
            ViewData["CommandId"] = new SelectList(_context.Commands.OrderByDescending(r => r.CommandId)
                , "CommandId", "CommandName");
            ViewData["ShoopingPageId"] = new SelectList(_context.ShoppingPage.OrderByDescending(r => r.ShoppingPageId)
                , "ShoppingPageId", "Name");
            ViewData["WorkFlowId"] = new SelectList(_context.WorkFlows.OrderByDescending(r => r.WorkFlowId)
                , "WorkFlowId", "Name");
            ViewData["WorkFlowTypeId"] = new SelectList(_context.WorkFlowTypes.OrderByDescending(r => r.WorkFlowTypeId)
                , "WorkFlowTypeId", "Title");
            return View();
        }

        // POST: WorkFlowDetails/Create
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("WorkFlowDetailsId,WorkFlowId,Name,WorkFlowTypeId,BeforeWorkFlowDetailsId,WebServiceMethodId,BeforeConditionStatus,CommandId,ShoopingPageId")] WorkFlowDetails workFlowDetails,
            string[] webservices,string[] commands,string[] webservices_ids, string[] commands_ids)
        {
            // On invalid input, no rows are written and the form is redisplayed with the posted
            // values.
            if (ModelState.IsValid)
            {
                _context.Add(workFlowDetails);
                // The detail row is saved on its own first, so that its key is set before the
                // parameter rows below copy it.
                await _context.SaveChangesAsync();

                if (webservices!=null && webservices.Length>0)
                {
                    // webservices and webservices_ids are paired by index, so webservices_ids
                    // needs at least as many entries as webservices, and each id used must be a
                    // valid integer for int.Parse. For example, values ["a","","c"] with ids
                    // ["7","8","9"] add rows for parameters 7 and 9 only.
                    for (int i = 0; i < webservices.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(webservices[i]))
                        {
                            _context.WorkFlowDetailsDefaultParameters.Add(new WorkFlowDetailsDefaultParameter()
                            {
                                WorkFlowDetailsId=workFlowDetails.WorkFlowDetailsId,
                                WebServiceParameterId = int.Parse(webservices_ids[i]),
                                Value = webservices[i]
                            });
                        }
                    }
                }

                // Command defaults follow the same index pairing between commands and
                // commands_ids, storing the id in CommandParameterId and not
                // WebServiceParameterId.
                if (commands != null && commands.Length>0)
                {
                    for (int i = 0; i < commands.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(commands[i]))
                        {
                            _context.WorkFlowDetailsDefaultParameters.Add(new WorkFlowDetailsDefaultParameter()
                            {
                                WorkFlowDetailsId = workFlowDetails.WorkFlowDetailsId,
                                CommandParameterId = int.Parse(commands_ids[i]),
                                Value = commands[i]
                            });
                        }
                    }
                }
                // The second save writes all parameter rows together. The stored procedure runs
                // only afterwards, so it sees the new detail row and its defaults.
                await _context.SaveChangesAsync();
                var data = new DataAccess();
                // The procedure gets the detail row's WorkFlowId as its only parameter, wfi. It
                // runs through DataAccess and not the EF context.
                data.ProccessNoneQuery("sp_setWorkflowDetailsOrder @wfi", new SqlParameter[] {new SqlParameter("wfi",workFlowDetails.WorkFlowId) },
                    CommandType.StoredProcedure);
                return RedirectToAction(nameof(Index));
            }
            // Rebuilds the select lists with the posted values preselected, so the redisplayed
            // form keeps what the user chose.
            ViewData["BeforeWorkFlowDetailsId"] = new SelectList(_context.WorkFlowDetailses.OrderByDescending(r=>r.WorkFlowDetailsId)
                , "WorkFlowDetailsId", "Name", workFlowDetails.BeforeWorkFlowDetailsId);
            ViewData["WebServiceMethodId"] = new SelectList(_context.WebServiceMethods.OrderByDescending(r => r.WebServiceMethodId)
                , "WebServiceMethodId", "MethodName", workFlowDetails.WebServiceMethodId);
            ViewData["CommandId"] = new SelectList(_context.Commands.OrderByDescending(r => r.CommandId)
                , "CommandId", "CommandName",workFlowDetails.CommandId);
            ViewData["ShoopingPageId"] = new SelectList(_context.ShoppingPage.OrderByDescending(r => r.ShoppingPageId)
                , "ShoppingPageId", "Name", workFlowDetails.ShoopingPageId);
            ViewData["WorkFlowId"] = new SelectList(_context.WorkFlows.OrderByDescending(r => r.WorkFlowId)
                , "WorkFlowId", "Name", workFlowDetails.WorkFlowId);
            ViewData["WorkFlowTypeId"] = new SelectList(_context.WorkFlowTypes.OrderByDescending(r => r.WorkFlowTypeId)
                , "WorkFlowTypeId", "Title",workFlowDetails.WorkFlowTypeId);
            return View(workFlowDetails);
        }

        // GET: WorkFlowDetails/Edit/5
        public async Task<IActionResult> Edit(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // FindAsync looks up the primary key without loading related entities, which is enough
            // for editing because the form needs only the foreign key values.
            var workFlowDetails = await _context.WorkFlowDetailses.FindAsync(id);
            if (workFlowDetails == null)
            {
                return NotFound();
            }
            
            ViewData["BeforeWorkFlowDetailsId"] = new SelectList(_context.WorkFlowDetailses.OrderByDescending(r=>r.WorkFlowDetailsId)
                , "WorkFlowDetailsId", "Name", workFlowDetails.BeforeWorkFlowDetailsId);
            ViewData["WebServiceMethodId"] = new SelectList(_context.WebServiceMethods.OrderByDescending(r => r.WebServiceMethodId)
                , "WebServiceMethodId", "MethodName", workFlowDetails.WebServiceMethodId);
            ViewData["CommandId"] = new SelectList(_context.Commands.OrderByDescending(r => r.CommandId)
                , "CommandId", "CommandName", workFlowDetails.CommandId);
            ViewData["ShoopingPageId"] = new SelectList(_context.ShoppingPage.OrderByDescending(r => r.ShoppingPageId)
                , "ShoppingPageId", "Name", workFlowDetails.ShoopingPageId);
            ViewData["WorkFlowId"] = new SelectList(_context.WorkFlows.OrderByDescending(r => r.WorkFlowId)
                , "WorkFlowId", "Name", workFlowDetails.WorkFlowId);
            ViewData["WorkFlowTypeId"] = new SelectList(_context.WorkFlowTypes.OrderByDescending(r => r.WorkFlowTypeId)
                , "WorkFlowTypeId", "Title",workFlowDetails.WorkFlowTypeId);

            return View(workFlowDetails);
        }

        // POST: WorkFlowDetails/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, [Bind("WorkFlowDetailsId,WorkFlowId,Name,WorkFlowTypeId,BeforeWorkFlowDetailsId,WebServiceMethodId,BeforeConditionStatus,CommandId,ShoopingPageId")] WorkFlowDetails workFlowDetails,
            string[] webservices, string[] commands, string[] webservices_ids, string[] commands_ids)
        {
            // A mismatch between the route id and the posted key returns 404 before anything is
            // changed.
            if (id != workFlowDetails.WorkFlowDetailsId)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // Update marks the bound entity as modified without loading it first. Nothing
                    // reaches the database until SaveChangesAsync below.
                    _context.Update(workFlowDetails);
                    // Saved defaults are replaced, not merged: every existing row for this detail
                    // is removed and rebuilt from the posted arrays. A parameter posted with an
                    // empty value ends up with no default.
                    var dParameters = _context.WorkFlowDetailsDefaultParameters.Where(r => r.WorkFlowDetailsId == id).ToList();
                    if (dParameters != null && dParameters.Count>0)
                    {
                        _context.WorkFlowDetailsDefaultParameters.RemoveRange(dParameters);
                    }
                    // The new rows use the route id, which the check above has already tied to the
                    // posted WorkFlowDetailsId.
                    if (webservices != null && webservices.Length > 0)
                    {
                        for (int i = 0; i < webservices.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(webservices[i]))
                            {
                                _context.WorkFlowDetailsDefaultParameters.Add(new WorkFlowDetailsDefaultParameter()
                                {
                                    WorkFlowDetailsId = id,
                                    WebServiceParameterId = int.Parse(webservices_ids[i]),
                                    Value = webservices[i]
                                });
                            }
                        }
                    }

                    if (commands != null && commands.Length > 0)
                    {
                        for (int i = 0; i < commands.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(commands[i]))
                            {
                                _context.WorkFlowDetailsDefaultParameters.Add(new WorkFlowDetailsDefaultParameter()
                                {
                                    WorkFlowDetailsId = id,
                                    CommandParameterId = int.Parse(commands_ids[i]),
                                    Value = commands[i]
                                });
                            }
                        }
                    }
                    // A single save applies the update, the removals and the new parameter rows
                    // together.
                    await _context.SaveChangesAsync();
                    
                }
                catch (DbUpdateConcurrencyException)
                {
                    // A concurrency failure for a row that no longer exists becomes a 404. In any
                    // other case the exception is rethrown unchanged.
                    if (!WorkFlowDetailsExists(workFlowDetails.WorkFlowDetailsId))
                    {
                        return NotFound();
                    }
                    else
                    {
                        throw;
                    }
                }
                // Reached only after a successful save. It reruns the stored procedure for the
                // posted WorkFlowId, as Create does.
                var data = new DataAccess();
                data.ProccessNoneQuery("sp_setWorkflowDetailsOrder @wfi", new SqlParameter[] { new SqlParameter("wfi", workFlowDetails.WorkFlowId) },
                    CommandType.StoredProcedure);
                return RedirectToAction(nameof(Index));
            }

            ViewData["BeforeWorkFlowDetailsId"] = new SelectList(_context.WorkFlowDetailses.OrderByDescending(r=>r.WorkFlowDetailsId)
                , "WorkFlowDetailsId", "Name", workFlowDetails.BeforeWorkFlowDetailsId);
            ViewData["WebServiceMethodId"] = new SelectList(_context.WebServiceMethods.OrderByDescending(r => r.WebServiceMethodId)
                , "WebServiceMethodId", "MethodName", workFlowDetails.WebServiceMethodId);
            ViewData["CommandId"] = new SelectList(_context.Commands.OrderByDescending(r => r.CommandId)
                , "CommandId", "CommandName", workFlowDetails.CommandId);
            ViewData["ShoopingPageId"] = new SelectList(_context.ShoppingPage.OrderByDescending(r => r.ShoppingPageId)
                , "ShoppingPageId", "Name", workFlowDetails.ShoopingPageId);
            ViewData["WorkFlowId"] = new SelectList(_context.WorkFlows.OrderByDescending(r => r.WorkFlowId)
                , "WorkFlowId", "Name", workFlowDetails.WorkFlowId);
            ViewData["WorkFlowTypeId"] = new SelectList(_context.WorkFlowTypes.OrderByDescending(r => r.WorkFlowTypeId)
                , "WorkFlowTypeId", "Title",workFlowDetails.WorkFlowTypeId);
            return View(workFlowDetails);
        }

        // GET: WorkFlowDetails/Delete/5
        public async Task<IActionResult> Delete(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // Loads the same related entities as Details, so the confirmation page can show them
            // before the user confirms the delete.
            var workFlowDetails = await _context.WorkFlowDetailses
                .Include(w => w.CurrentBeforeWorkFlowDetails)
                .Include(w => w.CurrentWebServiceMethod)
                .Include(w => w.CurrentWorkFlow)
                .Include(w => w.CurrentWorkFlowType)
                .FirstOrDefaultAsync(m => m.WorkFlowDetailsId == id);
            if (workFlowDetails == null)
            {
                return NotFound();
            }

            return View(workFlowDetails);
        }

        // POST: WorkFlowDetails/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            // An id that no longer exists, for example one already deleted, returns 404 and does
            // not throw.
            var workFlowDetails = await _context.WorkFlowDetailses.FindAsync(id);
            if (workFlowDetails == null)
            {
                return NotFound();
            }
            // Deletion goes only through the EF context. Unlike Create and Edit, this action does
            // not call sp_setWorkflowDetailsOrder.
            _context.WorkFlowDetailses.Remove(workFlowDetails);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// Used only by Edit's concurrency handler to tell a deleted row apart from a conflicting
        /// change.
        /// </summary>
        private bool WorkFlowDetailsExists(int id)
        {
            return _context.WorkFlowDetailses.Any(e => e.WorkFlowDetailsId == id);
        }
    }
}
