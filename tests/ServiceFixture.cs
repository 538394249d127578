/*
 * Runs the service host once for all test classes in the collection, on a fresh database file, and
 * gives the tests helpers around it: seeding and querying through a new DbContext scope per call,
 * publishing and reading RabbitMQ messages on a channel of their own, reading mail files, fetching
 * JSON over HTTP, and polling. Every wait goes through WaitFor, which polls until a probe returns
 * a value and fails with a timeout after about fifteen seconds.
 */
using System.Text;
using System.Text.Json;
using Jalridex.Mddso.Notifications;
using Jalridex.Mddso.Notifications.EventBus;
using jalridex.mdss.eventbus.common;
using Mddso.Common.Data.Context;
using Mddso.Common.Data.Entities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MimeKit;
using RabbitMQ.Client;
using Xunit;

namespace Tests;

/// <summary>
/// The service as Program starts it, on a new database, with the hosts that stubs/start-hosts.sh starts.
/// </summary>
public class ServiceFixture : IAsyncLifetime
{
    public const string StandInUrl = "http://127.0.0.1:8085";
    public const string MailDirectory = "/tmp/notifications-mail/new";
    /// <summary>
    /// Each fixture gets a new empty temporary file as its database, so data left from earlier runs
    /// never reaches the tests.
    /// </summary>
    public IHost Host { get; } = Program.CreateHost([$"--ConnectionStrings:Database=Data Source={Path.GetTempFileName()}"]);
    public IEventBusService EventBus => Host.Services.GetRequiredService<IEventBusService>();

    public static Smtp Smtp(int port) => new() { Host = "127.0.0.1", Port = port, Sender = "notifications@localhost", AttachReport = true };

    public async Task InitializeAsync()
    {
        // The SMTP settings on port 2525 are seeded before the host starts, so the row exists from
        // the first event on.
        await Seed(Smtp(2525));
        await Host.StartAsync();
    }

    public async Task DisposeAsync()
    {
        await Host.StopAsync();
        Host.Dispose();
    }

    public async Task<T> Seed<T>(T entity) where T : class
    {
        // A new scope per call gives a new context, so entities saved here are not tracked by the
        // contexts the service or other helpers use.
        using var scope = Host.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<MddsoDbContext>();
        context.Add(entity);
        await context.SaveChangesAsync();
        return entity;
    }

    public async Task<T> Query<T>(Func<MddsoDbContext, Task<T>> query)
    {
        using var scope = Host.Services.CreateScope();
        return await query(scope.ServiceProvider.GetRequiredService<MddsoDbContext>());
    }

    /// <summary>
    /// Publishes the message; with a reply queue asked for, waits for the reply and returns it.
    /// </summary>
    public async Task<string> Publish(EventBusOptions options, EventBusInternalMessage message, bool awaitReply = false)
    {
        await using var channel = await Host.Services.GetRequiredService<IConnection>().CreateChannelAsync();
        // Only when a reply is wanted is a server-named queue declared, with the client's
        // defaults, and named as ReplyTo.
        var replyTo = awaitReply ? (await channel.QueueDeclareAsync()).QueueName : null;
        // Serializing by runtime type writes the members of subclasses too, which the declared
        // type would drop.
        await channel.BasicPublishAsync(options.Exchange, options.RoutingKey, false, new BasicProperties { ReplyTo = replyTo },
            JsonSerializer.SerializeToUtf8Bytes(message, message.GetType()));
        // BasicGetAsync gives null while the queue is empty, so WaitFor keeps polling until the
        // reply arrives; the true argument acknowledges it on receipt.
        return awaitReply ? Encoding.UTF8.GetString((await WaitFor(() => channel.BasicGetAsync(replyTo, true))).Body.Span) : null;
    }

    /// <summary>
    /// The first message on the queue that matches; those before it are taken off.
    /// </summary>
    public async Task<T> FromQueue<T>(EventBusOptions options, Func<T, bool> match) where T : class
    {
        await using var channel = await Host.Services.GetRequiredService<IConnection>().CreateChannelAsync();
        // Declaring the exchange, a durable queue and the binding is harmless when they already
        // exist with the same settings; RabbitMQ closes the channel when the settings differ.
        await channel.ExchangeDeclareAsync(options.Exchange, options.ExchangeType, true);
        await channel.QueueDeclareAsync(options.QueueName, true, false, false);
        await channel.QueueBindAsync(options.QueueName, options.Exchange, options.RoutingKey);
        // Each poll takes one message off with auto-acknowledge; a message that is absent or does
        // not match gives null, so WaitFor polls again.
        return await WaitFor(async () => await channel.BasicGetAsync(options.QueueName, true) is { } delivery
            && JsonSerializer.Deserialize<T>(delivery.Body.Span) is var message && match(message) ? message : null);
    }

    /// <summary>
    /// Every poll reloads all files in the directory and compares the whole To header with the
    /// recipient; a missing directory counts as no mail yet.
    /// </summary>
    public static Task<MimeMessage> Mail(string recipient) => WaitFor(() => Task.FromResult(Directory.Exists(MailDirectory)
        ? Directory.GetFiles(MailDirectory).Select(file => MimeMessage.Load(file)).FirstOrDefault(mail => mail.To.ToString() == recipient)
        : null));

    public static async Task<JsonElement> Get(string url)
    {
        using var client = new HttpClient();
        return JsonDocument.Parse(await client.GetStringAsync(url)).RootElement;
    }

    /// <summary>
    /// 150 attempts with 100 ms between them wait about 15 seconds before throwing
    /// TimeoutException.
    /// </summary>
    public static async Task<T> WaitFor<T>(Func<Task<T>> probe) where T : class
    {
        for (var attempt = 0; attempt < 150; attempt++)
        {
            if (await probe() is { } result)
                return result;
            await Task.Delay(100);
        }
        throw new TimeoutException();
    }
}

/// <summary>
/// Test classes marked with this collection share one ServiceFixture instance, and xUnit does not
/// run them in parallel with each other.
/// </summary>
[CollectionDefinition(nameof(ServiceFixture))]
public class ServiceCollection : ICollectionFixture<ServiceFixture>;
