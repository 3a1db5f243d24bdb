/*
 * Action filter that lets a request through only from the IPv6 loopback, or when both the
 * request's host name and the caller's address match fixed addresses; otherwise the action is
 * replaced with 401 Unauthorized.
 */
using TORSATRA.Controllers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Net;

namespace TORSATRA.Extensions
{
    public class RestrictToLocalhostAttribute : ActionFilterAttribute
    {
        public RestrictToLocalhostAttribute()
        {
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var logger = context.HttpContext.RequestServices.GetService<ILogger<WorkFlowRunLogsController>>();
            IPAddress remoteIp = context.HttpContext.Connection.RemoteIpAddress;
            // A caller on the IPv6 loopback passes with no host check at all.
            if (remoteIp.ToString() != "::1")
            {
                // Whole addresses are compared, so 172.17.0.12 is not taken for 172.17.0.1 nor a
                // path or query holding an address for the host.
                string host = context.HttpContext.Request.Host.Host;
                string remote = (remoteIp.IsIPv4MappedToIPv6 ? remoteIp.MapToIPv4() : remoteIp).ToString();
                // Both tests must pass, so a Host of localhost is refused even from 127.0.0.1.
                if ((host != "172.17.0.12" && host != "172.17.0.1")
                    || (remote != "127.0.0.1" && remote != "172.17.0.1"))
                {
                    // Setting Result short-circuits the action, and the return skips the base
                    // call.
                    context.Result = new UnauthorizedResult();
                    return;
                }
            }

            base.OnActionExecuting(context);
        }
    }
}
