using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Entities;
using Mddso.Common.Events.Teams;
using Jalridex.Mddso.Notifications.Handlers;
using Jalridex.Mddso.Notifications.Templates;

namespace Jalridex.Mddso.Notifications.Factories;

/// <summary>
/// One card per message kind: connection test, whole-scan report, or a report for a single file.
/// </summary>
public interface ITeamsCardFactory
{
    /// <summary>
    /// Creates a Teams card for testing Teams connection with the provided event
    /// </summary>
    /// <param name="teamsConnection">Connection object of type <see cref="Teams"/></param>
    /// <param name="testType">Test type of Microsoft Teams test connection</param>
    /// <param name="testTeamsConnectionEvent">Event object of type <see cref="TestTeamsConnectionEvent"/></param>
    /// <returns>The created Teams card object of type <see cref="TeamsCard"/></returns>
    TeamsCard CreateTeamsCardForTestConnection(Teams teamsConnection, TeamsConnectionTestTypes testType,
        TestTeamsConnectionEvent testTeamsConnectionEvent);

    /// <summary>
    /// Create Teams card for the scan report
    /// </summary>
    /// <param name="teamsConnection">Connection object of type <see cref="Teams"/></param>
    /// <param name="scanStatistics">Scan statistics <see cref="StatisticsSummary"/></param>
    /// <param name="scan">Scan details of type <see cref="ScanComposite"/></param>
    /// <returns>Teams card with details to be inserted into Teams card of type <see cref="TeamsCard"/></returns>
    TeamsCard CreateTeamsCardForScanReport(Teams teamsConnection, StatisticsSummary scanStatistics, ScanComposite scan, string jiraTicketUrl = null);
    /// <summary>
    /// Single-file counterpart of the scan report card. The statistics come before the ticket URL
    /// here, and the ticket URL is optional and defaults to null.
    /// </summary>
    TeamsCard CreateTeamsCardForSingleFile(Teams teamsConnection, ScanComposite scan, StatisticsSummary statistics, string jiraTicketUrl = null);
}
