/*
 * Serves the admin pages for WebServiceMethod rows, each tied to a web service and a method type.
 * On creation it also turns the marked placeholders in the method's sample texts into
 * WebServiceParam rows. Index, Details and the Delete page eager-load both related entities for
 * display, while Edit loads the bare row. The Create and Edit forms get two dropdowns through
 * ViewData, and these are rebuilt on every render because ViewData does not carry over between
 * requests. Only Create derives parameters; Edit saves the sample texts without touching any
 * WebServiceParam rows.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;
using TORSATRA.Data;
using System.Linq;
using System;
using Microsoft.Extensions.Configuration;

namespace TORSATRA.Controllers
{
    public class WebServiceMethodsController : AdminRoleNeedeController
    {
        private readonly TORSATRADbContext _context;


        public WebServiceMethodsController(TORSATRADbContext context, IConfiguration iConfiguration) : base(context)
        {
            DataAccess.ConnectionString = iConfiguration.GetConnectionString("TORSATRADbContext");
            _context = context;
        }

        /// <summary>
        /// Same paging rule as the method type list: only getall equal to false keeps the newest
        /// ten by id, while null or true returns all rows.
        /// </summary>
        public async Task<IActionResult> Index(bool? getall = false)
        {
            var methods = _context.WebServiceMethods.Include(w => w.CurrentWebService).Include(w => w.CurrentWebServiceMethodType).OrderByDescending(r => r.WebServiceMethodId).AsNoTracking();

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

            var webServiceMethod = await _context.WebServiceMethods.Include(w => w.CurrentWebService).Include(w => w.CurrentWebServiceMethodType)
                .FirstOrDefaultAsync(m => m.WebServiceMethodId == id);
            if (webServiceMethod == null)
            {
                return NotFound();
            }

            return View(webServiceMethod);
        }

        public IActionResult Create()
        {
            // Web services are listed newest first, with Name as the visible text and WebServiceId
            // as the posted value. Method types show Title over WebServiceMethodTypeId, with no
            // explicit order.
            ViewData["WebServiceId"] = new SelectList(_context.WebServices.OrderByDescending(r => r.WebServiceId), "WebServiceId", "Name");
            ViewData["WebServiceMethodTypeId"] = new SelectList(_context.Set<WebServiceMethodType>(), "WebServiceMethodTypeId", "Title");
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("WebServiceMethodId,NeedToBase64,WebServiceId,MethodName,Url,WebServiceMethodTypeId,InputTextSample,OutputTextSample,BasicAutenticationUserAndPass,BasicAutenticationBasicWord")] WebServiceMethod webServiceMethod)
        {
            if (ModelState.IsValid)
            {
                _context.Add(webServiceMethod);
                await _context.SaveChangesAsync();
                // Parameters are derived only after SaveChangesAsync, so each WebServiceParam
                // points at the id the insert stored on the new entity. The method row is already
                // committed before any parameter is written.
                SaveParameterFromInputAndOutputSample(webServiceMethod.InputTextSample,
                    webServiceMethod.OutputTextSample, webServiceMethod.WebServiceMethodId, webServiceMethod.WebServiceMethodTypeId);
                return RedirectToAction(nameof(Index));
            }
           // On a validation failure the dropdowns are rebuilt with the posted ids preselected.
           ViewData["WebServiceId"] = new SelectList(_context.WebServices.OrderByDescending(r => r.WebServiceId), "WebServiceId", "Name", webServiceMethod.WebServiceId);
            ViewData["WebServiceMethodTypeId"] = new SelectList(_context.Set<WebServiceMethodType>(), "WebServiceMethodTypeId", "Title", webServiceMethod.WebServiceMethodTypeId);
            return View(webServiceMethod);
        }

        /// <summary>
        /// Splits each sample into pieces and records a parameter for every piece whose trimmed
        /// text starts with # (Number) or $ (string). The input sample is split on &lt; and &gt;
        /// for the two XML post types, and on braces and commas for every other type. Each
        /// parameter is flagged as a body parameter and saved with its own SaveChanges call. A
        /// token that appears twice therefore yields two rows, and nothing is compared against rows
        /// that already exist.
        /// </summary>
        private void SaveParameterFromInputAndOutputSample(string inputTextSample, string outputTextSample, int WebServiceMethodId, int? WebServiceMethodTypeId)
        {


            string[] restVarToSave = null;

            if (!string.IsNullOrEmpty(inputTextSample))
            {
                if (WebServiceMethodTypeId == (int)SharedLogic.WebServiceMethodType.post_xml_application || WebServiceMethodTypeId == (int)SharedLogic.WebServiceMethodType.post_xml_text)
                {
                    // For "<Amount>#Amount</Amount>" the pieces are "Amount", "#Amount" and
                    // "/Amount", so only "#Amount" qualifies.
                    restVarToSave = inputTextSample.Split(new string[] { "<", ">" }, StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    // For "{#Amount,$Name}" the pieces are "#Amount" and "$Name", and both
                    // qualify. A piece such as '"key":#Amount' starts with a quote and is skipped.
                    restVarToSave = inputTextSample.Split(new string[] { "{", "}", "," }, StringSplitOptions.RemoveEmptyEntries);

                }
                foreach (string restVarItem in restVarToSave)
                {
                    if (restVarItem.Trim().StartsWith("#") || restVarItem.Trim().StartsWith("$"))
                    {
                        var newInputParam = new WebServiceParam();
                        newInputParam.WebServiceMethodId = WebServiceMethodId;
                        // XML tokens keep their marker, so the name stays "#Amount". Other types
                        // drop every # and $ in the token, giving "Amount".
                        newInputParam.ParamName = WebServiceMethodTypeId == (int)SharedLogic.WebServiceMethodType.post_xml_application || WebServiceMethodTypeId == (int)SharedLogic.WebServiceMethodType.post_xml_text ? restVarItem.Trim() : restVarItem.Replace("#", "").Replace("$", "").Trim();
                        // The leading marker decides the type: # gives Number and $ gives string.
                        newInputParam.ParamTypeId = restVarItem.Trim().StartsWith("#") ? (int)SharedLogic.ParameterType.Number : (int)SharedLogic.ParameterType.@string;
                        newInputParam.IsInput = true;
                        newInputParam.IsBodyParam = true;
                        _context.WebServiceParams.Add(newInputParam);
                        _context.SaveChanges();
                    }

                }
            }
            if (!string.IsNullOrEmpty(outputTextSample))
            {

                // The output sample ignores the method type and always uses the brace and comma
                // split.
                string[] restVarToSaveOut = outputTextSample.Split(new string[] { "{", "}", "," }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string restVarItem in restVarToSaveOut)
                {
                    if (restVarItem.Trim().StartsWith("#") || restVarItem.Trim().StartsWith("$"))
                    {
                        var newInputParam = new WebServiceParam();
                        newInputParam.WebServiceMethodId = WebServiceMethodId;
                        newInputParam.ParamTypeId = restVarItem.Trim().StartsWith("#") ? (int)SharedLogic.ParameterType.Number : (int)SharedLogic.ParameterType.@string;
                        newInputParam.ParamName = restVarItem.Trim().Replace("#", "").Replace("$", "");
                        newInputParam.IsInput = false;
                        newInputParam.IsBodyParam = true;
                        _context.WebServiceParams.Add(newInputParam);
                        _context.SaveChanges();
                    }

                }

            }

        }





        public async Task<IActionResult> Edit(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // FindAsync loads the row without its related entities. The form needs only the two
            // ids, which the dropdowns below preselect.
            var webServiceMethod = await _context.WebServiceMethods.FindAsync(id);
            if (webServiceMethod == null)
            {
                return NotFound();
            }
            ViewData["WebServiceId"] = new SelectList(_context.WebServices.OrderByDescending(r => r.WebServiceId), "WebServiceId", "Name", webServiceMethod.WebServiceId);
            ViewData["WebServiceMethodTypeId"] = new SelectList(_context.Set<WebServiceMethodType>(), "WebServiceMethodTypeId", "Title", webServiceMethod.WebServiceMethodTypeId);
            return View(webServiceMethod);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, [Bind("WebServiceMethodId,NeedToBase64,WebServiceId,MethodName,Url,WebServiceMethodTypeId,InputTextSample,OutputTextSample,BasicAutenticationUserAndPass,BasicAutenticationBasicWord")] WebServiceMethod webServiceMethod)
        {
            // A route id that differs from the posted id gives 404, so a form cannot update a
            // record other than the one in its URL.
            if (id != webServiceMethod.WebServiceMethodId)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    _context.Update(webServiceMethod);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // If the row vanished during the update the answer is 404; any other
                    // concurrency failure is rethrown.
                    if (!WebServiceMethodExists(webServiceMethod.WebServiceMethodId))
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
            ViewData["WebServiceId"] = new SelectList(_context.WebServices.OrderByDescending(r => r.WebServiceId), "WebServiceId", "Name", webServiceMethod.WebServiceId);
            ViewData["WebServiceMethodTypeId"] = new SelectList(_context.Set<WebServiceMethodType>(), "WebServiceMethodTypeId", "Title", webServiceMethod.WebServiceMethodTypeId);
            return View(webServiceMethod);
        }

        // GET: WebServiceMethods/Delete/5
        public async Task<IActionResult> Delete(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // Both related entities are loaded for the confirmation view alongside the method row.
            var webServiceMethod = await _context.WebServiceMethods.Include(w => w.CurrentWebService).Include(w=>w.CurrentWebServiceMethodType)
                .FirstOrDefaultAsync(m => m.WebServiceMethodId == id);
            if (webServiceMethod == null)
            {
                return NotFound();
            }

            return View(webServiceMethod);
        }

       
       
        /// <summary>
        /// ActionName maps this POST to the Delete URL, so the confirmation form posts back to the
        /// same address as the GET page.
        /// </summary>
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            // A missing id gives FindAsync null, which answers 404.
            var webServiceMethod = await _context.WebServiceMethods.FindAsync(id);
            if (webServiceMethod == null)
            {
                return NotFound();
            }
            _context.WebServiceMethods.Remove(webServiceMethod);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// Synchronous existence check, used only by the concurrency handler in Edit.
        /// </summary>
        private bool WebServiceMethodExists(int id)
        {
            return _context.WebServiceMethods.Any(e => e.WebServiceMethodId == id);
        }
    }
}
