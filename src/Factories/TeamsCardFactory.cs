/*
 * Wraps exactly one attachment from the attachment factory into a Teams card, choosing it by test
 * type or by scan statistics.
 */
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Entities;
using Mddso.Common.Events.Teams;
using Jalridex.Mddso.Notifications.Handlers;
using Jalridex.Mddso.Notifications.Templates;

namespace Jalridex.Mddso.Notifications.Factories;

internal class TeamsCardFactory(ITeamsAttachmentFactory teamsAttachmentFactory) : ITeamsCardFactory
{
    public TeamsCard CreateTeamsCardForTestConnection(Teams teamsConnection, TeamsConnectionTestTypes testType, TestTeamsConnectionEvent testTeamsConnectionEvent)
        => new([teamsAttachmentFactory.CreateTestConnectionTeamsAttachment(teamsConnection, testType, testTeamsConnectionEvent)]);

    /// <summary>
    /// Zero infected files gives the clean card, which has no Jira link. Any other count gives the
    /// vulnerable card, which carries the link when one is passed.
    /// </summary>
    public TeamsCard CreateTeamsCardForScanReport(Teams teamsConnection, StatisticsSummary scanStatistics, ScanComposite scan, string jiraTicketUrl = null)
        => new([scanStatistics.InfectedFiles == 0
            ? teamsAttachmentFactory.CreateCleanScanTeamsAttachment(teamsConnection, scan)
            : teamsAttachmentFactory.CreateVulnerableScanTeamsAttachment(teamsConnection, scan, scanStatistics, jiraTicketUrl)]);

    /// <summary>
    /// Builds the same card as a scan report; no scanned file is passed on, so the card has no file
    /// path line.
    /// </summary>
    public TeamsCard CreateTeamsCardForSingleFile(Teams teamsConnection, ScanComposite scan, StatisticsSummary statistics, string jiraTicketUrl = null)
        => CreateTeamsCardForScanReport(teamsConnection, statistics, scan, jiraTicketUrl);
}
