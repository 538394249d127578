/*
 * Builds file-count summaries of total and infected files: a single file needs no query, while a
 * whole scan is counted in the database.
 */
using Jalridex.Mddso.Notifications.Handlers;
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Context;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Microsoft.EntityFrameworkCore;

namespace Jalridex.Mddso.Notifications.Factories;

internal class StatisticsSummaryFactory(MddsoDbContext context) : IStatisticsSummaryFactory
{
    /// <summary>
    /// Only the file's Infected flag matters here: the total is 1 and the infected count is 1 or 0.
    /// </summary>
    public Task<StatisticsSummary> BuildSingleFileStatistics(FileWithScanResult file, ScanComposite scanComposite, CancellationToken cancellationToken)
        => Task.FromResult(new StatisticsSummary(1, file.Infected ? 1 : 0));

    public Task<StatisticsSummary> BuildMultipleFilesStatistics(ScanComposite scanComposite, CancellationToken cancellationToken)
        => Count(context.Files.Where(file => file.ScanId == scanComposite.Id), cancellationToken);

    /// <summary>
    /// Runs two COUNT queries on the same filter, first all files and then the infected ones. For
    /// example, 10 files with 3 infected give a summary of 10 and 3. GenerateStatisticsHandler
    /// reuses this for archive children.
    /// </summary>
    internal static async Task<StatisticsSummary> Count(IQueryable<FileWithScanResult> files, CancellationToken cancellationToken)
        => new(await files.CountAsync(cancellationToken), await files.CountAsync(file => file.Infected, cancellationToken));
}
