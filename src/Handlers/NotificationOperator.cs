/*
 * Turns a finished scan, or one post-processed file, into the remediations its workflow enables:
 * email, Jira, Teams, copy, soft delete, package delete and, for whole scans only, cross-domain
 * transfer and statistics. ProcessScan and ProcessFile load the workflow, then run each enabled
 * action in a fixed order, awaiting each in turn, so an exception in one step stops every later
 * step. Most actions forward to an injected handler or publish a request on the event bus, tagged
 * with the scan's protocol type. A static hash-to-scan cache, filled by
 * PopulateFileReuseCacheForScan, is shared by every instance and lets ProcessFile skip files
 * already covered by their own scan.
 */
using System.Collections.Concurrent;
using Jalridex.Mddso.Notifications.EventBus;
using Jalridex.Mddso.Notifications.EventBus.Constants;
using Jalridex.Mddso.Notifications.EventBus.Models;
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using Jalridex.Mddso.Notifications.Models;
using jalridex.mdss.eventbus.common;
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Context;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Mddso.Common.Data.Projections;
using Mddso.Common.Events.MdssRemediations;
using Mddso.Common.Models;
using Microsoft.EntityFrameworkCore;

namespace Jalridex.Mddso.Notifications.Handlers;

/// <summary>
/// Registered as scoped, so each message gets its own instance and DbContext, while FileReuseCache
/// outlives them all.
/// </summary>
internal class NotificationOperator(MddsoDbContext context, IEventBusService eventBus, INotificationEventsHandler notificationEventsHandler,
    IJiraEventHandler jiraEventHandler, ITeamsEventHandler teamsEventHandler, IPackagesHandler packagesHandler,
    ICrossDomainRemediationHandler crossDomainRemediationHandler, IGenerateStatisticsHandler generateStatisticsHandler) : INotificationOperator
{
    /// <summary>
    /// Content hash of each file of a completed scan, to the id of that scan.
    /// </summary>
    private static readonly ConcurrentDictionary<string, string> FileReuseCache = new();

    /// <summary>
    /// Package work lives in PackagesHandler; these two members only forward to it.
    /// </summary>
    public Task ProcessPackages(ScanComposite scan, CancellationToken cancellationToken) => packagesHandler.ProcessPackages(scan, cancellationToken);

    public Task ProcessPackage(FileWithScanResult file, ScanComposite scan, CancellationToken cancellationToken)
        => packagesHandler.ProcessPackage(file, scan, cancellationToken);

    /// <summary>
    /// SingleAsync throws unless exactly one workflow matches both the scan's workflow id and the
    /// tenant, so a scan from another tenant never reaches any remediation.
    /// </summary>
    public async Task ProcessScan(ScanComposite scan, string tenantId, CancellationToken cancellationToken)
    {
        var workflow = await context.Workflows.SingleAsync(workflow => workflow.Id == scan.WorkflowId && workflow.TenantId == tenantId, cancellationToken);
        if (workflow.EmailRecipients != null)
            await HandleEmailRemediation(workflow, new ReportGeneratedEvent { ScanId = scan.Id, MimeHeaders = MimeHeadersOf(scan) }, cancellationToken);
        if (workflow.JiraRemediation != null)
            await HandleJiraRemediation(workflow, scan, cancellationToken);
        if (workflow.TeamsRemediation != null)
            await HandleTeamsRemediation(workflow, scan, cancellationToken);
        if (workflow.CopyDestination != null)
            await HandleCopyRemediation(workflow, scan, scan.ProtocolType, cancellationToken);
        if (workflow.SoftDelete)
            await HandleSoftDeleteRemediation(workflow, scan, scan.ProtocolType, cancellationToken);
        if (workflow.PackageDelete)
            await HandlePackageDeleteRemediation(workflow, scan, scan.ProtocolType, cancellationToken);
        if (workflow.CrossDomainTarget != null)
            await HandleCrossDomainTransferRemediation(workflow, scan, cancellationToken);
        // Statistics run last and unconditionally, even when the workflow enables no remediation.
        await CalculateStatistics(scan, workflow, cancellationToken);
    }

    public async Task ProcessFile(FileWithScanResult file, ScanComposite scan, CancellationToken cancellationToken)
    {
        // Skips a file whose hash was recorded for this same scan. Example: the cache holds "h" to
        // "s1"; a file of scan s1 with hash "h" returns here, while the same hash in scan s2
        // continues.
        if (FileReuseCache.TryGetValue(file.Hash, out var scanId) && scanId == scan.Id)
            return;
        // Unlike ProcessScan, the workflow is found by key alone, with no tenant filter.
        var workflow = await context.Workflows.FindAsync([scan.WorkflowId], cancellationToken);
        if (workflow.EmailRecipients != null)
            await HandleEmailRemediation(workflow, new ObjectPostProcessedEvent { ObjectId = file.Id, MimeHeaders = MimeHeadersOf(scan, file) }, cancellationToken);
        if (workflow.JiraRemediation != null)
            await HandleJiraRemediation(workflow, file, scan, cancellationToken);
        // The per-file Teams card uses the file's own Jira ticket link.
        if (workflow.TeamsRemediation != null)
            await HandleTeamsRemediationForRTP(workflow, file, scan, cancellationToken);
        if (workflow.CopyDestination != null)
            await HandleCopyRemediation(workflow, file, scan, scan.ProtocolType, cancellationToken);
        if (workflow.SoftDelete)
            await HandleSoftDeleteRemediation(workflow, file, scan, scan.ProtocolType, cancellationToken);
        // Per file, package delete acts only on infected archives; cross-domain transfer and
        // statistics are not run per file.
        if (workflow.PackageDelete)
            await HandlePackageDeleteRemediation(workflow, file, scan, scan.ProtocolType, cancellationToken);
    }

    /// <summary>
    /// Loads every file hash of the scan and maps it to that scan id, overwriting any earlier scan
    /// for the same hash. Entries are never removed, so the cache grows with each scan populated.
    /// </summary>
    public async Task PopulateFileReuseCacheForScan(string scanId, CancellationToken cancellationToken)
    {
        foreach (var hash in await context.Files.Where(file => file.ScanId == scanId).Select(file => file.Hash).ToListAsync(cancellationToken))
            FileReuseCache[hash] = scanId;
    }

    /// <summary>
    /// Writes the recipients into the caller's own header dictionary. Any event that is not a
    /// ReportGeneratedEvent is sent as an ObjectPostProcessedEvent email.
    /// </summary>
    public Task HandleEmailRemediation(Workflow workflow, EventBusInternalMessage eventBusEvent, CancellationToken cancellationToken)
    {
        eventBusEvent.MimeHeaders[MimeHeaders.To] = workflow.EmailRecipients;
        var emailType = eventBusEvent is ReportGeneratedEvent ? EmailNotificationType.ReportGenerated : EmailNotificationType.ObjectPostProcessedEvent;
        return notificationEventsHandler.ProcessEvent(eventBusEvent, emailType, cancellationToken);
    }

    /// <summary>
    /// The scan-wide copy request names only the scan and destination; the per-file overload below
    /// adds the file id.
    /// </summary>
    public Task HandleCopyRemediation(Workflow workflow, ScanComposite scan, ProtocolType protocolType, CancellationToken cancellationToken)
        => eventBus.PublishRequestCopyFilesRemediationEvent(new() { ScanId = scan.Id, Destination = workflow.CopyDestination }, protocolType, cancellationToken);

    public Task HandleCopyRemediation(Workflow workflow, FileWithScanResult file, ScanComposite scan, ProtocolType protocolType, CancellationToken cancellationToken)
        => eventBus.PublishRequestCopyFileRemediationEvent(new() { ScanId = scan.Id, FileId = file.Id, Destination = workflow.CopyDestination }, protocolType,
            cancellationToken);

    /// <summary>
    /// The scan-wide delete request carries only the scan id, while the per-file request below also
    /// sets SoftDelete to true.
    /// </summary>
    public Task HandleSoftDeleteRemediation(Workflow workflow, ScanComposite scan, ProtocolType protocolType, CancellationToken cancellationToken)
        => eventBus.PublishRequestDeleteFilesRemediationEvent(new() { ScanId = scan.Id }, protocolType, cancellationToken);

    public Task HandleSoftDeleteRemediation(Workflow workflow, FileWithScanResult file, ScanComposite scan, ProtocolType protocolType, CancellationToken cancellationToken)
        => eventBus.PublishRequestDeleteFileRemediationEvent(new() { ScanId = scan.Id, FileId = file.Id, SoftDelete = true }, protocolType, cancellationToken);

    public Task HandleJiraRemediation(Workflow workflow, ScanComposite scan, CancellationToken cancellationToken)
        => jiraEventHandler.ProcessEvent(scan, workflow, workflow.JiraRemediation, cancellationToken);

    public Task HandleJiraRemediation(Workflow workflow, FileWithScanResult file, ScanComposite scan, CancellationToken cancellationToken)
        => jiraEventHandler.ProcessEvent(file, scan, workflow, workflow.JiraRemediation, cancellationToken);

    /// <summary>
    /// The scan card takes the scan's Jira ticket link.
    /// </summary>
    public Task HandleTeamsRemediation(Workflow workflow, ScanComposite scan, CancellationToken cancellationToken)
        => teamsEventHandler.ProcessEvent(scan, workflow, workflow.TeamsRemediation, scan.JiraTicketUrl, cancellationToken);

    public Task HandleTeamsRemediationForRTP(Workflow workflow, FileWithScanResult file, ScanComposite scan, CancellationToken cancellationToken)
        => teamsEventHandler.ProcessEventForRTP(file, scan, workflow, workflow.TeamsRemediation, file.JiraTicketUrl, cancellationToken);

    /// <summary>
    /// Loads every archive of the scan and runs the per-file check on each, one after another.
    /// </summary>
    public async Task HandlePackageDeleteRemediation(Workflow workflow, ScanComposite scan, ProtocolType protocolType, CancellationToken cancellationToken)
    {
        foreach (var archive in await context.Archives.Where(archive => archive.ScanId == scan.Id).ToListAsync(cancellationToken))
            await HandlePackageDeleteRemediation(workflow, archive, scan, protocolType, cancellationToken);
    }

    public async Task HandlePackageDeleteRemediation(Workflow workflow, FileWithScanResult file, ScanComposite scan, ProtocolType protocolType,
        CancellationToken cancellationToken)
    {
        // The pattern matches only ArchiveFileWithScanResult instances with Infected true, so
        // plain files and clean archives publish nothing.
        if (file is ArchiveFileWithScanResult { Infected: true })
            await eventBus.PublishRequestDeleteFileRemediationEvent(new() { ScanId = scan.Id, FileId = file.Id }, protocolType, cancellationToken);
    }

    public Task HandleCrossDomainTransferRemediation(Workflow workflow, ScanComposite scan, CancellationToken cancellationToken)
        => crossDomainRemediationHandler.HandleCrossDomainTransferRemediation(workflow, scan, cancellationToken);

    /// <summary>
    /// Both statistics overloads forward to the statistics handler unchanged.
    /// </summary>
    public Task CalculateStatistics(ScanCompositeProjectionSql scan, Workflow workflow, CancellationToken cancellationToken)
        => generateStatisticsHandler.CalculateStatistics(scan, workflow, cancellationToken);

    public Task CalculateStatistics(ArchiveFileWithScanResult file, ScanComposite scan, Workflow workflow, CancellationToken cancellationToken)
        => generateStatisticsHandler.CalculateStatistics(file, scan, workflow, cancellationToken);

    /// <summary>
    /// Builds four headers. Scan and storage names are null when AdditionalProperties is null, and
    /// FileName is null for the scan-level email, which has no file.
    /// </summary>
    private static Dictionary<string, string> MimeHeadersOf(ScanComposite scan, FileWithScanResult file = null) => new()
    {
        [MimeHeaders.ScanName] = scan.AdditionalProperties?.ScanName,
        [MimeHeaders.StorageName] = scan.AdditionalProperties?.StorageName,
        [MimeHeaders.VendorType] = scan.VendorType.ToString(),
        [MimeHeaders.FileName] = file?.Name
    };
}
