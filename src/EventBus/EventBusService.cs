/*
 * Wraps a RabbitMQ connection as the service's typed publish, request-reply and subscribe calls.
 * Each public method only picks an EventBusOptions value and hands it to one of four private
 * paths. The value comes from the shared Events catalog, a static field or ForProtocol. Declare
 * opens a fresh channel and declares the exchange, queue and binding. Publish and Rpc dispose that
 * channel when done, while SubscribeRpc keeps it open for its consumer. Messages travel as UTF-8
 * JSON of their runtime type, and replies are matched by correlation id. Subscribe is SubscribeRpc
 * with a callback that returns null, so it never replies.
 */
namespace Jalridex.Mddso.Notifications.EventBus;

using System.Text.Json;
using Jalridex.Mddso.Notifications.EventBus.Models;
using global::Mddso.Common.Events;
using global::Mddso.Common.Events.CrossDomain;
using global::Mddso.Common.Events.MdssRemediations;
using global::Mddso.Common.Events.ReEncryption;
using global::Mddso.Common.Events.ResetPassword;
using global::Mddso.Common.Events.Teams;
using global::Mddso.Common.Models;
using global::Mddso.Common.RpcResponses;
using jalridex.mdss.eventbus.common;
using Microsoft.Extensions.Logging;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

public class EventBusService(IConnection connection, ILogger<EventBusService> logger) : IEventBusService
{
    /// <summary>
    /// Fixed options built once per process and shared by every call that uses them. The fanout
    /// options are only subscribed to, through SubscribeRpc, and the three direct ones are only
    /// published to.
    /// </summary>
    public static readonly EventBusOptions ScanCompletedFanout = EventBusOptions.ForFanoutCompetingConsumer("mddso_notifications_scan_completed_queue", "scan_completed_exchange");
    public static readonly EventBusOptions DataReEncryptionAcknowledged = Events.GetDirectEventBusOptions("data_re_encryption_acknowledged_queue", "re_encrypt_commands", "data_re_encryption_acknowledged");
    public static readonly EventBusOptions RemediationActionCompleted = Events.GetDirectEventBusOptions("remediation_action_completed_queue", "notification_remediations", "remediation_action_completed");
    public static readonly EventBusOptions StartCrossDomainTransfer = Events.GetDirectEventBusOptions("start_cross_domain_transfer_queue", "notification_remediations", "start_cross_domain_transfer");

    /// <summary>
    /// Builds per-protocol direct options. The routing key is the name, an underscore and the
    /// lowercase enum name, and the queue name adds _queue to it. For name remediation_action_start
    /// and a protocol whose enum name is Abc, the routing key is remediation_action_start_abc and
    /// the queue is remediation_action_start_abc_queue. The copy and delete requests use the
    /// default exchange; the remediation-action subscriptions pass remediations_notification
    /// instead.
    /// </summary>
    public static EventBusOptions ForProtocol(string name, ProtocolType protocolType, string exchange = "notification_remediations")
    {
        var routingKey = $"{name}_{protocolType.ToString().ToLowerInvariant()}";
        return Events.GetDirectEventBusOptions($"{routingKey}_queue", exchange, routingKey);
    }

    /// <summary>
    /// The options key is typeof(TMessage).Name, the static type, while the body is serialized by
    /// the message's runtime type.
    /// </summary>
    public Task<TResponse> PublishRpc<TMessage, TResponse>(TMessage message, CancellationToken cancellationToken)
        where TMessage : EventBusInternalMessage
        where TResponse : RpcResponse, new()
        => Rpc<TResponse>(Events.GetOptions(typeof(TMessage).Name), message, cancellationToken);

    public Task SubscribeToReportGeneratedEvent(Func<ReportGeneratedEvent, CancellationToken, Task> callBackFunction, CancellationToken cancellationToken)
        => Subscribe(Events.GetOptions(Events.ReportGeneratedEvent), callBackFunction, cancellationToken);

    public Task SubscribeToScanReadyForExternalProcessingEvent(Func<ScanReadyForExternalProcessingEvent, CancellationToken, Task> callbackFunction, CancellationToken cancellationToken)
        => Subscribe(Events.GetOptions(Events.ScanReadyForExternalProcessingEvent), callbackFunction, cancellationToken);

