/*
 * Declares a single internal operation that carries out a cross-domain transfer remediation for
 * one scan under a given workflow.
 */
using System.Text.Json;
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Jalridex.Mddso.MdcsCommon;
using Jalridex.Mddso.Notifications.EventBus.Models;
using Jalridex.Mddso.Notifications.Factories;
using Jalridex.Mddso.Notifications.Models;
using Jalridex.Mddso.Notifications.Smtp;
using Microsoft.Extensions.Options;
using Mddso.Common.Events.ReEncryption;
using Mddso.Common.Models;
using MimeKit;
using jalridex.mdss.core.infrastructure;
using jalridex.mdss.eventbus.common;
using Jalridex.Mddso.Notifications.Helpers;
using Jalridex.Mddso.Notifications.Services.Interfaces;
using MimeHeaders = Jalridex.Mddso.Notifications.EventBus.Constants.MimeHeaders;
using Mddso.Common.Data.Context;
using Mddso.Common.Data.Projections;
using Microsoft.EntityFrameworkCore;
using Jalridex.Mddso.Common.Jira;
using Jalridex.Mddso.MdcsCommon.Encryption.Abstractions;
using Jalridex.Mddso.MdcsCommon.RemediationUtils;
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using Jalridex.Mddso.Security.Encryption;

namespace Jalridex.Mddso.Notifications.Handlers.Interfaces;

internal interface ICrossDomainRemediationHandler
{
    /// <summary>
    /// It takes the whole ScanComposite and has no per-file overload, so it works only at scan
    /// level; its signature matches INotificationOperator.HandleCrossDomainTransferRemediation, so
    /// an operator can forward the call unchanged.
    /// </summary>
    Task HandleCrossDomainTransferRemediation(Workflow workflow, ScanComposite scan, CancellationToken cancellationToken);
}
