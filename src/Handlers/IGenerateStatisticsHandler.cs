/*
 * Declares two overloads of CalculateStatistics that return a plain Task with no result, so
 * callers can only await their completion.
 */
using System.Text.Json;
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Context;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Mddso.Common.Data.Projections;
using Microsoft.EntityFrameworkCore;
using Jalridex.Mddso.MdcsCommon;
using Jalridex.Mddso.MdcsCommon.RemediationUtils;
using Jalridex.Mddso.Notifications.Models;

namespace Jalridex.Mddso.Notifications.Handlers;

/// <summary>
/// The scan-level overload takes a SQL projection of the scan, while the file-level one takes an
/// archive file plus the full ScanComposite; both also take the Workflow.
/// </summary>
public interface IGenerateStatisticsHandler
{
    /// <summary>
    /// Calculate statistics for Scan Level
    /// </summary>
    Task CalculateStatistics(ScanCompositeProjectionSql scan, Workflow workflow, CancellationToken cancellationToken);

    /// <summary>
    /// Calculate statistics for File Level
    /// </summary>
    Task CalculateStatistics(ArchiveFileWithScanResult file, ScanComposite scan, Workflow workflow, CancellationToken cancellationToken);
}
