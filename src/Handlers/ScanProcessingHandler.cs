/*
 * Maps incoming bus events to NotificationOperator calls: each handler loads the scan or file
 * named by the event id and passes it on.
 */
using Jalridex.Mddso.Notifications.EventBus.Claims;
using Jalridex.Mddso.Notifications.EventBus.Models;
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using Mddso.Common.Data.Context;

namespace Jalridex.Mddso.Notifications.Handlers;

internal class ScanProcessingHandler(MddsoDbContext context, INotificationOperator notificationOperator) : IScanProcessingHandler
{
    /// <summary>
    /// The tenant id comes from the event's headers; the indexer throws if that claim header is
    /// missing.
    /// </summary>
    public async Task HandleReportGenerated(ReportGeneratedEvent reportGeneratedEvent, CancellationToken cancellationToken)
        => await notificationOperator.ProcessScan(await context.Scans.FindAsync([reportGeneratedEvent.ScanId], cancellationToken),
            reportGeneratedEvent.MimeHeaders[ClaimNames.TenantId], cancellationToken);

    public async Task HandleObjectPostProcessed(ObjectPostProcessedEvent postProcessedEvent, CancellationToken cancellationToken)
    {
        var file = await context.Files.FindAsync([postProcessedEvent.ObjectId], cancellationToken);
        // The file is loaded first because its ScanId locates the owning scan.
        await notificationOperator.ProcessFile(file, await context.Scans.FindAsync([file.ScanId], cancellationToken), cancellationToken);
    }

    public async Task HandleScanReadyForExternalProcessing(ScanReadyForExternalProcessingEvent scanReadyEvent, CancellationToken cancellationToken)
        => await notificationOperator.ProcessPackages(await context.Scans.FindAsync([scanReadyEvent.ScanId], cancellationToken), cancellationToken);
}
