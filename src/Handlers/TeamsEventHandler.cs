/*
 * Posts Teams cards for a whole scan or a single file. Both entry points load the Teams connection
 * named by the remediation, build statistics, have the card factory render a card, and post it
 * through SendTeamsCard.
 */
using System.Net.Http.Json;
using Jalridex.Mddso.Notifications.Factories;
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using Jalridex.Mddso.Notifications.Templates;
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Context;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;

namespace Jalridex.Mddso.Notifications.Handlers;

internal class TeamsEventHandler(MddsoDbContext context, ITeamsCardFactory teamsCardFactory, IStatisticsSummaryFactory statisticsSummaryFactory,
    HttpClient httpClient) : ITeamsEventHandler
{
    /// <summary>
    /// Scan cards use statistics across all files of the scan.
    /// </summary>
    public async Task ProcessEvent(ScanComposite scan, Workflow workflow, TeamsRemediation teamsRemediation, string jiraTicketUrl = null,
        CancellationToken cancellationToken = default)
    {
        var teams = await context.Teams.FindAsync([teamsRemediation.TeamsId], cancellationToken);
        var statistics = await statisticsSummaryFactory.BuildMultipleFilesStatistics(scan, cancellationToken);
        await SendTeamsCard(teams, teamsCardFactory.CreateTeamsCardForScanReport(teams, statistics, scan, jiraTicketUrl), cancellationToken);
    }

    /// <summary>
    /// Single-file cards use statistics for just this file within its scan.
    /// </summary>
    public async Task ProcessEventForRTP(FileWithScanResult file, ScanComposite scan, Workflow workflow, TeamsRemediation teamsRemediation,
        string jiraTicketUrl = null, CancellationToken cancellationToken = default)
    {
        var teams = await context.Teams.FindAsync([teamsRemediation.TeamsId], cancellationToken);
        var statistics = await statisticsSummaryFactory.BuildSingleFileStatistics(file, scan, cancellationToken);
        await SendTeamsCard(teams, teamsCardFactory.CreateTeamsCardForSingleFile(teams, scan, statistics, jiraTicketUrl), cancellationToken);
    }

    /// <summary>
    /// The card is posted as JSON to the connection's webhook URL; a non-success status throws, so
    /// callers see the failure rather than a silent drop.
    /// </summary>
    public async Task SendTeamsCard(Teams teamsConnection, TeamsCard teamsCard, CancellationToken cancellationToken)
        => (await httpClient.PostAsJsonAsync(teamsConnection.WebhookUrl, teamsCard, cancellationToken)).EnsureSuccessStatusCode();
}
