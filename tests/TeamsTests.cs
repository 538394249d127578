/*
 * Checks the Teams connection test RPC: a webhook on the host at StandInUrl must receive the test
 * card and answer success, and a webhook where nothing listens must answer failure.
 */
using System.Text.Json;
using Mddso.Common.Data.Entities;
using Mddso.Common.Events.Teams;
using Mddso.Common.RpcResponses;
using Xunit;

namespace Tests;

// PublishRpc finds its entry under the message's class name.
public class TestTeamsConnection : TestTeamsConnectionEvent;

[Collection(nameof(ServiceFixture))]
public class TeamsTests(ServiceFixture fixture)
{
    /// <summary>
    /// A fresh path per call, so each test can tell its own posts apart on the host.
    /// </summary>
    public static string NewWebhook() => $"{ServiceFixture.StandInUrl}/webhook/{Guid.NewGuid():N}";

    /// <summary>
    /// Polls the host's list of received posts until one has a path that the webhook ends with, and
    /// returns that post as JSON text.
    /// </summary>
    public static async Task<string> TeamsPost(string webhook) => (await ServiceFixture.WaitFor(async () =>
        (await ServiceFixture.Get(ServiceFixture.StandInUrl + "/teams")).EnumerateArray().Select(post => (JsonElement?)post)
            .FirstOrDefault(post => webhook.EndsWith(post.Value.GetProperty("path").GetString())) is { } found ? found.ToString() : null));

    [Fact]
    public async Task TeamsTestRpcPostsTheTestCardAndAnswersFailedWhereNothingListens()
    {
        var webhook = NewWebhook();
        var working = await fixture.EventBus.PublishRpc<TestTeamsConnection, TestTeamsConnectionRpcResponse>(new() { TeamsConnection = new Teams { Name = "Ops", WebhookUrl = webhook } });
        // Port 1 is the address where this test expects nothing to listen.
        var closed = await fixture.EventBus.PublishRpc<TestTeamsConnection, TestTeamsConnectionRpcResponse>(new() { TeamsConnection = new Teams { WebhookUrl = "http://127.0.0.1:1/" } });

        Assert.True(working.Success);
        Assert.False(closed.Success);
        Assert.Contains("Test of the Teams connection Ops", await TeamsPost(webhook));
    }
}
