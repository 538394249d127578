/*
 * Checks the service's reactions to scan pipeline events against data seeded in the database: a
 * generated report runs the workflow's email, copy, Teams and Jira remediations, a post-processed
 * file sends its mail, a scan ready for processing requests deletes of infected archives, and a
 * completed scan keeps its files from being remediated again. Each test seeds its own workflow,
 * scan and files through SeedScan, publishes one event, and then polls the mail directory, the
 * queues, the Teams host or the database for the result.
 */
using System.Text.Json;
using Jalridex.Mddso.Notifications.EventBus;
using Jalridex.Mddso.Notifications.EventBus.Claims;
using Jalridex.Mddso.Notifications.EventBus.Models;
using Jalridex.Mddso.Notifications.Handlers;
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Mddso.Common.Data.Projections;
using Mddso.Common.Events;
using Mddso.Common.Events.MdssRemediations;
using Mddso.Common.Models;
using Xunit;

namespace Tests;

[Collection(nameof(ServiceFixture))]
public class ScanProcessingTests(ServiceFixture fixture)
{
    /// <summary>
    /// Seeds a workflow for tenant-1, an Smb scan of it named Quarterly on storage shares with a
    /// report file, and the given files under that scan; returns the scan.
    /// </summary>
    private async Task<ScanComposite> SeedScan(Workflow workflow, params FileWithScanResult[] files)
    {
        // The report is a real temporary file with content, so a mail that attaches it has
        // something to read.
        var reportPath = Path.GetTempFileName();
        await File.WriteAllTextAsync(reportPath, "report body");
        workflow.Id = Guid.NewGuid().ToString();
        workflow.TenantId = "tenant-1";
        await fixture.Seed(workflow);
        var scan = await fixture.Seed(new ScanComposite
        {
            Id = Guid.NewGuid().ToString(), WorkflowId = workflow.Id, ProtocolType = ProtocolType.Smb, ReportPath = reportPath,
            AdditionalProperties = new AdditionalProperties { ScanName = "Quarterly", StorageName = "shares" }
        });
        foreach (var file in files)
        {
            // ??= keeps any Id the caller set, as the archive in
            // ScanReadyRequestsTheDeleteOfEachInfectedPackage does so its child can name it.
            file.Id ??= Guid.NewGuid().ToString();
            file.ScanId = scan.Id;
            // Unless the caller sets a hash, each file gets a distinct random one, so no two
            // seeded files share content.
            file.Hash ??= Guid.NewGuid().ToString();
            await fixture.Seed(file);
        }
        return scan;
    }

    [Fact]
    public async Task ReportGeneratedRunsEachRemediationOfTheWorkflow()
    {
        var recipient = EmailTests.NewRecipient();
        var teams = await fixture.Seed(new Teams { WebhookUrl = TeamsTests.NewWebhook() });
        var scan = await SeedScan(new Workflow
        {
            EmailRecipients = recipient, JiraRemediation = JiraTests.Jira(), TeamsRemediation = new TeamsRemediation { TeamsId = teams.Id }, CopyDestination = "/quarantine"
        }, new FileWithScanResult { Name = "bad.exe", Infected = true }, new FileWithScanResult { Name = "good.txt" });

        // The tenant claim header matches the TenantId that SeedScan gives the workflow.
        await fixture.Publish(Events.GetOptions(Events.ReportGeneratedEvent), new ReportGeneratedEvent { ScanId = scan.Id, MimeHeaders = { [ClaimNames.TenantId] = "tenant-1" } });

        var mail = await ServiceFixture.Mail(recipient);
        Assert.Equal("Scan report: Quarterly", mail.Subject);
        // One attachment named after the report file; the fixture's SMTP settings have
        // AttachReport set.
        Assert.Equal(Path.GetFileName(scan.ReportPath), Assert.Single(mail.Attachments).ContentDisposition.FileName);
        // The copy request is read from the Smb options, matching the protocol SeedScan gives the
        // scan.
        var copy = await fixture.FromQueue<RequestCopyFilesRemediationEvent>(EventBusService.ForProtocol("request_copy_files_remediation", ProtocolType.Smb), copy => copy.ScanId == scan.Id);
        Assert.Equal("/quarantine", copy.Destination);
        var card = await TeamsTests.TeamsPost(teams.WebhookUrl);
        // One of the two seeded files is infected: bad.exe yes, good.txt no.
        Assert.Contains("found 1 infected of 2 files", card);
        var stored = await fixture.Query(context => context.Scans.FindAsync(scan.Id).AsTask());
        // The card must carry the Jira ticket URL stored on the scan.
        Assert.Contains(stored.JiraTicketUrl, card);
        Assert.Contains("bad.exe", (await ServiceFixture.Get(stored.JiraTicketUrl)).ToString());
        // StatisticsSummary(2, 1) matches the two files, one of them infected.
        Assert.Equal(new StatisticsSummary(2, 1), JsonSerializer.Deserialize<StatisticsSummary>(stored.Statistics));
    }