    public Task SubscribeRpcToTestSmtpEvent(Func<TestSmtpRpcEvent, CancellationToken, Task<RpcResponse>> callbackFunction, CancellationToken cancellationToken)
        => SubscribeRpc(Events.GetOptions(Events.TestSmtpConnection), callbackFunction, cancellationToken);

    public Task SubscribeToTestTeamsConnectionEvent(Func<TestTeamsConnectionEvent, CancellationToken, Task<TestTeamsConnectionRpcResponse>> callbackFunction, CancellationToken cancellationToken)
        => SubscribeRpc(Events.GetOptions(Events.TestTeamsConnection), callbackFunction, cancellationToken);

    /// <summary>
    /// The body is deserialized as a plain EventBusInternalMessage and dropped, so the callback
    /// only gets the token. The updated-user subscription below works the same way.
    /// </summary>
    public Task SubscribeToNewUserEvent(Func<CancellationToken, Task> callbackFunction, CancellationToken cancellationToken)
        => Subscribe<EventBusInternalMessage>(Events.GetOptions(Events.NewUser), (_, token) => callbackFunction(token), cancellationToken);

    public Task SubscribeToUpdatedUserEvent(Func<CancellationToken, Task> callbackFunction, CancellationToken cancellationToken)
        => Subscribe<EventBusInternalMessage>(Events.GetOptions(Events.UpdatedUser), (_, token) => callbackFunction(token), cancellationToken);

    public Task SubscribeToResetPasswordEvent(Func<ResetPasswordEvent, CancellationToken, Task> callbackFunction, CancellationToken cancellationToken)
        => Subscribe(Events.GetOptions(Events.RequestResetPassword), callbackFunction, cancellationToken);

    public Task SubscribeToResetPasswordCompletedEvent(Func<ResetPasswordCompletedEvent, CancellationToken, Task> callbackFunction, CancellationToken cancellationToken)
        => Subscribe(Events.GetOptions(Events.ResetPasswordCompleted), callbackFunction, cancellationToken);

    public Task SubscribeToObjectPostProcessedEvent(Func<ObjectPostProcessedEvent, CancellationToken, Task> callbackFunction, CancellationToken cancellationToken)
        => Subscribe(Events.GetOptions(Events.ObjectPostProcessedEvent), callbackFunction, cancellationToken);

    public Task SubscribeToFilePostProcessedEvent(Func<ObjectPostProcessedEvent, CancellationToken, Task> callbackFunction, CancellationToken cancellationToken)
        => Subscribe(Events.GetOptions(Events.FilePostProcessedEvent), callbackFunction, cancellationToken);

    public Task<StorageDbQueryRpcResponse> PublishStorageDbQueryRpc(StorageDbQueryMessage message, CancellationToken cancellationToken)
        => Rpc<StorageDbQueryRpcResponse>(Events.GetOptions(Events.StorageDbQueryEvent), message, cancellationToken);

    /// <summary>
    /// Each of the four remediation requests goes to a queue and routing key built for the given
    /// protocol. So a request reaches only the consumers bound for that protocol.
    /// </summary>
    public Task PublishRequestCopyFilesRemediationEvent(RequestCopyFilesRemediationEvent message, ProtocolType protocolType, CancellationToken cancellationToken)
        => Publish(ForProtocol("request_copy_files_remediation", protocolType), message, cancellationToken);

    public Task PublishRequestCopyFileRemediationEvent(RequestCopyFileRemediationEvent message, ProtocolType protocolType, CancellationToken cancellationToken)
        => Publish(ForProtocol("request_copy_file_remediation", protocolType), message, cancellationToken);

    public Task PublishRequestDeleteFilesRemediationEvent(RequestDeleteFilesRemediationEvent message, ProtocolType protocolType, CancellationToken cancellationToken)
        => Publish(ForProtocol("request_delete_files_remediation", protocolType), message, cancellationToken);

    public Task PublishRequestDeleteFileRemediationEvent(RequestDeleteFileRemediationEvent message, ProtocolType protocolType, CancellationToken cancellationToken)
        => Publish(ForProtocol("request_delete_file_remediation", protocolType), message, cancellationToken);

