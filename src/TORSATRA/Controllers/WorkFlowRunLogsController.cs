using Microsoft.AspNetCore.Mvc;

namespace TORSATRA.Controllers
{
    /// <summary>
    /// The logger category of the workflow run log requests.
    /// </summary>
    [NonController]
    public class WorkFlowRunLogsController
    {
    }
}
