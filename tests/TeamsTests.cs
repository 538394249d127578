using System.Text.Json;
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Mddso.Common.Data.Projections;
using Mddso.Common.RpcResponses;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests;

[Collection(nameof(ServiceFixture))]
public class TeamsTests(ServiceFixture fixture)
{
    public static string NewWebhook() => $"{ServiceFixture.StandInUrl}/webhook/{Guid.NewGuid():N}";

    public static async Task<string> TeamsPost(string webhook) => (await ServiceFixture.WaitFor(async () =>
        (await ServiceFixture.Get(ServiceFixture.StandInUrl + "/teams")).EnumerateArray().Select(post => (JsonElement?)post)
            .FirstOrDefault(post => webhook.EndsWith(post.Value.GetProperty("path").GetString())) is { } found ? found.ToString() : null));

    [Fact]
    public async Task TeamsTestRpcPostsTheTestCardAndAnswersFailedWhereNothingListens()
    {
        var webhook = NewWebhook();
        var working = await fixture.EventBus.PublishRpc<TestTeamsConnection, TestTeamsConnectionRpcResponse>(new() { TeamsConnection = new Teams { Name = "Ops", WebhookUrl = webhook } });
        var closed = await fixture.EventBus.PublishRpc<TestTeamsConnection, TestTeamsConnectionRpcResponse>(new() { TeamsConnection = new Teams { WebhookUrl = "http://127.0.0.1:1/" } });

        Assert.True(working.Success);
        Assert.False(closed.Success);
        Assert.Contains("Test of the Teams connection Ops", await TeamsPost(webhook));
    }

    [Fact]
    public async Task VulnerableScanCardNamesTheInfectedCountAndTheTicket()
    {
        var teams = await fixture.Seed(new Teams { Name = "Ops", WebhookUrl = NewWebhook() });
        var scan = await fixture.Seed(new ScanComposite { Id = Guid.NewGuid().ToString(), AdditionalProperties = new AdditionalProperties { ScanName = "Nightly" } });
        foreach (var infected in new[] { true, false, true })
            await fixture.Seed(new FileWithScanResult { Id = Guid.NewGuid().ToString(), ScanId = scan.Id, Infected = infected });

        using (var scope = fixture.Host.Services.CreateScope())
            await scope.ServiceProvider.GetRequiredService<ITeamsEventHandler>().ProcessEvent(scan, new Workflow(), new TeamsRemediation { TeamsId = teams.Id }, "http://jira.test/browse/OPS-1");

        var card = await TeamsPost(teams.WebhookUrl);
        Assert.Contains("Scan Nightly found 2 infected of 3 files.", card);
        Assert.Contains("\"url\": \"http://jira.test/browse/OPS-1\"", card);
    }
}