    public Task PublishDeleteScannedFilesEvent(DeleteScannedFilesEvent message, CancellationToken cancellationToken)
        => Publish(Events.GetOptions(DetailedScanEvents.DeleteScanArchiveEvent), message, cancellationToken);

    public Task SubscribeToScanCompletedFanoutEvent(Func<ScanCompletedFanoutEvent, CancellationToken, Task<ScanCompletedFanoutResponse>> callbackFunction, CancellationToken cancellationToken)
        => SubscribeRpc(ScanCompletedFanout, callbackFunction, cancellationToken);

    public Task PublishDataReEncryptionAcknowledgedEvent(DataReEncryptionAcknowledgedEvent message, CancellationToken cancellationToken)
        => Publish(DataReEncryptionAcknowledged, message, cancellationToken);

    public Task SubscribeToReEncryptSmtpEvent(Func<ReEncryptSmtpEvent, CancellationToken, Task> callbackFunction, CancellationToken cancellationToken)
        => Subscribe(Events.GetOptions(Events.ReEncryptSmtp), callbackFunction, cancellationToken);

    public Task SubscribeToReEncryptSsoEvent(Func<ReEncryptSsoEvent, CancellationToken, Task> callbackFunction, CancellationToken cancellationToken)
        => Subscribe(Events.GetOptions(Events.ReEncryptSso), callbackFunction, cancellationToken);

    public Task SubscribeToRemediationActionPreProcessRpcEvent(Func<RemediationActionPreProcessRpcEvent, CancellationToken, Task<RemediationActionPreProcessRpcResponse>> callbackFunction, ProtocolType protocolType, CancellationToken cancellationToken)
        => SubscribeRpc(ForProtocol("remediation_action_pre_process", protocolType, "remediations_notification"), callbackFunction, cancellationToken);

    public Task SubscribeToRemediationActionStartEvent(Func<RemediationActionStartEvent, CancellationToken, Task> callbackFunction, ProtocolType protocolType, CancellationToken cancellationToken)
        => Subscribe(ForProtocol("remediation_action_start", protocolType, "remediations_notification"), callbackFunction, cancellationToken);

    public Task PublishRemediationActionCompletedEvent(RemediationActionCompletedEvent remediationActionCompletedEvent, CancellationToken cancellationToken)
        => Publish(RemediationActionCompleted, remediationActionCompletedEvent, cancellationToken);

    public Task SubscribeToRemediationActionPostProcessRpcEvent(Func<RemediationActionPostProcessRpcEvent, CancellationToken, Task<RemediationActionPostProcessRpcResponse>> callbackFunction, ProtocolType protocolType, CancellationToken cancellationToken)
        => SubscribeRpc(ForProtocol("remediation_action_post_process", protocolType, "remediations_notification"), callbackFunction, cancellationToken);

    public Task PublishStartCrossDomainTransferEvent(StartCrossDomainTransferEvent message, CancellationToken cancellationToken)
        => Publish(StartCrossDomainTransfer, message, cancellationToken);

    /// <summary>
    /// Opens a new channel on the shared connection for each call. It declares the exchange as
    /// durable, the queue with the options' durable, exclusive and auto-delete flags, and the
    /// binding by routing key. RabbitMQ treats a redeclaration with matching arguments as a no-op.
    /// A mismatch with an existing exchange or queue makes the broker refuse the declaration.
    /// </summary>
    private async Task<IChannel> Declare(EventBusOptions options, CancellationToken cancellationToken)
    {
        var channel = await connection.CreateChannelAsync(cancellationToken: cancellationToken);
        var queue = options.QueueOptions;
        await channel.ExchangeDeclareAsync(options.Exchange, options.ExchangeType, true, cancellationToken: cancellationToken);
        await channel.QueueDeclareAsync(options.QueueName, queue.Durable, queue.Exclusive, queue.AutoDelete, cancellationToken: cancellationToken);
        await channel.QueueBindAsync(options.QueueName, options.Exchange, options.RoutingKey, cancellationToken: cancellationToken);
        return channel;
    }

