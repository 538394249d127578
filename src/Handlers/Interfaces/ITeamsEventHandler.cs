/*
 * Declares the public contract for Teams notifications: processing a TeamsRemediation for a scan,
 * or for one file through ProcessEventForRTP, and sending an already built TeamsCard over a Teams
 * connection.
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
using Jalridex.Mddso.Notifications.Templates;
using Mddso.Common.Events.Teams;
using Mddso.Common.Models;
using Jalridex.Mddso.Security.Encryption;
using File = System.IO.File;

namespace Jalridex.Mddso.Notifications.Handlers.Interfaces;

public interface ITeamsEventHandler
{
    /// <summary>
    /// jiraTicketUrl defaults to null, so a caller without a ticket link can leave it out; it lines
    /// up with the optional jiraTicketUrl of ITeamsCardFactory.
    /// </summary>
    Task ProcessEvent(ScanComposite scan, Workflow workflow, TeamsRemediation teamsRemediation, string jiraTicketUrl = null, CancellationToken cancellationToken = default);
    Task ProcessEventForRTP(FileWithScanResult file, ScanComposite scan, Workflow workflow, TeamsRemediation teamsRemediation, string jiraTicketUrl = null, CancellationToken cancellationToken = default);
    /// <summary>
    /// It takes a finished TeamsCard, which is the type ITeamsCardFactory returns.
    /// </summary>
    Task SendTeamsCard(Teams teamsConnection, TeamsCard teamsCard, CancellationToken cancellationToken);
}
