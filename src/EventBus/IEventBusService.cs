/*
 * Declares the message-bus operations this service needs: typed publishes, an RPC publish that
 * awaits a typed reply, and subscriptions that pass each incoming message to a callback supplied
 * by the caller, together with a cancellation token. RPC-style subscriptions take callbacks that
 * return a response object, while plain subscriptions return only a Task. The remediation methods
 * also take a ProtocolType chosen by the caller.
 */
namespace Jalridex.Mddso.Notifications.EventBus;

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
using System.Threading;
using System.Threading.Tasks;

public interface IEventBusService
{
    /// <summary>
    /// TMessage must derive from EventBusInternalMessage. TResponse must derive from RpcResponse
    /// and have a public parameterless constructor.
    /// </summary>
    Task<TResponse> PublishRpc<TMessage, TResponse>(TMessage message, CancellationToken cancellationToken = default)
        where TMessage : EventBusInternalMessage
        where TResponse : RpcResponse, new();

    Task SubscribeToReportGeneratedEvent(Func<ReportGeneratedEvent, CancellationToken, Task> callBackFunction, CancellationToken cancellationToken = default);

    Task SubscribeToScanReadyForExternalProcessingEvent(
        Func<ScanReadyForExternalProcessingEvent, CancellationToken, Task> callbackFunction,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The callback returns a plain RpcResponse as the reply, unlike the Teams test below, which
    /// returns its own response type.
    /// </summary>
    Task SubscribeRpcToTestSmtpEvent(Func<TestSmtpRpcEvent, CancellationToken, Task<RpcResponse>> callbackFunction, CancellationToken cancellationToken = default);

    Task SubscribeToTestTeamsConnectionEvent(
        Func<TestTeamsConnectionEvent, CancellationToken, Task<TestTeamsConnectionRpcResponse>> callbackFunction,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The callback receives no event object, only the token. The same holds for the updated-user
    /// subscription.
    /// </summary>
    Task SubscribeToNewUserEvent(Func<CancellationToken, Task> callbackFunction, CancellationToken cancellationToken = default);

    Task SubscribeToUpdatedUserEvent(Func<CancellationToken, Task> callbackFunction, CancellationToken cancellationToken = default);

    Task SubscribeToResetPasswordEvent(Func<ResetPasswordEvent, CancellationToken, Task> callbackFunction, CancellationToken cancellationToken = default);
    Task SubscribeToResetPasswordCompletedEvent(Func<ResetPasswordCompletedEvent, CancellationToken, Task> callbackFunction, CancellationToken cancellationToken = default);
    Task SubscribeToObjectPostProcessedEvent(Func<ObjectPostProcessedEvent, CancellationToken, Task> callbackFunction, CancellationToken cancellationToken = default);
    /// <summary>
    /// Its callback takes ObjectPostProcessedEvent, the same payload type as
    /// SubscribeToObjectPostProcessedEvent, so one handler can serve both.
    /// </summary>
    Task SubscribeToFilePostProcessedEvent(Func<ObjectPostProcessedEvent, CancellationToken, Task> callbackFunction, CancellationToken cancellationToken = default);
    /// <summary>
    /// This is a typed counterpart of PublishRpc for storage queries, returning
    /// StorageDbQueryRpcResponse.
    /// </summary>
    Task<StorageDbQueryRpcResponse> PublishStorageDbQueryRpc(StorageDbQueryMessage message, CancellationToken cancellationToken = default);
    /// <summary>
    /// Copy and delete publishes each come in a batch form and a single-item form, and every one of
    /// them takes a ProtocolType alongside the message.
    /// </summary>
    Task PublishRequestCopyFilesRemediationEvent(RequestCopyFilesRemediationEvent message, ProtocolType protocolType,
        CancellationToken cancellationToken = default);
    Task PublishRequestCopyFileRemediationEvent(RequestCopyFileRemediationEvent message, ProtocolType protocolType,
        CancellationToken cancellationToken = default);
    Task PublishRequestDeleteFilesRemediationEvent(RequestDeleteFilesRemediationEvent message, ProtocolType protocolType,
        CancellationToken cancellationToken = default);
    Task PublishRequestDeleteFileRemediationEvent(RequestDeleteFileRemediationEvent message, ProtocolType protocolType,
        CancellationToken cancellationToken = default);

    Task PublishDeleteScannedFilesEvent(DeleteScannedFilesEvent message,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The callback returns a ScanCompletedFanoutResponse as its reply to the fanout event.
    /// </summary>
    Task SubscribeToScanCompletedFanoutEvent(Func<ScanCompletedFanoutEvent, CancellationToken, Task<ScanCompletedFanoutResponse>> callbackFunction,
        CancellationToken cancellationToken = default);

    Task PublishDataReEncryptionAcknowledgedEvent(DataReEncryptionAcknowledgedEvent message, CancellationToken cancellationToken = default);
    Task SubscribeToReEncryptSmtpEvent(Func<ReEncryptSmtpEvent, CancellationToken, Task> callbackFunction, CancellationToken cancellationToken = default);
    Task SubscribeToReEncryptSsoEvent(Func<ReEncryptSsoEvent, CancellationToken, Task> callbackFunction, CancellationToken cancellationToken = default);
    /// <summary>
    /// The pre-process, start and post-process subscriptions each take a ProtocolType. Pre-process
    /// and post-process are RPC-style and return a response, while start returns only a Task.
    /// Completion is published separately through PublishRemediationActionCompletedEvent.
    /// </summary>
    Task SubscribeToRemediationActionPreProcessRpcEvent(Func<RemediationActionPreProcessRpcEvent, CancellationToken, Task<RemediationActionPreProcessRpcResponse>> callbackFunction, ProtocolType protocolType, CancellationToken cancellationToken = default);
    Task SubscribeToRemediationActionStartEvent(Func<RemediationActionStartEvent, CancellationToken, Task> callbackFunction, ProtocolType protocolType, CancellationToken cancellationToken = default);
    Task PublishRemediationActionCompletedEvent(RemediationActionCompletedEvent remediationActionCompletedEvent, CancellationToken cancellationToken = default);
    Task SubscribeToRemediationActionPostProcessRpcEvent(Func<RemediationActionPostProcessRpcEvent, CancellationToken, Task<RemediationActionPostProcessRpcResponse>> callbackFunction, ProtocolType protocolType, CancellationToken cancellationToken = default);

    Task PublishStartCrossDomainTransferEvent(StartCrossDomainTransferEvent message, CancellationToken cancellationToken = default);
}
