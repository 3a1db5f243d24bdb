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
            if (remoteIp.ToString() != "::1")
            {
                if ((!TORSATRA.Controllers.LoggerHandlerMethod.Url(context.HttpContext.Request).ToString().ToLower().Contains("172.17.0.12")
                    && !TORSATRA.Controllers.LoggerHandlerMethod.Url(context.HttpContext.Request).ToString().ToLower().Contains("172.17.0.1"))
                    || ((!remoteIp.ToString().Contains("127.0.0.1")) && (!remoteIp.ToString().Contains("172.17.0.1"))))
                {
                    context.Result = new UnauthorizedResult();
                    return;
                }
            }

            base.OnActionExecuting(context);
        }
    }
}
