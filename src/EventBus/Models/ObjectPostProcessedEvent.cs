/*
 * Bus message carrying the id of one post-processed object. ObjectId is not marked required.
 */
namespace Jalridex.Mddso.Notifications.EventBus.Models;

using jalridex.mdss.eventbus.common;

[Serializable]
public sealed class ObjectPostProcessedEvent : EventBusInternalMessage
{
    public string ObjectId { get; set; }
}
