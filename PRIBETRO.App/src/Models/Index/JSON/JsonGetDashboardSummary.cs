/*
 * Response wrapping one DashboardModel on top of JsonBase.
 */
using PRIBETRO.App.Code;

namespace PRIBETRO.App.Models.Index.JSON
{
    public class JsonGetDashboardSummary : JsonBase
    {
        public DashboardModel Dashboard { get; set; }
    }
}
