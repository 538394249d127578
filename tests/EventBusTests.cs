using Jalridex.Mddso.Notifications.EventBus;
using Mddso.Common.Data.Entities;
using Mddso.Common.Events.Teams;
using Mddso.Common.RpcResponses;
using Microsoft.Extensions.Logging.Abstractions;
using RabbitMQ.Client;
using Xunit;

namespace Tests;

// PublishRpc finds its entry under the message's class name.
public class TestTeamsConnection : TestTeamsConnectionEvent;

[Collection(nameof(EventBusTests))]
public class EventBusTests
{
    [Fact]
    public async Task PublishedRpcReachesItsSubscriberAndGetsItsCorrelatedReply()
    {
        await using var connection = await new ConnectionFactory().CreateConnectionAsync();
        IEventBusService eventBus = new EventBusService(connection, NullLogger<EventBusService>.Instance);
        await eventBus.SubscribeToTestTeamsConnectionEvent((message, _) =>
            Task.FromResult(new TestTeamsConnectionRpcResponse { Success = true, Message = message.TeamsConnection.Name }));

        var replies = await Task.WhenAll(new[] { "first", "second" }.Select(name => eventBus.PublishRpc<TestTeamsConnection, TestTeamsConnectionRpcResponse>(
            new TestTeamsConnection { TeamsConnection = new Teams { Name = name } })));

        Assert.Equal(["first", "second"], replies.Select(reply => reply.Message));
    }
}
