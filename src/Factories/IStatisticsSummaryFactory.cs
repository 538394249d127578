/*
 * Builds statistics summaries asynchronously and with cancellation, either for one file with its
 * scan result or for multiple files using only the scan composite.
 */
namespace Jalridex.Mddso.Notifications.Factories;

using Jalridex.Mddso.Notifications.Handlers;

using global::Mddso.Common.Data.Composites.ScanCompositeBase;
using global::Mddso.Common.Data.Entities.ExtendedEntities;

internal interface IStatisticsSummaryFactory
{
    Task<StatisticsSummary> BuildSingleFileStatistics(
        FileWithScanResult file, ScanComposite scanComposite, CancellationToken cancellationToken);

    Task<StatisticsSummary> BuildMultipleFilesStatistics(ScanComposite scanComposite,
        CancellationToken cancellationToken);
}
