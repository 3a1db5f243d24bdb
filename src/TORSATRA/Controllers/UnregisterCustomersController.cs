/*
 * Manages UnregisterCustomer rows through TORSATRADbContext with list, detail, create, edit and
 * delete actions, plus a bulk import. In the import, FromExcel POST calls ReadFile, which picks a
 * CSV parser or loadxlsFile by extension. Both turn rows into customers through GetPhoneNumber,
 * GetAge and GetIsMan. FromExcel then flattens the customers into one comma-separated string and
 * passes it to the sp_addUnregisterCustomerCsv stored procedure through DataAccess. Parse failures
 * are swallowed per field, so a bad cell leaves that property at its default instead of dropping
 * the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TORSATRA.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace TORSATRA.Controllers
{
    public class UnregisterCustomersController : Controller
    {
        private readonly TORSATRADbContext _context;

        public UnregisterCustomersController(TORSATRADbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Shows the 10 newest customers by id unless getall is true. A null getall compares
        /// unequal to false, so every row is loaded.
        /// </summary>
        public async Task<IActionResult> Index(bool? getall = false)
        {
            var data = _context.UnregisterCustomers
                .OrderByDescending(r => r.UnregisterCustomerId)
                .AsNoTracking();
            if (getall == false)
            {
                data = data.Take(10);
            }

            return View(await data.ToListAsync());
        }

        public async Task<IActionResult> Details(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var unregisterCustomer = await _context.UnregisterCustomers
                .FirstOrDefaultAsync(m => m.UnregisterCustomerId == id);
            if (unregisterCustomer == null)
            {
                return NotFound();
            }

            return View(unregisterCustomer);
        }

        public IActionResult Create()
        {
            return View();
        }

        /// <summary>
        /// The posted form field ExcelFile is bound by name. A null, empty or unsupported file
        /// makes ReadFile return null, and the file-problem message is shown.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> FromExcel(IFormFile ExcelFile)
        {
            var data = ReadFile(ExcelFile);

            if (data != null)
            {
                // Each customer contributes six values, each followed by a comma, and no row
                // separator is written. So two customers give one string of twelve values, and
                // only position marks where each customer starts. Commas were stripped from the
                // text fields on reading, which keeps the positions aligned.
                string csv = "";
                foreach (var item in data)
                {
                    // A null Age or IsMan concatenates as an empty string, a bool prints as True
                    // or False, and PhoneNumber is 0 when it could not be parsed. For example, row
                    // 1, name A, family B, phone 9123456789, no age and IsMan true gives
                    // 1,A,B,9123456789,,True,
                    csv += item.Row + "," + item.Name + "," + item.Family + "," + item.PhoneNumber + "," + item.Age + "," + item.IsMan + ",";
                }

                // The length is zero only when the list was empty, since every customer adds at
                // least six commas.
                if (csv.Length > 0)
                {
                    // Drops the final trailing comma.
                    csv = csv.Substring(0, csv.Length - 1);

                    DataAccess dataAccess = new DataAccess();
                    var dtResult = dataAccess.ProccessSelectQuery("sp_addUnregisterCustomerCsv",
                        new SqlParameter[] { new SqlParameter("dataStrCsv", csv) }, System.Data.CommandType.StoredProcedure);
                    // Success is judged only by a non-null first cell in the first result row. The
                    // whole table is then passed to the view.
                    if (dtResult != null && dtResult.Rows.Count > 0 && !dtResult.Rows[0].IsNull(0))
                    {
                        ViewBag.Information = dtResult;
                    }
                    else
                    {
                        // Message shown when the procedure returned no rows or a null first cell.
                        ViewBag.Data = "خطایی وجود دارد";
                    }
                }
                else
                {
                    // Message shown when the file was read but yielded no customers.
                    ViewBag.Data = "داده ای یافت نشد";
                }
            }
            else
            {
                // Message shown when ReadFile returned null: no file, an empty file, no extension
                // or an unsupported extension.
                ViewBag.Data = "مشکلی در فایل وجود دارد";
            }

            return View();
        }

        private List<Data.UnregisterCustomer> ReadFile(IFormFile excelFile)
        {
            // A file name without a dot has no extension and is rejected here.
            if (excelFile == null || excelFile.Length <= 0 || excelFile.FileName == null || excelFile.FileName.LastIndexOf(".") < 0)
            {
                return null;
            }

            // The extension runs from the last dot and is lower-cased and trimmed, so
            // Customers.CSV yields .csv.
            string Extension = excelFile.FileName.ToLower().Trim().Substring(excelFile.FileName.ToLower().Trim().LastIndexOf("."));

            if (!new string[] { ".csv", ".xls", ".xlsx" }.Contains(Extension))
            {
                return null;
            }

            // .xls and .xlsx files go to ExcelDataReader. Only .csv files continue to the text
            // parser below.
            if (new string[] { ".xls", ".xlsx" }.Contains(Extension))
            {
                return loadxlsFile(excelFile);
            }

            List<Data.UnregisterCustomer> result = new List<UnregisterCustomer>();
            using (Microsoft.VisualBasic.FileIO.TextFieldParser parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(excelFile.OpenReadStream(), System.Text.Encoding.UTF8))
            {
                // Lines starting with # are skipped. Fields are comma-separated and may be quoted,
                // so a quoted field can contain commas.
                parser.CommentTokens = new string[] { "#" };
                parser.SetDelimiters(new string[] { "," });
                parser.HasFieldsEnclosedInQuotes = true;
                // Discards the first line as a header, so a file holding only a header returns an
                // empty list.
                parser.ReadLine();
                // Row numbers start at 1 for the first data line.
                int counter = 1;
                while (!parser.EndOfData)
                {
                    string[] row = parser.ReadFields();
                    Data.UnregisterCustomer customer = new Data.UnregisterCustomer();

                    // Each field is read in its own try. A short row throws on the missing index,
                    // but still yields a customer with the fields it has.
                    try
                    {
                        // The text is trimmed, and commas, plus signs and double quotes are
                        // removed. Arabic kaf and yeh are replaced with their Persian forms, so a
                        // name written either way is stored the same.
                        customer.Name = row[0].Trim().Replace(",", "").Replace("+", "").Replace("\"", "").Replace("ك", "ک").Replace("ي", "ی");
                    }
                    catch
                    {

                    }

                    try
                    {
                        customer.Family = row[1].Trim().Replace(",", "").Replace("+", "").Replace("\"", "").Replace("ك", "ک").Replace("ي", "ی");
                    }
                    catch
                    {

                    }

                    try
                    {
                        customer.PhoneNumber = GetPhoneNumber(row[2]);
                    }
                    catch
                    {

                    }

                    try
                    {

                        customer.Age = GetAge(row[3]);
                    }
                    catch
                    {

                    }

                    try
                    {
                        customer.IsMan = GetIsMan(row[4]);
                    }
                    catch
                    {

                    }

                    try
                    {
                        // The counter advances for every data line, including rows whose fields
                        // failed.
                        customer.Row = counter++;
                    }
                    catch
                    {

                    }
                    result.Add(customer);
                }
            }
            return result;
        }

        private List<Data.UnregisterCustomer> loadxlsFile(IFormFile excelFile)
        {
            List<Data.UnregisterCustomer> lstResult = new List<UnregisterCustomer>();

            // ExcelReaderFactory detects the workbook format from the stream, and the do/while
            // visits every sheet through NextResult.
            using (var reader = ExcelDataReader.ExcelReaderFactory.CreateReader(excelFile.OpenReadStream()))
            {
                do
                {
                    // Declared inside the loop, so numbering restarts at 1 on each sheet.
                    int counter = 1;
                    while (reader.Read())
                    {
                        Data.UnregisterCustomer customer = new Data.UnregisterCustomer();
                        try
                        {
                            // A cell whose value is null throws on ToString, and the catch leaves
                            // Name null.
                            customer.Name = reader.GetValue(0).ToString().Trim().Replace(",", "").Replace("+", "").Replace("\"", "").Replace("ك", "ک").Replace("ي", "ی");
                        }
                        catch
                        {

                        }
                        // A row whose first cell reads name, in any case, is treated as a header
                        // and skipped before the counter advances. Unlike the CSV path, any row
                        // can be skipped this way, not just the first.
                        if (customer.Name != null && customer.Name.ToLower() == "name")
                        {
                            continue;
                        }
                        try
                        {
                            customer.Family = reader.GetValue(1).ToString().Trim().Replace(",", "").Replace("+", "").Replace("\"", "").Replace("ك", "ک").Replace("ي", "ی");
                        }
                        catch
                        {

                        }

                        try
                        {
                            customer.PhoneNumber = GetPhoneNumber(reader.GetValue(2).ToString());
                        }
                        catch
                        {

                        }

                        try
                        {

                            customer.Age = GetAge(reader.GetValue(3).ToString());
                        }
                        catch
                        {

                        }

                        try
                        {
                            customer.IsMan = GetIsMan(reader.GetValue(4).ToString());
                        }
                        catch
                        {

                        }

                        try
                        {
                            customer.Row = counter++;
                        }
                        catch
                        {

                        }
                        lstResult.Add(customer);
                    }
                } while (reader.NextResult());
            }

            return lstResult;
        }

        /// <summary>
        /// Maps a gender or yes/no answer to a bool. Null or empty input, and any unlisted word,
        /// give null.
        /// </summary>
        private bool? GetIsMan(string value)
        {
            if (value == null)
            {
                return null;
            }
            if (value.Length == 0)
            {
                return null;
            }
            // Spaces are removed, so a two-word answer matches its joined form in the case list.
            // Arabic letters are normalised to match the Persian spellings.
            value = value.Trim().Replace(",", "").Replace("+", "").Replace("\"", "").Replace(" ", "").Replace("ي", "ی").Replace("ك", "ک");
            // ToLower lets True, TRUE and true all match. The Persian cases are unaffected.
            switch (value.ToLower())
            {
                case "مرد":
                case "true":
                case "پسر":
                case "مذکر":
                case "بله":
                case "بلی":
                    return true;
                case "زن":
                case "دختر":
                case "false":
                case "خیر":
                case "نهخیر":
                case "نه":
                    return false;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns null for null input or for any value int.Parse rejects, including an empty
        /// string after cleaning.
        /// </summary>
        private int? GetAge(string value)
        {
            if (value == null)
            {
                return null;
            }
            // Spaces and minus signs are stripped, so -30 parses as 30 and " 3 5 " becomes 35.
            value = value.Trim().Replace(",", "").Replace("+", "").Replace("\"", "").Replace(" ", "").Replace("-", "").Replace("ك", "ک");
            try
            {
                return int.Parse(value);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns 0 rather than null for null input or a value that does not parse as a long, so 0
        /// marks a missing number.
        /// </summary>
        private long GetPhoneNumber(string value)
        {
            if (value == null)
            {
                return 0;
            }
            value = value.Trim().Replace(",", "").Replace("+", "").Replace("\"", "").Replace(" ", "").Replace("-", "").Replace("ك", "ک");
            // A leading 00 is removed first, then a leading 98. So 00989123456789 and +98 912 345
            // 6789 both become 9123456789, while 09123456789 keeps its leading zero until
            // long.Parse drops it.
            value = value.StartsWith("00") == true ? value.Substring(2) : value;
            value = value.StartsWith("98") == true ? value.Substring(2) : value;

            try
            {
                return long.Parse(value);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// The GET form for the import. Submissions go to the POST overload that takes an
        /// IFormFile.
        /// </summary>
        public IActionResult FromExcel()
        {
            return View();
        }

        /// <summary>
        /// Bind restricts binding to the listed properties, so DateAdded is taken from the form
        /// like the other fields.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("UnregisterCustomerId,PhoneNumber,Name,Family,IsMan,Age,DateAdded")] UnregisterCustomer unregisterCustomer)
        {
            if (ModelState.IsValid)
            {
                _context.Add(unregisterCustomer);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            return View(unregisterCustomer);
        }

        public async Task<IActionResult> Edit(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var unregisterCustomer = await _context.UnregisterCustomers.FindAsync(id);
            if (unregisterCustomer == null)
            {
                return NotFound();
            }
            return View(unregisterCustomer);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, [Bind("UnregisterCustomerId,PhoneNumber,Name,Family,IsMan,Age,DateAdded")] UnregisterCustomer unregisterCustomer)
        {
            // A mismatch between the route id and the posted key returns NotFound without saving.
            if (id != unregisterCustomer.UnregisterCustomerId)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    _context.Update(unregisterCustomer);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // On a concurrency failure, a vanished row gives NotFound and any other cause
                    // is rethrown.
                    if (!UnregisterCustomerExists(unregisterCustomer.UnregisterCustomerId))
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
            return View(unregisterCustomer);
        }

        public async Task<IActionResult> Delete(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var unregisterCustomer = await _context.UnregisterCustomers
                .FirstOrDefaultAsync(m => m.UnregisterCustomerId == id);
            if (unregisterCustomer == null)
            {
                return NotFound();
            }

            return View(unregisterCustomer);
        }

        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            // Unlike TransactionTypesController, no id range is refused here, so any existing id
            // can be deleted.
            var unregisterCustomer = await _context.UnregisterCustomers.FindAsync(id);
            if (unregisterCustomer == null)
            {
                return NotFound();
            }
            _context.UnregisterCustomers.Remove(unregisterCustomer);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        private bool UnregisterCustomerExists(int id)
        {
            return _context.UnregisterCustomers.Any(e => e.UnregisterCustomerId == id);
        }
    }
}
