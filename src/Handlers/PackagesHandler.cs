/*
 * Computes statistics for a scan's archive files and requests deletion of infected ones when the
 * workflow enables package delete. ProcessPackages loads the scan's archives and feeds each to
 * ProcessPackage in sequence.
 */
using Jalridex.Mddso.Notifications.EventBus;
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Context;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Microsoft.EntityFrameworkCore;

namespace Jalridex.Mddso.Notifications.Handlers;

internal class PackagesHandler(MddsoDbContext context, IGenerateStatisticsHandler generateStatisticsHandler, IEventBusService eventBus) : IPackagesHandler
{
    /// <summary>
    /// Archives are handled one at a time; an exception stops the rest.
    /// </summary>
    public async Task ProcessPackages(ScanComposite scan, CancellationToken cancellationToken)
    {
        foreach (var archive in await context.Archives.Where(archive => archive.ScanId == scan.Id).ToListAsync(cancellationToken))
            await ProcessPackage(archive, scan, cancellationToken);
    }

    public async Task ProcessPackage(FileWithScanResult file, ScanComposite scan, CancellationToken cancellationToken)
    {
        var workflow = await context.Workflows.FindAsync([scan.WorkflowId], cancellationToken);
        // The cast throws if the file is not an archive, and statistics are recorded before the
        // delete check.
        await generateStatisticsHandler.CalculateStatistics((ArchiveFileWithScanResult)file, scan, workflow, cancellationToken);
        // Deletion needs both the workflow flag and an infected file.
        if (workflow.PackageDelete && file.Infected)
            await eventBus.PublishRequestDeleteFileRemediationEvent(new() { ScanId = scan.Id, FileId = file.Id }, scan.ProtocolType, cancellationToken);
    }
}
