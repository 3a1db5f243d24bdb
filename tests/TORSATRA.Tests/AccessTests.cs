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

        [Fact]
        public async Task WrongPasswordIsRefused()
        {
            var response = await _site.NewClient().PostFormAsync("/Identity/Account/Login", "/Identity/Account/Login", new System.Collections.Generic.Dictionary<string, string>
            {
                ["Input.Email"] = SiteFixture.AdminUser,
                ["Input.Password"] = "wrong-password",
            });
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("Invalid login attempt", await response.Content.ReadAsStringAsync());
        }
    }
}