    /// <summary>
    /// The channel lives only for this one publish. The body is serialized with message.GetType(),
    /// so subtype properties are kept even though the parameter is typed object.
    /// </summary>
    private async Task Publish(EventBusOptions options, object message, CancellationToken cancellationToken)
    {
        await using var channel = await Declare(options, cancellationToken);
        await channel.BasicPublishAsync(options.Exchange, options.RoutingKey, JsonSerializer.SerializeToUtf8Bytes(message, message.GetType()), cancellationToken);
    }

    private async Task<TResponse> Rpc<TResponse>(EventBusOptions options, object message, CancellationToken cancellationToken)
    {
        await using var channel = await Declare(options, cancellationToken);
        // With no arguments, the broker creates a server-named, exclusive, auto-deleting queue
        // that receives the reply.
        var replyQueue = await channel.QueueDeclareAsync(cancellationToken: cancellationToken);
        var correlationId = Guid.NewGuid().ToString();
        // Completed by the consumer. TrySetResult makes a second delivery with the same
        // correlation id a no-op instead of throwing.
        var reply = new TaskCompletionSource<TResponse>();
        var consumer = new AsyncEventingBasicConsumer(channel);
        consumer.ReceivedAsync += (_, delivery) =>
        {
            // Only a reply carrying this call's fresh GUID completes the call; other deliveries
            // are dropped.
            if (delivery.BasicProperties.CorrelationId == correlationId)
                reply.TrySetResult(JsonSerializer.Deserialize<TResponse>(delivery.Body.Span));
            return Task.CompletedTask;
        };
        await channel.BasicConsumeAsync(replyQueue.QueueName, true, consumer, cancellationToken);
        // ReplyTo names the private queue and CorrelationId ties the reply to this request.
        // Mandatory is false, so the broker drops an unroutable request without notice.
        var properties = new BasicProperties { ReplyTo = replyQueue.QueueName, CorrelationId = correlationId };
        await channel.BasicPublishAsync(options.Exchange, options.RoutingKey, false, properties, JsonSerializer.SerializeToUtf8Bytes(message, message.GetType()), cancellationToken);
        // No timeout is set, so the call ends only with a reply or with cancellation, which
        // throws. Leaving the method disposes the channel and with it the reply consumer.
        return await reply.Task.WaitAsync(cancellationToken);
    }

    /// <summary>
    /// Adapts a one-way handler to SubscribeRpc by returning null, which SubscribeRpc treats as no
    /// reply.
    /// </summary>
    private Task Subscribe<TMessage>(EventBusOptions options, Func<TMessage, CancellationToken, Task> callback, CancellationToken cancellationToken)
        => SubscribeRpc<TMessage, object>(options, async (message, token) => { await callback(message, token); return null; }, cancellationToken);

    private async Task SubscribeRpc<TMessage, TResponse>(EventBusOptions options, Func<TMessage, CancellationToken, Task<TResponse>> callback, CancellationToken cancellationToken)
    {
        // This channel is not disposed; it must stay open for as long as the consumer should
        // receive messages.
        var channel = await Declare(options, cancellationToken);
        var consumer = new AsyncEventingBasicConsumer(channel);
        consumer.ReceivedAsync += async (_, delivery) =>
        {
            try
            {
                // Each message is deserialized as TMessage and handed to the callback with the
                // subscription's token, not a per-message one.
                var response = await callback(JsonSerializer.Deserialize<TMessage>(delivery.Body.Span), cancellationToken);
                // A reply goes out only when the callback returned a value and the sender set
                // ReplyTo. It is published on the default exchange, which routes by queue name,
                // with the request's correlation id copied over.
                if (response != null && delivery.BasicProperties.ReplyTo != null)
                    await channel.BasicPublishAsync("", delivery.BasicProperties.ReplyTo, false, new BasicProperties { CorrelationId = delivery.BasicProperties.CorrelationId },
                        JsonSerializer.SerializeToUtf8Bytes(response), cancellationToken);
            }
            catch (Exception exception)
            {
                // Deserialization, handler and reply errors all end here. The queue is consumed
                // with autoAck true, so the message was already acknowledged and is not
                // redelivered.
                logger.LogError(exception, "Handling a message from {Queue} failed", options.QueueName);
            }
        };
        // The returned task completes once the consumer is registered, not when messages stop
        // arriving.
        await channel.BasicConsumeAsync(options.QueueName, true, consumer, cancellationToken);
    }
}
