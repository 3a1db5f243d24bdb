/*
 * Checks that a client with no sign-in, asking for the voucher status page, gets a redirect to the
 * Identity login path rather than the page itself.
 */
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace TORSATRA.Tests
{
    [Collection("site")]
    public class AccessTests
    {
        private readonly SiteFixture _site;

        public AccessTests(SiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task AnonymousAdminPageRedirectsToSignIn()
        {
            var response = await _site.NewClient().GetAsync("/VoucherStatus");
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.StartsWith("/Identity/Account/Login", response.Headers.Location.AbsolutePath);
        }
    }
}
