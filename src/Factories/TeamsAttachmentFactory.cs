/*
 * Builds the Microsoft Teams attachments for connection tests and scan results as Adaptive Card
 * 1.4 objects. Each public method composes text lines and hands them to AdaptiveCard. AdaptiveCard
 * turns every line into a wrapping text block and adds a Jira link button only when a URL is
 * given.
 */
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Mddso.Common.Events.Teams;
using Jalridex.Mddso.Notifications.Handlers;
using Jalridex.Mddso.Notifications.Templates;

namespace Jalridex.Mddso.Notifications.Factories;

internal class TeamsAttachmentFactory : ITeamsAttachmentFactory
{
    public TeamsAttachment CreateTestConnectionTeamsAttachment(Teams teamsConnection, TeamsConnectionTestTypes testType, TestTeamsConnectionEvent testTeamsConnectionEvent)
        => AdaptiveCard([$"Test of the Teams connection {teamsConnection.Name} ({testType}): the connection works."]);

    public TeamsAttachment CreateCleanScanTeamsAttachment(Teams teamsConnection, ScanComposite scan)
        => AdaptiveCard([$"Scan {scan.AdditionalProperties?.ScanName} is clean."]);

    public TeamsAttachment CreateVulnerableScanTeamsAttachment(Teams teamsConnection, ScanComposite scan, StatisticsSummary stats,
        string jiraTicketUrl = null, FileWithScanResult scannedFile = null)
    {
        // The headline uses the summary counts, for example "Scan Weekly found 3 infected of 10
        // files."; a null AdditionalProperties leaves the scan name blank. The file path line is
        // added only when a scanned file is passed.
        List<string> lines = [$"Scan {scan.AdditionalProperties?.ScanName} found {stats.InfectedFiles} infected of {stats.TotalFiles} files."];
        if (scannedFile != null)
            lines.Add($"File: {scannedFile.Path}");
        return AdaptiveCard(lines, jiraTicketUrl);
    }

    private static TeamsAttachment AdaptiveCard(List<string> lines, string jiraTicketUrl = null) => new(new
    {
        type = "AdaptiveCard",
        version = "1.4",
        body = lines.Select(text => new { type = "TextBlock", text, wrap = true }),
        actions = jiraTicketUrl == null ? [] : new[] { new { type = "Action.OpenUrl", title = "Open the Jira ticket", url = jiraTicketUrl } }
    });
}
