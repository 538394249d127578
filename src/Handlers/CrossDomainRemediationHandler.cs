/*
 * Starts a cross-domain transfer only by publishing an event with the scan's id and the workflow's
 * target domain.
 */
using Jalridex.Mddso.Notifications.EventBus;
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Entities;

namespace Jalridex.Mddso.Notifications.Handlers;

internal class CrossDomainRemediationHandler(IEventBusService eventBus) : ICrossDomainRemediationHandler
{
    public Task HandleCrossDomainTransferRemediation(Workflow workflow, ScanComposite scan, CancellationToken cancellationToken)
        => eventBus.PublishStartCrossDomainTransferEvent(new() { ScanId = scan.Id, TargetDomain = workflow.CrossDomainTarget }, cancellationToken);
}
