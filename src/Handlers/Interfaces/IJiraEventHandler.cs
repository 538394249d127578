/*
 * Declares internal processing of a JiraRemediation, either for a whole scan or for one file
 * within it, under a given workflow.
 */
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Context;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Mddso.Common.Data.Projections;
using Microsoft.EntityFrameworkCore;
using Jalridex.Mddso.Common.Jira;
using Jalridex.Mddso.MdcsCommon;
using Jalridex.Mddso.MdcsCommon.RemediationUtils;
using Jalridex.Mddso.Notifications.Factories;
using Jalridex.Mddso.Notifications.Helpers;
using Jalridex.Mddso.Notifications.Models;
using Jalridex.Mddso.Notifications.Services.Interfaces;
using Mddso.Common.Models;
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using File = System.IO.File;

namespace Jalridex.Mddso.Notifications.Handlers.Interfaces;

internal interface IJiraEventHandler
{
    Task ProcessEvent(ScanComposite scan, Workflow workflow, JiraRemediation jiraRemediation, CancellationToken cancellationToken = default);

    /// <summary>
    /// The file-level overload adds a FileWithScanResult ahead of the scan; both overloads give the
    /// cancellation token a default, so callers may omit it.
    /// </summary>
    Task ProcessEvent(FileWithScanResult file, ScanComposite scan, Workflow workflow, JiraRemediation jiraRemediation,
        CancellationToken cancellationToken = default);
}
