/*
 * Integration tests for the transaction admin pages. Each test inserts rows directly into the
 * database through the fixture's Sql, signs in, then requests a page or posts a form and checks
 * the returned HTML or JSON. Every inserted transaction carries this instance's random phone
 * number, and the list queries filter on it, so rows from other tests or earlier runs stay out of
 * the results and totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace TORSATRA.Tests
{
    [Collection("site")]
    public class TransactionsTests
    {
        /// <summary>
        /// User id written into the UserId column of some transactions. The userid filter is
        /// expected to return only those rows.
        /// </summary>
        private const string AdminId = "0f8fad5b-d9cb-469f-a165-70867728950e";
        private readonly SiteFixture _site;
        /// <summary>
        /// Random number from 9100000000 to 9199999998. xUnit builds a new instance for each test,
        /// so each test's rows almost surely share a phone that no other test uses.
        /// </summary>
        private readonly long _phone = 9_100_000_000 + Random.Shared.NextInt64(99_999_999);

        public TransactionsTests(SiteFixture site)
        {
            _site = site;
        }

        private long Insert(string table, string columns, params object[] args) =>
            Convert.ToInt64(_site.Sql($"INSERT INTO {table} ({columns}) VALUES ({string.Join(",", args.Select((_, i) => "@p" + i))}); SELECT CAST(SCOPE_IDENTITY() AS bigint);", args));

        /// <summary>
        /// Arguments follow the column list in order and end with ToPhoneNumber, which is always
        /// this instance's phone. Optional references default to null.
        /// </summary>
        private long AddTransaction(string trace, int type, long amount, int paid, int delivered, DateTime date,
            string userId = null, long? product = null, long? sku = null, long? bank = null, long? run = null) =>
            Insert("tblTransaction", "TraceNumber,TransactionTypeId,Amount,PaymentStatus,ProductStatus,DateAdded,UserId,TransactionProductTypeId,SKUId,TransactionBankAndTerminalId,WorkFlowRunId,ToPhoneNumber",
                trace, type, amount, paid, delivered, date, userId, product, sku, bank, run, _phone);

        /// <summary>
        /// Returns the trimmed inner text of each plain &lt;td&gt; cell, in page order. Singleline
        /// lets a cell span lines, and the lazy match stops at the first closing tag. Cells with
        /// attributes are not matched.
        /// </summary>
        private static List<string> Cells(string html) =>
            Regex.Matches(html, "<td>(.*?)</td>", RegexOptions.Singleline).Select(m => m.Groups[1].Value.Trim()).ToList();

        [Fact]
        public async Task SearchFiltersNarrowTheRowsAndTotalsCoverEveryMatch()
        {
            var client = await _site.SignInAsync();
            // Three rows. a is type 1, 700, paid and delivered, by the admin user, on 2024-03-25.
            // b is type 2, 200, paid but not delivered, at 23:00 on 2024-04-10. c is type 1, 100,
            // neither paid nor delivered, on 2024-05-05.
            AddTransaction($"Ta-{_phone}", 1, 700, 1, 1, new DateTime(2024, 3, 25, 9, 0, 0), AdminId);
            var b = AddTransaction($"Tb-{_phone}", 2, 200, 1, 0, new DateTime(2024, 4, 10, 23, 0, 0));
            AddTransaction($"Tc-{_phone}", 1, 100, 0, 0, new DateTime(2024, 5, 5, 8, 0, 0));
            // Lists which of a, b and c appear on the filtered page, always in the order abc, so
            // "ac" means a and c were found.
            async Task<string> Found(string query)
            {
                var page = await client.GetPageAsync($"/Transactions?mobile={_phone}&{query}");
                return string.Concat("abc".Where(k => page.Contains($"T{k}-{_phone}")));
            }

            var all = await client.GetPageAsync($"/Transactions?mobile={_phone}&Count=10");
            // The tempered group forbids a </tr> before a's trace number. This keeps the match to
            // the one row holding a, not a span starting at an earlier row.
            var rowA = Cells(Regex.Match(all, $"<tr data-id[^>]*>((?:(?!</tr>).)*Ta-{_phone}.*?)</tr>", RegexOptions.Singleline).Value);
            Assert.True(new[] { "شارژ", "700", "پرداخت‌شده", "تحویل‌شده", "admin@torsatra.local" }.All(rowA.Contains), string.Join("|", rowA));
            var totals = Regex.Match(all, "id=\"summery\">(.*?)</table>", RegexOptions.Singleline).Groups[1].Value;
            // The first two totals cells are the count of 3 rows and the sum 1000 = 700 + 200 +
            // 100.
            Assert.Equal(new[] { "3", "1000", "0", "1", "700" }, Cells(totals));

            Assert.Equal("abc", await Found("Count=10"));
            Assert.Equal("ac", await Found("transationtypeid=1"));
            // typeOfTransaction=1 keeps only a, the one row both paid and delivered; 0 keeps b and
            // c.
            Assert.Equal("a", await Found("typeOfTransaction=1"));
            Assert.Equal("bc", await Found("typeOfTransaction=0"));
            Assert.Equal("a", await Found($"userid={AdminId}"));
            Assert.Equal("b", await Found($"transactionid={b}"));
            // Jalali 1403/01/07 to 1403/01/22 is 2024-03-26 to 2024-04-10. a falls a day before
            // and c after, while b at 23:00 on the end day stays in, so the end date includes its
            // whole day. The end date is written in Persian digits, which the page must also
            // accept.
            Assert.Equal("b", await Found("FromDateJalali=1403/01/07&ToDateJalali=۱۴۰۳/۰۱/۲۲"));

            // With Count=1 only the newest row, c, is listed, but the first totals cell still
            // counts all 3 matches.
            var limited = await client.GetPageAsync($"/Transactions?mobile={_phone}&Count=1");
            Assert.Equal("c", string.Concat("abc".Where(k => limited.Contains($"T{k}-{_phone}"))));
            Assert.Equal("3", Cells(Regex.Match(limited, "id=\"summery\">(.*?)</table>", RegexOptions.Singleline).Value)[0]);
        }

        [Fact]
        public async Task TransactionDetailsListTheFilledColumns()
        {
            var client = await _site.SignInAsync();
            // Type 4, amount 4321, both statuses set, by the admin user. Every column not passed
            // stays NULL.
            var id = AddTransaction($"Td-{_phone}", 4, 4321, 1, 1, DateTime.Now, AdminId);

            var json = await (await client.PostAsync("/Transactions/GetTransactionData", new FormUrlEncodedContent(new Dictionary<string, string> { ["id"] = id.ToString() }))).Content.ReadAsStringAsync();
            var list = System.Text.Json.JsonSerializer.Deserialize<List<string>>(json);
            // The response is a flat array of label, value, label, value. Pairing index 2i with
            // 2i+1 turns it into a dictionary, so [l0, v0, l1, v1] gives {l0: v0, l1: v1}. A
            // repeated label would make ToDictionary throw.
            var fields = Enumerable.Range(0, list.Count / 2).ToDictionary(i => list[2 * i], i => list[2 * i + 1]);
            Assert.Equal($"Td-{_phone}", fields["شماره پیگیری"]);
            Assert.Equal("4321", fields["مبلغ"]);
            Assert.Equal("پرداخت", fields["نوع تراکنش"]);
            Assert.Equal("admin@torsatra.local", fields["کاربر"]);
            Assert.False(fields.ContainsKey("سبد خرید"), "NULL columns are left out");

            // An id that matches no row yields an empty JSON array rather than an error.
            var none = await client.PostAsync("/Transactions/GetTransactionData", new FormUrlEncodedContent(new Dictionary<string, string> { ["id"] = "-5" }));
            Assert.Equal("[]", await none.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task RequestLogFiltersByUrlUserErrorsAndDate()
        {
            var client = await _site.SignInAsync();
            var columns = "Url,Username,ExceptionMessage,DateAdded,LogTime";
            // Two log rows whose URLs hold this phone. ok is by the admin user, has no error and
            // is dated 2024-03-25. fail is by another user, carries an error message and is dated
            // 2024-04-10.
            Insert("tblLogger", columns, $"/shop/{_phone}/ok", "admin@torsatra.local", null, new DateTime(2024, 3, 25, 12, 0, 0), new DateTime(2024, 3, 25, 12, 0, 0));
            Insert("tblLogger", columns, $"/shop/{_phone}/fail", "other-user", $"boom-{_phone}", new DateTime(2024, 4, 10, 12, 0, 0), new DateTime(2024, 4, 10, 12, 0, 0));
            async Task<string> Found(string query)
            {
                var page = await client.GetPageAsync($"/Transactions/LoggerInfo?url={_phone}&{query}");
                // Returns o, f, both as "of", or empty, always in that order.
                return (page.Contains($"/{_phone}/ok") ? "o" : "") + (page.Contains($"/{_phone}/fail") ? "f" : "");
            }

            Assert.Contains($"boom-{_phone}", await client.GetPageAsync($"/Transactions/LoggerInfo?url={_phone}"));
            Assert.Equal("of", await Found(""));
            Assert.Equal("f", await Found("OnlyError=true"));
            Assert.Equal("o", await Found("UserName=admin@torsatra.local"));
            // 1403/01/01 to 1403/01/06 is 2024-03-20 to 2024-03-25, so only ok, logged at noon on
            // the end day, is in range.
            Assert.Equal("o", await Found("FromDateJalali=1403/01/01&ToDateJalali=1403/01/06"));
        }

        [Fact]
        public async Task PivotsCountAndSumByProductTypeAndSku()
        {
            var client = await _site.SignInAsync();
            // Builds the chain of company, product type and SKU, plus a bank terminal. Each is
            // named with the phone so the pivot headers and rows can be found.
            var company = Insert("tblCompany", "Name", $"CO-{_phone}");
            var product = Insert("tblTransactionProductType", "Title,CompanyId,Profit", $"PT-{_phone}", company, 2.5);
            var sku = Insert("tblSKU", "Title,TransactionProductTypeId", $"SKU-{_phone}", product);
            var bank = Insert("tblTransactionBankAndTerminal", "Title", $"BT-{_phone}");
            // p1 and p2 are type 1 with the SKU: 700 paid and delivered, and 100 neither. p3 is
            // type 2 without a SKU: 200, paid and delivered.
            AddTransaction("p1", 1, 700, 1, 1, DateTime.Now, product: product, sku: sku, bank: bank);
            AddTransaction("p2", 1, 100, 0, 0, DateTime.Now, product: product, sku: sku, bank: bank);
            AddTransaction("p3", 2, 200, 1, 1, DateTime.Now, product: product, bank: bank);
            async Task<List<string>> Row(string url, string head)
            {
                var page = await client.GetPageAsync(url);
                Assert.Contains($"BT-{_phone}", page);
                Assert.Contains($"CO-{_phone}", page);
                // Picks the row headed by this product type, optionally followed by the second
                // header cell given as head, and returns its td cells. The last cell is the row
                // total.
                return Cells(Regex.Match(page, $"<tr>\\s*<th>PT-{_phone}</th>\\s*{head}(.*?)</tr>", RegexOptions.Singleline).Value);
            }

            var row = await Row("/Transactions/Pivot", "");
            // Cells read "count / sum". All three rows give 3 / 1000, type 1 gives 2 / 800 (700 +
            // 100), and type 2 gives 1 / 200.
            Assert.Equal("3 / 1000", row.Last());
            Assert.Contains("2 / 800", row);
            Assert.Contains("1 / 200", row);
            // paymentStatus=1 keeps p1 and p3 (700 + 200), and productStatus=0 keeps only p2.
            Assert.Equal("2 / 900", (await Row("/Transactions/Pivot?paymentStatus=1", "")).Last());
            Assert.Equal("1 / 100", (await Row("/Transactions/Pivot?productStatus=0", "")).Last());

            // Per SKU, p1 and p2 fall under the SKU, and p3, which has no SKU, falls under the
            // dash row.
            Assert.Equal("2 / 800", (await Row("/Transactions/PivotSKU", $"<th>SKU-{_phone}</th>")).Last());
            Assert.Equal("1 / 200", (await Row("/Transactions/PivotSKU", "<th>—</th>")).Last());
        }

        [Fact]
        public async Task WorkflowTraceFindsRunsByRunTransactionAndPhone()
        {
            var client = await _site.SignInAsync();
            // One run holds one step detail with its database input and output. The second run has
            // no details and no transaction pointing to it.
            var step = Insert("tblWorkFlowDetails", "Name,WorkFlowTypeId", $"step-{_phone}", 4);
            var run = Insert("tblWorkFlowRunLog", "CreateDate", DateTime.Now);
            var other = Insert("tblWorkFlowRunLog", "CreateDate", DateTime.Now);
            var detail = Insert("tblWorkFlowRunLogDetails", "WorkFlowRunLogId,WorkFlowDetailsId,CreateDate", run, step, DateTime.Now);
            Insert("tblDatabaseRunLogDetails", "WorkFlowRunLogDetailsId,InputData,ResultData", detail, $"in-{_phone}", $"out-{_phone}");
            var withRun = AddTransaction("w1", 1, 10, 1, 1, DateTime.Now, run: run);
            var withoutRun = AddTransaction("w2", 1, 10, 1, 1, DateTime.Now);

            // The same run must be found from the linked transaction, from the phone, and from the
            // run id itself.
            foreach (var query in new[] { $"transactionid={withRun}", $"phone={_phone}", $"WorkFlowRunLogId={run}" })
            {
                var page = await client.GetPageAsync($"/Transactions/WorkflowIndex?{query}");
                Assert.Contains($"Workflow Run {run}</strong>", page);
                Assert.Contains("Database_object", page);
                Assert.Contains($"in-{_phone}", page);
                Assert.Contains($"out-{_phone}", page);
                // The trailing < stops a false match when the other run's id is a prefix of this
                // run's id, such as 12 within 123.
                Assert.DoesNotContain($"Workflow Run {other}<", page);
            }
            // A transaction without a run, or a run id that none of the phone's transactions point
            // to, shows the not-found message, so the phone and run id filters must both hold.
            Assert.Contains("اجرایی یافت نشد", await client.GetPageAsync($"/Transactions/WorkflowIndex?transactionid={withoutRun}"));
            Assert.Contains("اجرایی یافت نشد", await client.GetPageAsync($"/Transactions/WorkflowIndex?phone={_phone}&WorkFlowRunLogId={other}"));
        }
    }
}
