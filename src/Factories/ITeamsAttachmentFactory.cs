/*
 * Declares how TeamsAttachment values are built for a connection test, a clean scan and a
 * vulnerable scan; each method takes the Teams connection as its first argument.
 */
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Mddso.Common.Events.Teams;
using Microsoft.Extensions.Options;
using Jalridex.Mddso.Notifications.Handlers;
using Jalridex.Mddso.Notifications.Templates;

namespace Jalridex.Mddso.Notifications.Factories
{
    internal interface ITeamsAttachmentFactory
    {
        TeamsAttachment CreateTestConnectionTeamsAttachment(
            Teams teamsConnection,
            TeamsConnectionTestTypes testType,
            TestTeamsConnectionEvent testTeamsConnectionEvent
        );

        TeamsAttachment CreateCleanScanTeamsAttachment(Teams teamsConnection, ScanComposite scan);
        /// <summary>
        /// Only the vulnerable case takes a StatisticsSummary, and its jiraTicketUrl and
        /// scannedFile default to null, so callers may leave them out.
        /// </summary>
        TeamsAttachment CreateVulnerableScanTeamsAttachment(Teams teamsConnection, ScanComposite scan, StatisticsSummary stats,
            string jiraTicketUrl = null, FileWithScanResult scannedFile = null);
    }
}
