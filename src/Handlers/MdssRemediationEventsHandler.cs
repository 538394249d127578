/*
 * Answers the remediation and re-encryption events addressed to the notifications service.
 * Re-encryption rewrites stored SMTP passwords and SSO client secrets from the old key to the new
 * one and acknowledges with a count. For remediations, pre-process checks whether an email can be
 * sent, start sends it and records the outcome in the static Outcomes map, and post-process
 * reports that recorded outcome. Only the Email action is ever carried out.
 */
using System.Collections.Concurrent;
using Jalridex.Mddso.MdcsCommon.RemediationUtils;
using Jalridex.Mddso.Notifications.EventBus;
using Jalridex.Mddso.Notifications.EventBus.Models;
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using Jalridex.Mddso.Notifications.Models;
using Jalridex.Mddso.Notifications.Services;
using jalridex.mdss.database.common;
using Mddso.Common.Data.Context;
using Mddso.Common.Events.MdssRemediations;
using Mddso.Common.Events.ReEncryption;
using Mddso.Common.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Jalridex.Mddso.Notifications.Handlers;

internal class MdssRemediationEventsHandler(MddsoDbContext context, IEventBusService eventBus, IManagedAesFactory managedAesFactory,
    INotificationEventsHandler notificationEventsHandler, IServiceScopeFactory scopeFactory) : IMdssRemediationEventsHandler
{
    /// <summary>
    /// Whether each started action, by object and action, went through.
    /// </summary>
    private static readonly ConcurrentDictionary<(string, RemediationActionType), bool> Outcomes = new();

    public void SubscribeToMdssRemediationEvents(CancellationToken cancellationToken)
    {
        // Most handlers are reached through scopeFactory.InScope rather than on this instance.
        // Post-process is bound directly here because it reads only the static Outcomes.
        List<Task> subscriptions =
        [
            eventBus.SubscribeToReEncryptSmtpEvent((message, token) => scopeFactory.InScope<IMdssRemediationEventsHandler>(handler => handler.HandleReEncryptSmtp(message, token)),
                cancellationToken),
            eventBus.SubscribeToReEncryptSsoEvent((message, token) => scopeFactory.InScope<IMdssRemediationEventsHandler>(handler => handler.HandleReEncryptSso(message, token)),
                cancellationToken)
        ];
        // Adds three subscriptions per ProtocolType value, each on its own per-protocol queue.
        // With two enum values that makes eight subscriptions in all.
        foreach (var protocolType in Enum.GetValues<ProtocolType>())
            subscriptions.AddRange([
                eventBus.SubscribeToRemediationActionPreProcessRpcEvent((message, token) => scopeFactory.InScope<IMdssRemediationEventsHandler, RemediationActionPreProcessRpcResponse>(
                    handler => handler.HandleRemediationActionPreProcess(message, token)), protocolType, cancellationToken),
                eventBus.SubscribeToRemediationActionStartEvent((message, token) => scopeFactory.InScope<IMdssRemediationEventsHandler>(
                    handler => handler.HandleRemediationActionStart(message, token)), protocolType, cancellationToken),
                eventBus.SubscribeToRemediationActionPostProcessRpcEvent(HandleRemediationActionPostProcess, protocolType, cancellationToken)
            ]);
        // Blocks until every consumer is registered; SubscribeRpc finishes after
        // BasicConsumeAsync, so this does not wait for messages.
        Task.WhenAll(subscriptions).GetAwaiter().GetResult();
    }

    public async Task HandleReEncryptSmtp(ReEncryptSmtpEvent reEncryptEvent, CancellationToken cancellationToken)
    {
        // Every row is rewritten and saved before the acknowledgement, with null or empty
        // passwords left as they are. The acknowledgement's Count is the number of rows loaded,
        // and it carries the incoming MimeHeaders.
        var smtps = await context.Smtps.ToListAsync(cancellationToken);
        smtps.ForEach(smtp => smtp.Password = ReEncrypt(smtp.Password, reEncryptEvent.OldKey, reEncryptEvent.NewKey));
        await context.SaveChangesAsync(cancellationToken);
        await eventBus.PublishDataReEncryptionAcknowledgedEvent(new() { Target = "smtp", Count = smtps.Count, MimeHeaders = reEncryptEvent.MimeHeaders }, cancellationToken);
    }

    public async Task HandleReEncryptSso(ReEncryptSsoEvent reEncryptEvent, CancellationToken cancellationToken)
    {
        // Same steps as for SMTP, applied to SSO client secrets and acknowledged with target sso.
        var ssos = await context.Ssos.ToListAsync(cancellationToken);
        ssos.ForEach(sso => sso.ClientSecret = ReEncrypt(sso.ClientSecret, reEncryptEvent.OldKey, reEncryptEvent.NewKey));
        await context.SaveChangesAsync(cancellationToken);
        await eventBus.PublishDataReEncryptionAcknowledgedEvent(new() { Target = "sso", Count = ssos.Count, MimeHeaders = reEncryptEvent.MimeHeaders }, cancellationToken);
    }

    public async Task<RemediationActionPreProcessRpcResponse> HandleRemediationActionPreProcess(RemediationActionPreProcessRpcEvent preProcessRpcEvent,
        CancellationToken cancellationToken)
        => new()
        {
            Success = preProcessRpcEvent.Action == RemediationActionType.Email && await context.Smtps.AnyAsync(cancellationToken)
                && await context.Files.AnyAsync(file => file.Id == preProcessRpcEvent.ObjectId, cancellationToken)
        };

    public async Task HandleRemediationActionStart(RemediationActionStartEvent remediationActionStartEvent, CancellationToken cancellationToken)
    {
        var action = remediationActionStartEvent.Action;
        var objectId = remediationActionStartEvent.ObjectId;
        // Any action other than Email is recorded and reported as failed without sending anything.
        var sent = action == RemediationActionType.Email;
        if (sent)
            await notificationEventsHandler.ProcessEvent(new ObjectPostProcessedEvent { ObjectId = objectId, MimeHeaders = remediationActionStartEvent.MimeHeaders },
                EmailNotificationType.ObjectPostProcessedEvent, cancellationToken);
        // The outcome is stored before the completion event goes out, so a post-process request
        // that follows the completion finds it. A repeat for the same object and action overwrites
        // it.
        Outcomes[(objectId, action)] = sent;
        await eventBus.PublishRemediationActionCompletedEvent(new() { Action = action, ObjectId = objectId, Success = sent }, cancellationToken);
    }

    public Task<RemediationActionPostProcessRpcResponse> HandleRemediationActionPostProcess(RemediationActionPostProcessRpcEvent postProcessRpcEvent,
        CancellationToken cancellationToken)
        => Task.FromResult(new RemediationActionPostProcessRpcResponse
            { Success = Outcomes.TryGetValue((postProcessRpcEvent.ObjectId, postProcessRpcEvent.Action), out var sent) && sent });

    /// <summary>
    /// Decrypts with an AES instance built from the old key and encrypts with one built from the
    /// new key; null and empty values pass through untouched.
    /// </summary>
    private string ReEncrypt(string secret, string oldKey, string newKey)
        => string.IsNullOrEmpty(secret) ? secret : managedAesFactory.Create(newKey).Encrypt(managedAesFactory.Create(oldKey).Decrypt(secret));
}
