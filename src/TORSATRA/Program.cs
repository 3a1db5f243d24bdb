/*
 * Configures and starts the web site: both EF Core contexts on one SQL Server connection string,
 * Identity with roles, MVC, Razor Pages, sessions, caches and a SignalR hub. After the build it
 * gives the connection string to DataAccess and the HTTP context accessor to SharedLogic, then
 * maps routes. A request with no controller or action goes to VoucherStatus/Index.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.UI.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using TORSATRA.Controllers;
using TORSATRA.Data;
using TORSATRA.Hubs;
using TORSATRA.Models;
using TORSATRA.Services;

// Excel 97-2003 (.xls) files need the legacy code pages.
Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

var builder = WebApplication.CreateBuilder(args);
var connectionString = builder.Configuration.GetConnectionString("TORSATRADbContext");

builder.Services.AddDbContext<TORSATRADbContext>(options => options.UseSqlServer(connectionString));
// Identity's tables are stored through this second context, in the same database as the business
// data.
builder.Services.AddDbContext<ApplicationDbContext>(options => options.UseSqlServer(connectionString));
builder.Services.AddDefaultIdentity<ApplicationUser>(options => options.SignIn.RequireConfirmedAccount = false)
    .AddRoles<IdentityRole>()
    .AddEntityFrameworkStores<ApplicationDbContext>();
builder.Services.AddTransient<IEmailSender, EmailSender>();

builder.Services.AddControllersWithViews();
builder.Services.AddRazorPages();
// Persian text is written as it is, not as character references.
builder.Services.AddWebEncoders(options => options.TextEncoderSettings = new TextEncoderSettings(UnicodeRanges.All));
builder.Services.AddDistributedMemoryCache();
builder.Services.AddSession();
builder.Services.AddMemoryCache();
builder.Services.AddHttpContextAccessor();
builder.Services.AddSignalR();
// A single list instance lives for the whole app, so every consumer sees the same set of online
// connections.
builder.Services.AddSingleton(new List<OnlineUserDto>());
builder.Services.AddSingleton<IMoreThanOnTimeCallChecker, MoreThanOnTimeCallChecker>();

var app = builder.Build();

// DataAccess opens its own connections with this string; some controllers never set it.
DataAccess.ConnectionString = connectionString;
SharedLogic.Configure(app.Services.GetRequiredService<IHttpContextAccessor>());

app.UseStaticFiles();
app.UseRouting();
// Authentication runs before authorization so that User is set when role checks read it.
app.UseAuthentication();
app.UseAuthorization();
app.UseSession();

app.MapControllerRoute(name: "default", pattern: "{controller=VoucherStatus}/{action=Index}/{id?}");
app.MapRazorPages();
app.MapHub<StoreHub>("/StoreHub");

app.Run();

public partial class Program
{
}
