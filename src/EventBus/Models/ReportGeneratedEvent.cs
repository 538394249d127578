/*
 * Bus message carrying a scan id. Object initializers must set ScanId.
 */
namespace Jalridex.Mddso.Notifications.EventBus.Models;

using jalridex.mdss.eventbus.common;

[Serializable]
public sealed class ReportGeneratedEvent : EventBusInternalMessage
{
    public required string ScanId { get; set; }
}
