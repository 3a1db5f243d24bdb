using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;

namespace TORSATRA.Controllers
{
    /// <summary>
    /// Helpers for logging requests.
    /// </summary>
    public static class LoggerHandlerMethod
    {
        /// <summary>
        /// The full URL of the request, host included.
        /// </summary>
        public static string Url(HttpRequest request)
        {
            return request.GetDisplayUrl();
        }
    }

    /// <summary>
    /// The logger category of the workflow run log requests.
    /// </summary>
    [NonController]
    public class WorkFlowRunLogsController
    {
    }
}