    [Fact]
    public async Task ObjectPostProcessedSendsTheFileEmail()
    {
        var recipient = EmailTests.NewRecipient();
        var file = new FileWithScanResult { Name = "invoice.pdf" };
        await SeedScan(new Workflow { EmailRecipients = recipient }, file);

        await fixture.Publish(Events.GetOptions(Events.FilePostProcessedEvent), new ObjectPostProcessedEvent { ObjectId = file.Id });

        var mail = await ServiceFixture.Mail(recipient);
        Assert.Equal("File scan report: invoice.pdf (Quarterly)", mail.Subject);
        Assert.Contains("invoice.pdf of scan Quarterly on shares", mail.HtmlBody);
    }

    [Fact]
    public async Task ScanReadyRequestsTheDeleteOfEachInfectedPackage()
    {
        var infected = new ArchiveFileWithScanResult { Infected = true };
        var clean = new ArchiveFileWithScanResult();
        // The inline assignment sets the infected archive's Id before seeding, so the infected
        // child file points at it; the clean archive has no children.
        var scan = await SeedScan(new Workflow { PackageDelete = true }, infected, clean, new FileWithScanResult { Infected = true, ParentId = infected.Id = Guid.NewGuid().ToString() });

        await fixture.Publish(Events.GetOptions(Events.ScanReadyForExternalProcessingEvent), new ScanReadyForExternalProcessingEvent { ScanId = scan.Id });

        var delete = await fixture.FromQueue<RequestDeleteFileRemediationEvent>(EventBusService.ForProtocol("request_delete_file_remediation", ProtocolType.Smb), delete => delete.ScanId == scan.Id);
        // Only the infected archive is requested for deletion, not the clean one.
        Assert.Equal(infected.Id, delete.FileId);
        var statistics = await fixture.Query(context => context.Archives.FindAsync(infected.Id).AsTask());
        // The archive's statistics count its one child file, which is infected, giving
        // StatisticsSummary(1, 1).
        Assert.Equal(new StatisticsSummary(1, 1), JsonSerializer.Deserialize<StatisticsSummary>(statistics.Statistics));
    }

    [Fact]
    public async Task FileWhoseContentTheCompletedScanHandledRunsNoRemediationAgain()
    {
        string handled = EmailTests.NewRecipient(), other = EmailTests.NewRecipient();
        var reused = new FileWithScanResult();
        var scan = await SeedScan(new Workflow { EmailRecipients = handled }, reused);
        var otherFile = new FileWithScanResult();
        await SeedScan(new Workflow { EmailRecipients = other }, otherFile);

        // awaitReply makes Publish wait for the reply on a server-named queue and return its raw
        // JSON text.
        var reply = await fixture.Publish(EventBusService.ScanCompletedFanout, new ScanCompletedFanoutEvent { ScanId = scan.Id }, awaitReply: true);
        await fixture.Publish(Events.GetOptions(Events.ObjectPostProcessedEvent), new ObjectPostProcessedEvent { ObjectId = reused.Id });
        await fixture.Publish(Events.GetOptions(Events.ObjectPostProcessedEvent), new ObjectPostProcessedEvent { ObjectId = otherFile.Id });

        Assert.Contains("\"Success\":true", reply);
        // The mail for the file published last is awaited first, so the check below does not run
        // before the service has sent mail for the later event.
        await ServiceFixture.Mail(other);
        // No mail file may mention the completed scan's recipient, so the reused file sent
        // nothing.
        Assert.DoesNotContain(Directory.GetFiles(ServiceFixture.MailDirectory), file => File.ReadAllText(file).Contains(handled));
    }
}
