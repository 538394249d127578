// Stand-in for the system's shared event-bus libraries: the messages and responses that this service sends and
// receives, with only the members that it calls.
using jalridex.mdss.eventbus.common;
using Mddso.Common.Data.Entities;
using Jalridex.Mddso.MdcsCommon.RemediationUtils;

namespace jalridex.mdss.eventbus.common
{
    public class EventBusInternalMessage { public Dictionary<string, string> MimeHeaders { get; set; } = []; }
    public record QueueOptions(bool Durable = true, bool Exclusive = false, bool AutoDelete = false);
    public record EventBusOptions(string QueueName, string Exchange, string ExchangeType, string RoutingKey, QueueOptions QueueOptions)
    {
        public static EventBusOptions ForFanoutCompetingConsumer(string queueName, string exchange) => new(queueName, exchange, "fanout", "", new QueueOptions());
    }
}

namespace Mddso.Common.RpcResponses
{
    public class RpcResponse { public bool Success { get; set; } public string Message { get; set; } }
    public class StorageDbQueryRpcResponse : RpcResponse;
    public class TestTeamsConnectionRpcResponse : RpcResponse;
}

namespace Mddso.Common.Events
{
    public static class DetailedScanEvents
    {
        public const string DeleteScanArchiveEvent = nameof(DeleteScanArchiveEvent);
        public static EventBusOptions GetFanoutEventBusOptions(string queueName, string exchange) => EventBusOptions.ForFanoutCompetingConsumer(queueName, exchange);
    }
    public class TestSmtpRpcEvent : EventBusInternalMessage { public Smtp SmtpConfig { get; set; } public string Recipient { get; set; } }
    public class ScanCompletedFanoutEvent : EventBusInternalMessage { public string ScanId { get; set; } }
    public class ScanCompletedFanoutResponse : RpcResponses.RpcResponse;
    public class StorageDbQueryMessage : EventBusInternalMessage;
    public class DeleteScannedFilesEvent : EventBusInternalMessage { public string ScanId { get; set; } }
}

namespace Mddso.Common.Events.CrossDomain
{
    public class StartCrossDomainTransferEvent : EventBusInternalMessage { public string ScanId { get; set; } public string TargetDomain { get; set; } }
}

namespace Mddso.Common.Events.ResetPassword
{
    public class ResetPasswordEvent : EventBusInternalMessage;
    public class ResetPasswordCompletedEvent : EventBusInternalMessage;
}

namespace Mddso.Common.Events.Teams
{
    public enum TeamsConnectionTestTypes { Settings = 1, Remediation = 2 }
    public class TestTeamsConnectionEvent : EventBusInternalMessage { public Data.Entities.Teams TeamsConnection { get; set; } public TeamsConnectionTestTypes TestType { get; set; } }
}

namespace Mddso.Common.Events.ReEncryption
{
    public class ReEncryptSmtpEvent : EventBusInternalMessage { public string OldKey { get; set; } public string NewKey { get; set; } }
    public class ReEncryptSsoEvent : EventBusInternalMessage { public string OldKey { get; set; } public string NewKey { get; set; } }
    public class DataReEncryptionAcknowledgedEvent : EventBusInternalMessage { public string Target { get; set; } public int Count { get; set; } }
}

namespace Mddso.Common.Events.MdssRemediations
{
    public class RequestCopyFilesRemediationEvent : EventBusInternalMessage { public string ScanId { get; set; } public string Destination { get; set; } }
    public class RequestCopyFileRemediationEvent : RequestCopyFilesRemediationEvent { public string FileId { get; set; } }
    public class RequestDeleteFilesRemediationEvent : EventBusInternalMessage { public string ScanId { get; set; } }
    public class RequestDeleteFileRemediationEvent : RequestDeleteFilesRemediationEvent { public string FileId { get; set; } public bool SoftDelete { get; set; } }
    public class RemediationActionEvent : EventBusInternalMessage { public RemediationActionType Action { get; set; } public string ObjectId { get; set; } }
    public class RemediationActionPreProcessRpcEvent : RemediationActionEvent;
    public class RemediationActionStartEvent : RemediationActionEvent;
    public class RemediationActionPostProcessRpcEvent : RemediationActionEvent;
    public class RemediationActionCompletedEvent : RemediationActionEvent { public bool Success { get; set; } }
    public class RemediationActionPreProcessRpcResponse : RpcResponses.RpcResponse;
    public class RemediationActionPostProcessRpcResponse : RpcResponses.RpcResponse;
}

namespace Jalridex.Mddso.MdcsCommon.RemediationUtils
{
    public enum RemediationActionType { Email = 1 }
}
