/*
 * Drives the Jira handler directly from a DI scope: one ticket for a scan with mixed files, then
 * one for a single file, then reads both tickets back from the host at StandInUrl.
 */
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Context;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests;

[Collection(nameof(ServiceFixture))]
public class JiraTests(ServiceFixture fixture)
{
    /// <summary>
    /// Points Jira at the host at StandInUrl, so created tickets can be fetched back with
    /// ServiceFixture.Get.
    /// </summary>
    public static JiraRemediation Jira() => new() { Url = ServiceFixture.StandInUrl, Username = "bot", ApiToken = "token", ProjectKey = "SEC", IssueType = "Bug" };

    [Fact]
    public async Task ScanTicketTablesItsInfectedFilesAndFileTicketNamesItsFile()
    {
        var scanId = Guid.NewGuid().ToString();
        await fixture.Seed(new ScanComposite { Id = scanId });
        // Two infected files and one clean file, so the scan ticket must list a.exe and b.doc and
        // leave c.txt out.
        foreach (var (name, infected) in new[] { ("a.exe", true), ("b.doc", true), ("c.txt", false) })
            await fixture.Seed(new FileWithScanResult { Id = scanId + name, ScanId = scanId, Name = name, Path = "https://files.test/" + name, Infected = infected });

        // Context and handler come from one scope, so FindAsync hands back tracked entities and
        // the JiraTicketUrl the handler sets on them is readable below.
        using var scope = fixture.Host.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<MddsoDbContext>();
        var handler = scope.ServiceProvider.GetRequiredService<IJiraEventHandler>();
        var scan = await context.Scans.FindAsync(scanId);
        await handler.ProcessEvent(scan, new Workflow(), Jira());
        var file = await context.Files.FindAsync(scanId + "c.txt");
        await handler.ProcessEvent(file, scan, new Workflow(), Jira());

        // Only the "fields" property of the scan ticket is searched, and it holds file names as
        // text and file paths as links.
        var scanTicket = (await ServiceFixture.Get(scan.JiraTicketUrl)).GetProperty("fields").ToString();
        Assert.Contains("\"text\": \"a.exe\"", scanTicket);
        Assert.Contains("\"href\": \"https://files.test/b.doc\"", scanTicket);
        Assert.DoesNotContain("c.txt", scanTicket);
        Assert.Contains("\"text\": \"c.txt\"", (await ServiceFixture.Get(file.JiraTicketUrl)).ToString());
    }
}
