/*
 * Drives the voucher status admin pages through a signed-in client. Two statuses are created by
 * form posts and found in the database by their shared title suffix. They are then listed, one is
 * edited and the other deleted, and each post must answer with a redirect.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace TORSATRA.Tests
{
    [Collection("site")]
    public class VoucherStatusTests
    {
        private readonly SiteFixture _site;

        public VoucherStatusTests(SiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task AdminCreatesListsEditsAndDeletesVoucherStatuses()
        {
            var client = await _site.SignInAsync();
            foreach (var title in new[] { "فعال-آزمون", "باطل-آزمون" })
            {
                var created = await client.PostFormAsync("/VoucherStatus/Create", "/VoucherStatus/Create", new Dictionary<string, string> { ["Title"] = title });
                Assert.Equal(HttpStatusCode.Redirect, created.StatusCode);
            }
            // Ordering by id makes ids[0] the first title created and ids[1] the second. The count
            // of 2 needs no other rows ending in the same suffix.
            var ids = _site.Db(db => db.VoucherStatuses.Where(v => v.Title.EndsWith("-آزمون")).OrderBy(v => v.VoucherStatusId).Select(v => v.VoucherStatusId).ToList());
            Assert.Equal(2, ids.Count);

            var list = await client.GetStringAsync("/VoucherStatus?getall=true");
            // The second status created must appear before the first, since the list shows the
            // newest first.
            var (newer, older) = (list.IndexOf("باطل-آزمون"), list.IndexOf("فعال-آزمون"));
            Assert.True(newer >= 0 && newer < older, "newest first");

            var edited = await client.PostFormAsync($"/VoucherStatus/Edit/{ids[0]}", $"/VoucherStatus/Edit/{ids[0]}",
                new Dictionary<string, string> { ["VoucherStatusId"] = ids[0].ToString(), ["Title"] = "ویرایش-آزمون" });
            Assert.Equal(HttpStatusCode.Redirect, edited.StatusCode);
            Assert.Contains("ویرایش-آزمون", await client.GetStringAsync($"/VoucherStatus/Details/{ids[0]}"));

            var deleted = await client.PostFormAsync($"/VoucherStatus/Delete/{ids[1]}", $"/VoucherStatus/Delete/{ids[1]}",
                new Dictionary<string, string> { ["VoucherStatusId"] = ids[1].ToString() });
            Assert.Equal(HttpStatusCode.Redirect, deleted.StatusCode);
            // Checked in the database, since a redirect alone does not show that the row is gone.
            Assert.False(_site.Db(db => db.VoucherStatuses.Any(v => v.VoucherStatusId == ids[1])));
        }
    }
}
