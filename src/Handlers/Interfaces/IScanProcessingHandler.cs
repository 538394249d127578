/*
 * Declares internal handlers for three scan lifecycle events: a report being generated, an object
 * being post-processed and a scan becoming ready for external processing.
 */
using Mddso.Common.Data.Context;
using Mddso.Common.Data.Entities;
using Mddso.Common.Events;
using Microsoft.EntityFrameworkCore;
using jalridex.mdss.eventbus.common;
using Jalridex.Mddso.MdcsCommon;
using Jalridex.Mddso.MdcsCommon.RemediationUtils;
using Jalridex.Mddso.Notifications.EventBus.Claims;
using Jalridex.Mddso.Notifications.EventBus.Constants;
using Jalridex.Mddso.Notifications.EventBus.Models;

namespace Jalridex.Mddso.Notifications.Handlers.Interfaces;

internal interface IScanProcessingHandler
{
    /// <summary>
    /// Each handler takes its event object and a required cancellation token, and returns a bare
    /// Task.
    /// </summary>
    Task HandleReportGenerated(ReportGeneratedEvent reportGeneratedEvent, CancellationToken cancellationToken);
    Task HandleObjectPostProcessed(ObjectPostProcessedEvent postProcessedEvent, CancellationToken cancellationToken);
    Task HandleScanReadyForExternalProcessing(ScanReadyForExternalProcessingEvent scanReadyEvent, CancellationToken cancellationToken);
}
