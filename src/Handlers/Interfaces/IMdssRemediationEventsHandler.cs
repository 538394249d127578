/*
 * Declares an internal handler that subscribes to a group of remediation events. It handles
 * ReEncryptSmtpEvent and ReEncryptSsoEvent as well as the three stages of a remediation action:
 * pre-process, start and post-process. The pre-process and post-process handlers return RPC
 * response objects, while start and both re-encryption handlers return a bare Task.
 */
using System.Web;
using Mddso.Common.Data.Context;
using Mddso.Common.Data.Entities;
using Mddso.Common.Events.MdssRemediations;
using Mddso.Common.Events.ReEncryption;
using Microsoft.EntityFrameworkCore;
using MimeKit;
using Mddso.Common.Models;
using Jalridex.Mddso.MdcsCommon;
using Jalridex.Mddso.MdcsCommon.RemediationUtils;
using Jalridex.Mddso.Notifications.Factories;
using Jalridex.Mddso.Notifications.Helpers;
using Jalridex.Mddso.Notifications.Factories.Interfaces;
using jalridex.mdss.core.infrastructure;
using jalridex.mdss.database.common;
using jalridex.mdss.eventbus.common;
using Jalridex.Mddso.MdcsCommon.Encryption.Abstractions;
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using Jalridex.Mddso.Notifications.Models;
using Jalridex.Mddso.Notifications.Smtp;
using EventConstants = Jalridex.Mddso.Notifications.EventBus.Constants;
using MimeHeaders = Jalridex.Mddso.Notifications.EventBus.Constants.MimeHeaders;
using Jalridex.Mddso.Security.Encryption;

namespace Jalridex.Mddso.Notifications.Handlers.Interfaces;

internal interface IMdssRemediationEventsHandler
{
    /// <summary>
    /// It returns void, so callers get no task to await, and the token is supplied once, when
    /// subscribing.
    /// </summary>
    void SubscribeToMdssRemediationEvents(CancellationToken cancellationToken);

    Task HandleReEncryptSmtp(ReEncryptSmtpEvent reEncryptEvent,
        CancellationToken cancellationToken);

    Task HandleReEncryptSso(ReEncryptSsoEvent reEncryptEvent,
        CancellationToken cancellationToken);

    /// <summary>
    /// Pre-process and post-process return a response object, so their callers get a reply and not
    /// just completion.
    /// </summary>
    Task<RemediationActionPreProcessRpcResponse> HandleRemediationActionPreProcess(
        RemediationActionPreProcessRpcEvent preProcessRpcEvent,
        CancellationToken cancellationToken);

    Task HandleRemediationActionStart(RemediationActionStartEvent remediationActionStartEvent,
        CancellationToken cancellationToken);

    Task<RemediationActionPostProcessRpcResponse> HandleRemediationActionPostProcess(
        RemediationActionPostProcessRpcEvent postProcessRpcEvent, CancellationToken cancellationToken);
}
