/*
 * Stores file statistics as JSON, on the scan row for a whole scan and on an archive file for its
 * direct children found by ParentId.
 */
using System.Text.Json;
using Jalridex.Mddso.Notifications.Factories;
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Context;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Mddso.Common.Data.Projections;

namespace Jalridex.Mddso.Notifications.Handlers;

internal class GenerateStatisticsHandler(MddsoDbContext context, IStatisticsSummaryFactory statisticsSummaryFactory) : IGenerateStatisticsHandler
{
    public async Task CalculateStatistics(ScanCompositeProjectionSql scan, Workflow workflow, CancellationToken cancellationToken)
    {
        // Only the projection's Id is used: the scan is loaded or taken from the context's tracked
        // entities, and its Statistics are replaced before saving.
        var stored = await context.Scans.FindAsync([scan.Id], cancellationToken);
        stored.Statistics = JsonSerializer.Serialize(await statisticsSummaryFactory.BuildMultipleFilesStatistics(stored, cancellationToken));
        await context.SaveChangesAsync(cancellationToken);
    }

    public async Task CalculateStatistics(ArchiveFileWithScanResult file, ScanComposite scan, Workflow workflow, CancellationToken cancellationToken)
    {
        // The summary is written onto the passed file, so the save stores it only when that file
        // is tracked by this context.
        file.Statistics = JsonSerializer.Serialize(await StatisticsSummaryFactory.Count(context.Files.Where(inner => inner.ParentId == file.Id), cancellationToken));
        await context.SaveChangesAsync(cancellationToken);
    }
}
