/*
 * Declares the internal operator that groups notification work: processing packages, scans and
 * files, filling a file reuse cache for a scan, running each remediation kind (email, copy, soft
 * delete, Jira, Teams, package delete, cross-domain transfer) and calculating statistics. Most
 * remediation kinds come as a scan-level overload plus a file-level overload that adds a
 * FileWithScanResult before the scan.
 */
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Mddso.Common.Data.Projections;
using Mddso.Common.Models;
using Jalridex.Mddso.Notifications.Models;
using jalridex.mdss.eventbus.common;

namespace Jalridex.Mddso.Notifications.Handlers.Interfaces;

internal interface INotificationOperator
{
    Task ProcessPackages(ScanComposite scan, CancellationToken cancellationToken);
    Task ProcessPackage(FileWithScanResult file, ScanComposite scan, CancellationToken cancellationToken);
    /// <summary>
    /// ProcessScan is the only member that takes a tenantId string, and
    /// PopulateFileReuseCacheForScan takes just a scan id rather than a ScanComposite.
    /// </summary>
    Task ProcessScan(ScanComposite scan, string tenantId, CancellationToken cancellationToken);
    Task ProcessFile(FileWithScanResult file, ScanComposite scan, CancellationToken cancellationToken);
    Task PopulateFileReuseCacheForScan(string scanId, CancellationToken cancellationToken);
    /// <summary>
    /// Email remediation takes an EventBusInternalMessage instead of a scan, the same message type
    /// that IEmailDetailsFactory and IEventHandlerService consume.
    /// </summary>
    Task HandleEmailRemediation(Workflow workflow, EventBusInternalMessage eventBusEvent, CancellationToken cancellationToken);
    /// <summary>
    /// Copy, soft delete and package delete remediations also take a ProtocolType in both their
    /// overloads.
    /// </summary>
    Task HandleCopyRemediation(Workflow workflow, ScanComposite scan, ProtocolType protocolType, CancellationToken cancellationToken);
    Task HandleCopyRemediation(Workflow workflow, FileWithScanResult file, ScanComposite scan, ProtocolType protocolType, CancellationToken cancellationToken);
    Task HandleSoftDeleteRemediation(Workflow workflow, ScanComposite scan, ProtocolType protocolType, CancellationToken cancellationToken);
    Task HandleSoftDeleteRemediation(Workflow workflow, FileWithScanResult file, ScanComposite scan, ProtocolType protocolType, CancellationToken cancellationToken);
    Task HandleJiraRemediation(Workflow workflow, ScanComposite scan, CancellationToken cancellationToken);
    Task HandleJiraRemediation(Workflow workflow, FileWithScanResult file, ScanComposite scan, CancellationToken cancellationToken);
    Task HandleTeamsRemediation(Workflow workflow, ScanComposite scan, CancellationToken cancellationToken);
    /// <summary>
    /// Teams has no plain file-level overload; its file-level variant is the separately named
    /// HandleTeamsRemediationForRTP.
    /// </summary>
    Task HandleTeamsRemediationForRTP(Workflow workflow, FileWithScanResult file, ScanComposite scan, CancellationToken cancellationToken);
    Task HandlePackageDeleteRemediation(Workflow workflow, ScanComposite scan, ProtocolType protocolType, CancellationToken cancellationToken);

    Task HandlePackageDeleteRemediation(Workflow workflow, FileWithScanResult file, ScanComposite scan,
        ProtocolType protocolType, CancellationToken cancellationToken);
    /// <summary>
    /// Cross-domain transfer exists only at scan level.
    /// </summary>
    Task HandleCrossDomainTransferRemediation(Workflow workflow, ScanComposite scan, CancellationToken cancellationToken);
    /// <summary>
    /// Call GenerateStatisticsHandler -> CalculateStatistics for Scan Level
    /// </summary>
    Task CalculateStatistics(ScanCompositeProjectionSql scan, Workflow workflow, CancellationToken cancellationToken);

    /// <summary>
    /// Call GenerateStatisticsHandler -> CalculateStatistics for File Level
    /// </summary>
    Task CalculateStatistics(ArchiveFileWithScanResult file, ScanComposite scan, Workflow workflow, CancellationToken cancellationToken);
}
