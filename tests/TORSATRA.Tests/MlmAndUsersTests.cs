/*
 * Exercises the MLM, user-info, wallet and unregistered-customer pages over HTTP, seeding users,
 * products, transactions and plans through raw SQL or the fixture's EF context, then checking
 * credits, rows and page text. Users go straight into the Identity and user-info tables, so a test
 * can build an introducer chain such as top -> mid -> buyer in a few lines. Phone numbers come
 * from one process-wide counter so rows that must differ by mobile do not clash between tests, and
 * names carry GUID fragments for the same reason. Form fields are a dictionary here, so a test can
 * change single fields between posts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using TORSATRA.Data;
using Xunit;

namespace TORSATRA.Tests
{
    [Collection("site")]
    public class MlmAndUsersTests
    {
        /// <summary>
        /// Starts at a random point from 9,100,000,000 to 9,789,999,999 and only grows, so numbers
        /// never repeat within a run and separate runs against one database are unlikely to meet;
        /// the values exceed int, hence long.
        /// </summary>
        private static long _phone = 9_100_000_000 + Random.Shared.Next(0, 690_000_000);
        private readonly SiteFixture _site;

        public MlmAndUsersTests(SiteFixture site) => _site = site;

        /// <summary>
        /// Interlocked keeps the increment atomic even if tests call it from several threads, and
        /// the first number handed out is the start plus one.
        /// </summary>
        private static long Phone() => Interlocked.Increment(ref _phone);

        private (string Id, string Name, int InfoId) NewUser(string introducerId = null, long? mobile = null)
        {
            var id = Guid.NewGuid().ToString();
            var name = "u" + id.Substring(0, 8);
            // The normalized columns are filled with UPPER because Identity looks users up by
            // their normalized name and email.
            _site.Sql("INSERT INTO AspNetUsers (Id, UserName, NormalizedUserName, Email, NormalizedEmail, EmailConfirmed, PhoneNumberConfirmed, TwoFactorEnabled, LockoutEnabled, AccessFailedCount) " +
                "VALUES (@p0, @p1, UPPER(@p1), @p2, UPPER(@p2), 1, 0, 0, 0, 0)", id, name, name + "@mlm.test");
            // SCOPE_IDENTITY returns the identity created in this batch, cast to int for the
            // tuple.
            var info = (int)_site.Sql("INSERT INTO tblUserInfo (UserId, IntroducerUserId, Mobile) VALUES (@p0, @p1, @p2); SELECT CAST(SCOPE_IDENTITY() AS int)", id, introducerId, mobile);
            return (id, name, info);
        }

        /// <summary>
        /// The title gets a random suffix so each test has its own product type with no plans but
        /// the ones it adds.
        /// </summary>
        private int NewProduct() =>
            (int)_site.Sql("INSERT INTO tblTransactionProductType (Title) VALUES (@p0); SELECT CAST(SCOPE_IDENTITY() AS int)", "محصول-" + Guid.NewGuid().ToString("N").Substring(0, 6));

        /// <summary>
        /// Transaction type and product status are fixed at 1; paid defaults to 1, and 0 gives an
        /// unpaid row that the MLM run must skip.
        /// </summary>
        private void Tx(string userId, long amount, int product, int paid = 1) =>
            _site.Sql("INSERT INTO tblTransaction (UserId, Amount, TransactionTypeId, TransactionProductTypeId, PaymentStatus, ProductStatus) VALUES (@p0, @p1, 1, @p2, @p3, 1)", userId, amount, product, paid);

        /// <summary>
        /// Every plan uses transaction type 1, matching the rows Tx writes; FromDate stays null
        /// unless given.
        /// </summary>
        private int Plan(int product, int layer, double commission, DateTime? from = null) => _site.Db(db =>
        {
            var p = new MLMPlan { TransactionProductTypeId = product, TransactionTypeId = 1, LayerLevel = layer, Commission = commission, FromDate = from };
            db.MLMPlans.Add(p);
            db.SaveChanges();
            return p.MLMPlanId;
        });

        private long Credit(string userId) => (long)_site.Sql("SELECT Credit FROM tblUserInfo WHERE UserId = @p0", userId);

        /// <summary>
        /// The form is loaded from the same URL it is posted to.
        /// </summary>
        private static Task<HttpResponseMessage> Post(HttpClient client, string url, Dictionary<string, string> fields) => client.PostFormAsync(url, url, fields);

        /// <summary>
        /// Keyed by field name, so a repeated name throws while a test can overwrite one entry
        /// between posts; an odd trailing element is ignored.
        /// </summary>
        private static Dictionary<string, string> F(params string[] kv) =>
            Enumerable.Range(0, kv.Length / 2).ToDictionary(i => kv[2 * i], i => kv[2 * i + 1]);

        [Fact]
        public async Task MlmPlansCrudKeepsJalaliDatesAndPercent()
        {
            var client = await _site.SignInAsync();
            var product = NewProduct();
            // Commission goes in as percent text and the dates as Jalali text, the end date even
            // in Persian digits with a time.
            var fields = F("LayerLevel", "1", "TransactionTypeId", "2", "TransactionProductTypeId", product.ToString(), "CommissionStr", "7.5%",
                "FromDateJalali", "1403/01/01", "ToDateJalali", "۱۴۰۳/۱۲/۲۹ ۲۳:۵۹:۵۹", "ToUserId", "", "ChildTreshhold", "0", "ChildTreshholdGift", "0", "ChildMinimumAmountOfSale", "0");
            await Post(client, "/MLMPlans/Create", fields);
            var plan = _site.Db(db => db.MLMPlans.Single(p => p.TransactionProductTypeId == product));
            var pc = new PersianCalendar();
            // 7.5% is stored as the fraction 0.075; precision 9 compares after rounding to nine
            // decimals, which absorbs double rounding error.
            Assert.Equal(0.075, plan.Commission.Value, 9);
            Assert.Equal(pc.ToDateTime(1403, 1, 1, 0, 0, 0, 0), plan.FromDate);
            Assert.Equal(pc.ToDateTime(1403, 12, 29, 23, 59, 59, 0), plan.ToDate);
            Assert.Contains($"<td>{plan.MLMPlanId}</td>", await client.GetPageAsync("/MLMPlans"));

            var edit = await client.GetPageAsync($"/MLMPlans/Edit/{plan.MLMPlanId}");
            // The edit page shows the stored values back in the same percent and Jalali forms.
            Assert.Contains("value=\"7.5%\"", edit);
            Assert.Contains("value=\"1403/01/01\"", edit);
            fields["MLMPlanId"] = plan.MLMPlanId.ToString();
            fields["CommissionStr"] = "abc";
            // An unreadable commission re-renders the form with the validation message; the page
            // is HTML-decoded because the Persian text may come back as entities.
            Assert.Contains("درصد پورسانت معتبر نیست", WebUtility.HtmlDecode(await (await Post(client, $"/MLMPlans/Edit/{plan.MLMPlanId}", fields)).Content.ReadAsStringAsync()));
            // The refused edit leaves the stored commission at 0.075.
            Assert.Equal(0.075, _site.Db(db => db.MLMPlans.Single(p => p.MLMPlanId == plan.MLMPlanId)).Commission.Value, 9);
            // "12" with no percent sign is still read as a percent, 0.12, and an empty end date
            // clears ToDate.
            fields["CommissionStr"] = "12";
            fields["ToDateJalali"] = "";
            await Post(client, $"/MLMPlans/Edit/{plan.MLMPlanId}", fields);
            plan = _site.Db(db => db.MLMPlans.Single(p => p.MLMPlanId == plan.MLMPlanId));
            Assert.Equal(0.12, plan.Commission.Value, 9);
            Assert.Null(plan.ToDate);
            Assert.Contains("12%", await client.GetPageAsync($"/MLMPlans/Details/{plan.MLMPlanId}"));

            await Post(client, $"/MLMPlans/Delete/{plan.MLMPlanId}", F("MLMPlanId", plan.MLMPlanId.ToString()));
            Assert.False(_site.Db(db => db.MLMPlans.Any(p => p.MLMPlanId == plan.MLMPlanId)));
        }

        [Fact]
        public async Task PercentIsValidChecksTheCommissionAgainstTheOtherPlans()
        {
            var client = await _site.SignInAsync();
            int product = NewProduct(), other = NewProduct();
            // The product already holds plans of 0.4 and 0.2, while the 0.9 plan belongs to
            // another product and must not count.
            var first = Plan(product, 1, 0.4);
            Plan(product, 2, 0.2);
            Plan(other, 1, 0.9);
            async Task<(bool ok, string msg)> Check(params string[] kv)
            {
                var res = await client.PostAsync("/MLMPlans/PercentIsValid", new FormUrlEncodedContent(F(kv)));
                var json = JsonDocument.Parse(await res.Content.ReadAsStringAsync()).RootElement;
                return (json.GetProperty("success").GetBoolean(), json.GetProperty("msg").GetString());
            }
            var p = product.ToString();
            // 0.4 plus the existing 0.6 reaches exactly 1.0 and passes; 0.45 would make 1.05 and
            // fails, with a message quoting the 40% still free.
            Assert.True((await Check("ProductId", p, "TransActionType", "1", "Commission", "0.4")).ok);
            var over = await Check("ProductId", p, "TransActionType", "1", "Commission", "0.45");
            Assert.False(over.ok);
            Assert.Contains("40%", over.msg);
            // Passing the first plan's id leaves it out of the sum: 1 - 0.2 leaves 0.8 free, so
            // 0.75 passes.
            Assert.True((await Check("ProductId", p, "TransActionType", "1", "Commission", "0.75", "id", first.ToString())).ok);
            // With TransActionType left out, even a commission of 0 is refused.
            Assert.False((await Check("ProductId", p, "Commission", "0")).ok);
        }

        [Fact]
        public async Task MlmPlanListsPlansAndIntroducerAnswersEveryCase()
        {
            var client = await _site.SignInAsync();
            var product = NewProduct();
            var planId = Plan(product, 1, 0.01);
            Assert.Contains($"<td>{planId}</td>", await client.GetPageAsync("/MLM/Plan"));

            // top introduces mid, and user has no introducer yet.
            var top = NewUser();
            var mid = NewUser(top.Id);
            var user = NewUser();
            // The user is posted by Id and the introducer by user name or email.
            async Task<string> Submit(string userId, string introducer) =>
                WebUtility.HtmlDecode(await (await Post(client, "/MLM/Introducer", F("Username", userId, "Introducer", introducer))).Content.ReadAsStringAsync());
            // Refused cases in order: an unknown introducer, the user naming themselves, mid who
            // already has an introducer, top naming mid from his own subtree, and an empty user
            // id.
            Assert.Contains("معرف یافت نشد", await Submit(user.Id, "nobody-" + Guid.NewGuid()));
            Assert.Contains("نمی تواند خود را", await Submit(user.Id, user.Name));
            Assert.Contains("یکبار معرف خود را ثبت کرده", await Submit(mid.Id, user.Name));
            Assert.Contains("در زیرمجموعه", await Submit(top.Id, mid.Name));
            Assert.Contains("این نام کاربری موجود نیست", await Submit("", mid.Name));
            // None of the refusals wrote an introducer; top's stays NULL.
            Assert.Null(_site.Sql("SELECT IntroducerUserId FROM tblUserInfo WHERE UserId = @p0", top.Id));

            // The introducer is given as mid's email in upper case and still matches, so the
            // lookup takes emails as well as names and ignores case.
            var page = await Submit(user.Id, (mid.Name + "@MLM.TEST").ToUpperInvariant());
            Assert.Contains("با موفقیت ثبت شد", page);
            // The success page shows the introducer as name followed by email in parentheses.
            Assert.Contains($"{mid.Name} ({mid.Name}@mlm.test)", page);
            Assert.Equal(mid.Id, _site.Sql("SELECT IntroducerUserId FROM tblUserInfo WHERE UserId = @p0", user.Id));
            Assert.Contains($"<td>{user.Name}</td>", await client.GetPageAsync("/MLM/Introducer"));
        }

        [Fact]
        public async Task RunMlmNowCreditsTheIntroducersAtEachLayerOnce()
        {
            var client = await _site.SignInAsync();
            var product = NewProduct();
            // Active plans pay 10% on layer 1 and 5% on layer 2.
            Plan(product, 1, 0.10);
            Plan(product, 2, 0.05);
            Plan(product, 1, 0.50, DateTime.Now.AddDays(30)); // not active yet
            var top = NewUser();
            var mid = NewUser(top.Id);
            // The chain runs buyer -> mid -> top.
            var buyer = NewUser(mid.Id);
            // Counted sales are buyer's paid 10000 and mid's paid 4000; the unpaid 20000 and the
            // 70000 on a product with no plans add nothing.
            Tx(buyer.Id, 10000, product);
            Tx(buyer.Id, 20000, product, paid: 0);
            Tx(mid.Id, 4000, product);
            Tx(buyer.Id, 70000, NewProduct());

            // The form comes from the Plan page, is posted to RunMLMNow, and must redirect to the
            // Runner page.
            var run = await client.PostFormAsync("/MLM/Plan", "/MLM/RunMLMNow", F());
            Assert.Equal("/MLM/Runner", run.Headers.Location.OriginalString);
            // mid is buyer's layer-1 introducer: 10% of 10000 is 1000; the future 50% plan or the
            // unpaid row would have raised it.
            Assert.Equal(1000, Credit(mid.Id));
            // top gets 5% of buyer's 10000 at layer 2 and 10% of mid's 4000 at layer 1.
            Assert.Equal(500 + 400, Credit(top.Id));
            // Nobody sits below buyer, so buyer earns nothing.
            Assert.Equal(0, Credit(buyer.Id));
            // MAX picks this test's run because tests in the collection do not overlap.
            var runId = (long)_site.Sql("SELECT MAX(MLMRunnerId) FROM tblMLMRunner");
            // Three gift rows for this run: one for mid, two for top.
            Assert.Equal(3, (int)_site.Sql("SELECT COUNT(*) FROM tblMLMGiftData WHERE MLMRunnerId = @p0 AND UserId IN (@p1, @p2)", runId, mid.Id, top.Id));
            var runner = await client.GetPageAsync("/MLM/Runner");
            Assert.Contains("<td>1400</td>", runner); // the layer-1 plan: 1000 + 400
            // The layer-2 plan's total is top's 500.
            Assert.Contains("<td>500</td>", runner);

            // A second run leaves both credits as they were, so each transaction pays out once.
            await client.PostFormAsync("/MLM/Plan", "/MLM/RunMLMNow", F());
            Assert.Equal(1000, Credit(mid.Id));
            Assert.Equal(900, Credit(top.Id));
        }

        [Fact]
        public async Task UserInfoListsTogglesAndEditsEmailAndPhone()
        {
            var client = await _site.SignInAsync();
            long mobile = Phone(), otherMobile = Phone(), newMobile = Phone();
            var user = NewUser(mobile: mobile);
            var other = NewUser(mobile: otherMobile);
            Assert.Contains($"<td>{user.Name}</td>", await client.GetPageAsync("/UserInfo"));

            // Joins IsActive, IsActiveCredit and CanBuyB2B as 0/1 digits, e.g. "100" means active,
            // no credit, no B2B.
            string Flags() => (string)_site.Sql("SELECT CONCAT(CAST(IsActive AS int), CAST(IsActiveCredit AS int), CAST(CanBuyB2B AS int)) FROM tblUserInfo WHERE UserInfoId = @p0", user.InfoId);
            // A plain GET of Deactivate changes nothing, so the flags keep the values the inserted
            // row started with.
            await client.GetAsync($"/UserInfo/Deactivate/{user.InfoId}");
            Assert.Equal("100", Flags());
            // Each POST flips one flag, giving "011" after these three and "100" again after the
            // opposite three.
            foreach (var action in new[] { "Deactivate", "ActivateCredit", "ActivateB2B" })
                await client.PostFormAsync("/UserInfo", $"/UserInfo/{action}/{user.InfoId}", F());
            Assert.Equal("011", Flags());
            foreach (var action in new[] { "Activate", "DeactivateCredit", "DeactivateB2B" })
                await client.PostFormAsync("/UserInfo", $"/UserInfo/{action}/{user.InfoId}", F());
            Assert.Equal("100", Flags());

            // Every edit answers with a redirect, accepted or not; any message appears on the next
            // GET of /UserInfo, which is what Edit returns.
            async Task<string> Edit(string email, long phone, string password = "")
            {
                var res = await client.PostFormAsync("/UserInfo", "/UserInfo/EditPhoneEmail",
                    F("id", user.InfoId.ToString(), "Email", email, "Phone", phone.ToString(), "b2bPassword", password));
                Assert.Equal(HttpStatusCode.Redirect, res.StatusCode);
                return await client.GetPageAsync("/UserInfo");
            }
            // Each call clashes on one field only: here the other user's email, typed in upper
            // case so the check must ignore case, next to the user's own mobile.
            Assert.Contains("این ایمیل متعلق به فرد دیگری است", await Edit(other.Name.ToUpperInvariant() + "@mlm.test", mobile));
            // Here the user's own email next to the other user's mobile.
            Assert.Contains("این شماره موبایل متعلق به فرد دیگری است", await Edit(user.Name + "@mlm.test", otherMobile));
            // The refused edits leave the mobile unchanged.
            Assert.Equal(mobile, (long)_site.Sql("SELECT Mobile FROM tblUserInfo WHERE UserInfoId = @p0", user.InfoId));

            var page = await Edit("new-" + user.Name + "@mlm.test", newMobile, "b2b-secret");
            Assert.DoesNotContain("متعلق به فرد دیگری", page);
            // NormalizedEmail follows the new address in upper case.
            Assert.Equal("NEW-" + user.Name.ToUpperInvariant() + "@MLM.TEST", _site.Sql("SELECT NormalizedEmail FROM AspNetUsers WHERE Id = @p0", user.Id));
            Assert.Equal(newMobile, (long)_site.Sql("SELECT Mobile FROM tblUserInfo WHERE UserInfoId = @p0", user.InfoId));
            // The B2B password must be stored as the lowercase hex MD5 of its UTF-8 bytes.
            var md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes("b2b-secret"))).ToLowerInvariant();
            Assert.Equal(md5, _site.Sql("SELECT B2BPassword FROM tblUserInfo WHERE UserInfoId = @p0", user.InfoId));
        }

        [Fact]
        public async Task WalletRequestCreditsCrudSendCreditAndDeleteMlmData()
        {
            var client = await _site.SignInAsync();
            // A random reference lets the new request be found by a Single() lookup.
            var reference = "R" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var fields = F("UserId", "u1", "RequestAmount", "1500", "AccountIBAN", "IR0123", "ReferenceId", reference, "Desc", "برداشت", "ResponseDate", "");
            await Post(client, "/WalletRequestCredits/Create", fields);
            var id = _site.Db(db => db.WalletRequestCredits.Single(w => w.ReferenceId == reference).WalletRequestCreditId);
            Assert.Contains(reference, await client.GetPageAsync("/WalletRequestCredits?getall=true"));
            fields["WalletRequestCreditId"] = id.ToString();
            // ResponseDate is sent as datetime-local text and must come back as the same local
            // DateTime.
            fields["ResponseDate"] = "2024-05-01T10:30";
            await Post(client, $"/WalletRequestCredits/Edit/{id}", fields);
            Assert.Equal(new DateTime(2024, 5, 1, 10, 30, 0), _site.Db(db => db.WalletRequestCredits.Single(w => w.WalletRequestCreditId == id).ResponseDate));
            Assert.Contains("IR0123", await client.GetPageAsync($"/WalletRequestCredits/Details/{id}"));
            await Post(client, $"/WalletRequestCredits/Delete/{id}", F("WalletRequestCreditId", id.ToString()));
            Assert.False(_site.Db(db => db.WalletRequestCredits.Any(w => w.WalletRequestCreditId == id)));

            // The admin is found by normalized user name.
            var admin = (string)_site.Sql("SELECT Id FROM AspNetUsers WHERE NormalizedUserName = 'ADMIN@TORSATRA.LOCAL'");
            // Makes sure the admin has a user-info row, then adds 1000 credit so the 300 transfer
            // below is covered whatever earlier tests left.
            _site.Sql("IF NOT EXISTS (SELECT 1 FROM tblUserInfo WHERE UserId = @p0) BEGIN INSERT INTO tblUserInfo (UserId) VALUES (@p0); END; UPDATE tblUserInfo SET Credit = Credit + 1000 WHERE UserId = @p0", admin);
            var before = Credit(admin);
            var to = NewUser();
            // Sends credit from the signed-in client's account to a user named by name or id.
            Task Send(string who, string amount) => client.PostFormAsync("/WalletRequestCredits", "/WalletRequestCredits/SendCreditToUser", F("toUserId", who, "amount", amount));
            await Send(to.Name, "300");
            // The recipient gets 300 and the admin row drops by 300, so the client sends as the
            // admin.
            Assert.Equal(300, Credit(to.Id));
            Assert.Equal(before - 300, Credit(admin));
            // Each must be refused: more than the remaining balance (before, with only before -
            // 300 left), a negative amount, an unknown user, and a transfer to the sender.
            foreach (var (who, amount) in new[] { (to.Id, before.ToString()), (to.Id, "-5"), ("nobody", "10"), (admin, "10") })
                await Send(who, amount);
            Assert.Equal(300, Credit(to.Id));
            Assert.Equal(before - 300, Credit(admin));

            // One runner row with no start transaction, then a gift row each for admin and to.
            var runId = (long)_site.Sql("INSERT INTO tblMLMRunner (FromTransactionId) VALUES (NULL); SELECT CAST(SCOPE_IDENTITY() AS bigint)");
            foreach (var userId in new[] { admin, to.Id })
                _site.Sql("INSERT INTO tblMLMGiftData (MLMRunnerId, MLMPlanId, TransactionId, UserId, Gift) VALUES (@p0, 0, 0, @p1, 10)", runId, userId);
            // Only the signed-in user's gift rows are deleted: admin's go, to's stays.
            Assert.Equal(HttpStatusCode.Redirect, (await client.PostFormAsync("/WalletRequestCredits", "/WalletRequestCredits/DeleteAllUserMLMCalcData", F())).StatusCode);
            Assert.Equal(0, (int)_site.Sql("SELECT COUNT(*) FROM tblMLMGiftData WHERE UserId = @p0", admin));
            Assert.Equal(1, (int)_site.Sql("SELECT COUNT(*) FROM tblMLMGiftData WHERE UserId = @p0", to.Id));
        }

        [Fact]
        public async Task UnregisterCustomersCrud()
        {
            var client = await _site.SignInAsync();
            var phone = Phone();
            // IsMan is sent as "False" text and bound as a bool.
            var fields = F("Name", "مینا", "Family", "کرمانی", "PhoneNumber", phone.ToString(), "Age", "31", "IsMan", "False");
            await Post(client, "/UnregisterCustomers/Create", fields);
            var id = _site.Db(db => db.UnregisterCustomers.Single(u => u.PhoneNumber == phone).UnregisterCustomerId);
            Assert.Contains(phone.ToString(), await client.GetPageAsync("/UnregisterCustomers"));
            fields["UnregisterCustomerId"] = id.ToString();
            fields["IsMan"] = "True";
            // An empty Age is saved as null.
            fields["Age"] = "";
            await Post(client, $"/UnregisterCustomers/Edit/{id}", fields);
            var saved = _site.Db(db => db.UnregisterCustomers.Single(u => u.UnregisterCustomerId == id));
            Assert.True(saved.IsMan);
            Assert.Null(saved.Age);
            // The details page shows the gender label for a man.
            Assert.Contains("مرد", await client.GetPageAsync($"/UnregisterCustomers/Details/{id}"));
            await Post(client, $"/UnregisterCustomers/Delete/{id}", F("UnregisterCustomerId", id.ToString()));
            Assert.False(_site.Db(db => db.UnregisterCustomers.Any(u => u.UnregisterCustomerId == id)));
        }

        private static async Task<string> Upload(HttpClient client, string fileName, byte[] content)
        {
            // The file travels in the ExcelFile field under the given name, whose extension the
            // import checks.
            var form = new MultipartFormDataContent { { new ByteArrayContent(content), "ExcelFile", fileName } };
            return WebUtility.HtmlDecode(await (await client.PostAsync("/UnregisterCustomers/FromExcel", form)).Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task FromExcelImportsCsvWithPhonesAndGendersAndRejectsOtherFiles()
        {
            var client = await _site.SignInAsync();
            // Four distinct mobiles; the registered one belongs to a signed-up user.
            long a = Phone(), b = Phone(), c = Phone(), registered = Phone();
            NewUser(mobile: registered);
            // Rows: a with "+98 ", b with "0098-" plus a quoted name holding a comma and no age, c
            // with a leading 0 and an unknown gender word, one with phone abc, a repeat of a
            // written 98{a}, and the registered number.
            var csv = "name,family,phone,age,gender\n" +
                $"رضا,رضایی,+98 {a},30,مرد\n" +
                $"\"سارا, ب\",سارایی,0098-{b},,دختر\n" +
                $"کیان,کیانی,0{c},20,نامعلوم\n" +
                "بی,شماره,abc,20,پسر\n" +
                $"تکرار,شده,98{a},40,\n" +
                $"ثبت,شده,{registered},22,زن\n";
            var page = await Upload(client, "people.csv", Encoding.UTF8.GetBytes(csv));
            // One message each for the abc phone, the repeated a, and the registered user's
            // number.
            Assert.Contains("شماره موبایل نامعتبر است", page);
            Assert.Contains("تکراری", page);
            Assert.Contains("کاربر ثبت‌نام‌شده", page);
            var rows = _site.Db(db => db.UnregisterCustomers.Where(u => u.PhoneNumber == a || u.PhoneNumber == b || u.PhoneNumber == c || u.PhoneNumber == registered).ToList());
            // Only a, b and c are stored: +98, 0098-, 0 and 98 all reduce to the same ten-digit
            // number, which is why 98{a} counts as a repeat.
            Assert.Equal(3, rows.Count);
            var ra = rows.Single(r => r.PhoneNumber == a);
            Assert.Equal(("رضا", (bool?)true, 30), (ra.Name, ra.IsMan, ra.Age.Value));
            var rb = rows.Single(r => r.PhoneNumber == b);
            // The quoted comma is dropped from the stored name and the empty age is null.
            Assert.Equal(("سارا ب", (bool?)false, (int?)null), (rb.Name, rb.IsMan, rb.Age));
            // The unknown gender word leaves IsMan null.
            Assert.Null(rows.Single(r => r.PhoneNumber == c).IsMan);

            // The same bytes under a .txt name are refused with the file-problem message.
            Assert.Contains("مشکلی در فایل وجود دارد", await Upload(client, "people.txt", Encoding.UTF8.GetBytes(csv)));
        }

        [Fact]
        public async Task FromExcelImportsXlsx()
        {
            var client = await _site.SignInAsync();
            var phone = Phone();
            // Namespace URIs for the package relationships and the SpreadsheetML parts.
            const string o = "http://schemas.openxmlformats.org/", rel = o + "officeDocument/2006/relationships", main = o + "spreadsheetml/2006/main";
            // An inline-string cell at reference r, so no shared-strings part is needed.
            string Cell(string r, string text) => $"<c r=\"{r}\" t=\"inlineStr\"><is><t>{text}</t></is></c>";
            string Rels(string type, string target) => $"<Relationships xmlns=\"{o}package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{rel}/{type}\" Target=\"{target}\"/></Relationships>";
            // Root relationships point to the workbook, the workbook lists one sheet through rId1,
            // the workbook relationships map rId1 to sheet1, and sheet1 has a header naming only
            // two columns plus one data row with numeric phone and age.
            var parts = new Dictionary<string, string>
            {
                ["_rels/.rels"] = Rels("officeDocument", "xl/workbook.xml"),
                ["xl/workbook.xml"] = $"<workbook xmlns=\"{main}\" xmlns:r=\"{rel}\"><sheets><sheet name=\"s\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                ["xl/_rels/workbook.xml.rels"] = Rels("worksheet", "worksheets/sheet1.xml"),
                ["xl/worksheets/sheet1.xml"] = $"<worksheet xmlns=\"{main}\"><sheetData><row r=\"1\">{Cell("A1", "name")}{Cell("B1", "family")}</row>" +
                    $"<row r=\"2\">{Cell("A2", "نگار")}{Cell("B2", "نوری")}<c r=\"C2\"><v>{phone}</v></c><c r=\"D2\"><v>27</v></c>{Cell("E2", "زن")}</row></sheetData></worksheet>",
            };
            using var ms = new MemoryStream();
            // leaveOpen keeps ms usable after the archive's dispose writes the central directory;
            // reading ms before that would give an incomplete zip.
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (var (name, xml) in parts)
                    using (var w = new StreamWriter(zip.CreateEntry(name).Open()))
                        w.Write(xml);

            // The upper-case .XLSX extension is accepted too.
            Assert.Contains("ثبت شد", await Upload(client, "people.XLSX", ms.ToArray()));
            var row = _site.Db(db => db.UnregisterCustomers.Single(u => u.PhoneNumber == phone));
            // Phone, age and gender in columns C to E are stored even though the header names only
            // A and B.
            Assert.Equal(("نگار", "نوری", (bool?)false, 27), (row.Name, row.Family, row.IsMan, row.Age.Value));
        }
    }
}
