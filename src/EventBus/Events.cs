/*
 * Maps event names to the message-bus settings that each subscription or publication uses: a
 * queue, an exchange, an exchange type and a routing key. The string constants serve as dictionary
 * keys, and GetOptions looks them up in the static Options table, which is built once when the
 * class is first used. Most entries are direct exchanges with a fresh QueueOptions. A few are
 * built by fanout helpers that take only a queue and an exchange name.
 */
namespace Jalridex.Mddso.Notifications.EventBus;

using global::Mddso.Common;
using global::Mddso.Common.Events;
using jalridex.mdss.eventbus.common;

/// <summary>
/// All the constants are compile-time values, so the Options initializer can use them whatever
/// order they are declared in.
/// </summary>
public static class Events
{
    //From scan service
    public const string ScanCompleted = "ScanCompletedEvent";
    //From User handler
    public const string NewUser = "NewUser";
    public const string UpdatedUser = "UpdatedUser";

    /// <summary>
    /// Private keys cannot be named outside this class, but GetOptions still returns their entries
    /// when it is given the same literal string.
    /// </summary>
    private const string AddNewScanSchedule = "AddNewScanSchedule";
    private const string RemoveScansFromScheduler = "RemoveScansFromScheduler";
    private const string VerifySecurityChecklist = "VerifySecurityChecklist";
    public const string RequestResetPassword = "RequestResetPassword";
    public const string ResetPasswordCompleted = "ResetPasswordCompleted";
    public const string TestSmtpConnection = "TestSmtpConnection";
    public const string TestTeamsConnection = "TestTeamsConnection";
    /// <summary>
    /// The lookup key is the constant's value, not its name, and the values differ in style. For
    /// example, ScanCompleted is looked up as "ScanCompletedEvent" while NewUser is just "NewUser",
    /// so GetOptions needs the exact string.
    /// </summary>
    public const string ObjectPostProcessedEvent = "ObjectPostProcessedEvent";
    /// <summary>
    /// Unlike most of its neighbours, this key maps to a fanout competing-consumer configuration
    /// built by a factory method, not to a direct exchange with a routing key.
    /// </summary>
    public const string FilePostProcessedEvent = "FilePostProcessedEvent";
    public const string StorageDbQueryEvent = "StorageDbQueryEvent";
    public const string ReportGeneratedEvent = "ReportGeneratedEvent";
    private const string UpdateSecurityChecklistActivation = "UpdateSecurityChecklistActivation";
    private const string EnableAllSecurityChecklistItems = "EnableAllSecurityChecklistItems";
    private const string AddLog = "AddLog";

    private const string RetrieveLogs = "RetrieveLogs";
    /// <summary>
    /// Its routing key in the table is scan_ready_for_processing, which does not match the key's
    /// own name.
    /// </summary>
    public const string ScanReadyForExternalProcessingEvent = "ScanReadyForExternalProcessingEvent";
    private const string CleanupLogs = "CleanupLogs";
    private const string ModifyExternalLogger = "ModifyExternalLogger";
    private const string RetrieveExternalLoggers = "RetrieveExternalLoggers";

    // RevertEncryptedObject
    private const string RequestRevertEncryptedObject = "RequestRevertEncryptedObjectEvent";
    /// <summary>
    /// This is the completion counterpart of RequestRevertEncryptedObject, bound to the
    /// remediations_gateway exchange rather than gateway_remediations.
    /// </summary>
    private const string RevertEncryptedObjectCompletedApi = "RevertEncryptedObjectCompletedApiEvent";

    private const string ComputeChartDataApi = "ComputeChartDataApiEvent";
    private const string LicenseDataApi = "LicenseDataApiEvent";
    private const string ShutDownRemediationsService = "ShutDownRemediationsServiceEvent";

    /// <summary>
    /// ReEncryptSmtp and ReEncryptSso share the re_encrypt_commands exchange. Their routing keys,
    /// smtp and sso, keep the two command streams in separate queues.
    /// </summary>
    public const string ReEncryptSmtp = "ReEncryptSmtpEvent";
    public const string ReEncryptSso = "ReEncryptSsoEvent";

    /// <summary>
    /// Builds a direct-exchange option set with a new QueueOptions. For example,
    /// ("re_encrypt_smtp_queue", "re_encrypt_commands", "smtp") yields that queue and exchange,
    /// type direct and routing key smtp. Within this table only the re-encryption entries use it,
    /// and the other entries spell out the same constructor call inline.
    /// </summary>
    public static EventBusOptions GetDirectEventBusOptions(string queueName, string exchange, string routingKey)
    {
        return new EventBusOptions(queueName, exchange, "direct", routingKey, new QueueOptions());
    }

    /// <summary>
    /// Uses the dictionary indexer, so a key missing from Options throws KeyNotFoundException
    /// rather than returning null, and a null key throws ArgumentNullException.
    /// </summary>
    public static EventBusOptions GetOptions(string key)
    {
        return Options[key];
    }

    /// <summary>
    /// The collection initializer calls Add for each entry, so a duplicate key, including
    /// DetailedScanEvents.DeleteScanArchiveEvent, would make type initialization throw and
    /// GetOptions fail. Several entries share an exchange and differ only by routing key. For
    /// example, gateway_notification carries test_smtp_connection, test_teams_connection,
    /// reset_password and reset_password_completed.
    /// </summary>
    private static readonly Dictionary<string, EventBusOptions> Options = new Dictionary<string, EventBusOptions>()
    {
        //GATEWAY
        { AddNewScanSchedule, new EventBusOptions("add_new_scan_schedule_queue", "gateway_dispatcher", "direct", "add_new_scan_schedule", new QueueOptions()) },
        { RemoveScansFromScheduler, new EventBusOptions("delete_scan_schedule_queue", "gateway_dispatcher", "direct", "delete_scan_schedule", new QueueOptions()) },

        //DISPATCHER
        { ScanCompleted, new EventBusOptions("scan_completed_queue", "dispatcher_notification", "direct", "scan_completed", new QueueOptions()) },

        //HANDLER NOTIFICATION
        { NewUser, new EventBusOptions("new_user_queue", "notification", "direct","new_user", new QueueOptions()) },
        { UpdatedUser, new EventBusOptions("updated_user_queue", "notification", "direct","updated_user", new QueueOptions()) },
        { TestSmtpConnection, new EventBusOptions("test_smtp_connection_queue", "gateway_notification", "direct", "test_smtp_connection", new QueueOptions()) },
        { TestTeamsConnection, new EventBusOptions("test_teams_connection_queue", "gateway_notification", "direct", "test_teams_connection", new QueueOptions()) },

        //SECURITY CHECKLIST
        { VerifySecurityChecklist, new EventBusOptions("verify_security_checklist_queue", "security_checklist", "direct", "verify_security_checklist", new QueueOptions()) },
        { RequestResetPassword, new EventBusOptions("reset_password_queue", "gateway_notification", "direct", "reset_password", new QueueOptions()) },
        { ResetPasswordCompleted, new EventBusOptions("reset_password_completed_queue", "gateway_notification", "direct", "reset_password_completed", new QueueOptions()) },

        //SECURITY CHECKLIST
        { UpdateSecurityChecklistActivation, new EventBusOptions("update_security_checklist_activation_queue", "security_checklist", "direct", "update_security_checklist_activation", new QueueOptions()) },
        { EnableAllSecurityChecklistItems, new EventBusOptions("enable_all_security_checklist_items_queue", "security_checklist", "direct", "enable_all_security_checklist_items", new QueueOptions()) },

        //LOGGING
        { AddLog, new EventBusOptions("add_log_queue", "add_log", "direct", "add_log", new QueueOptions()) },
        { RetrieveLogs, new EventBusOptions("retrieve_logs_queue", "gateway_logging", "direct", "retrieve_logs", new QueueOptions()) },
        { CleanupLogs, new EventBusOptions("cleanup_logs_queue", "dispatcher_logging", "direct", "cleanup_logs", new QueueOptions()) },
        { ModifyExternalLogger, new EventBusOptions("modify_external_logger_queue", "gateway_logging", "direct", "modify_external_logger", new QueueOptions()) },
        { RetrieveExternalLoggers, new EventBusOptions("retrieve_external_loggers_queue", "gateway_logging", "direct", "retrieve_external_loggers", new QueueOptions()) },

        // Remediations
        { RequestRevertEncryptedObject, new EventBusOptions("revert_encrypted_object_start_queue", "gateway_remediations", "direct", "revert_encrypted_file_start", new QueueOptions()) },
        { RevertEncryptedObjectCompletedApi, new EventBusOptions("revert_encrypted_file_completed_api_queue", "remediations_gateway", "direct", "revert_encrypted_file_completed_api", new QueueOptions()) },
        { ComputeChartDataApi, new EventBusOptions("compute_chart_data_api_queue", "dispatcher_gateway", "direct", "compute_chart_data_api", new QueueOptions()) },
        { LicenseDataApi, new EventBusOptions("license_data_api_queue", "dispatcher_gateway", "direct", "license_data_api", new QueueOptions()) },
        { ObjectPostProcessedEvent, new EventBusOptions("object_post_processed_queue", "remediations_notification", "direct", "object_post_processed", new QueueOptions()) },
        {
            FilePostProcessedEvent,
            EventBusOptions.ForFanoutCompetingConsumer("mddso_notifications_file_post_processed_queue", "file_post_processed_exchange")
        },
        { ShutDownRemediationsService, new EventBusOptions( "shutdown_queue", "gateway_remediations", "direct", "shutdown_remediations_service", new QueueOptions())},

        // Storages
        { StorageDbQueryEvent, new EventBusOptions( "storage_db_query_queue", "storages", "direct", "storage_db_query", new QueueOptions())},

        // Report Gateway => MDDSO Notifications
        { ReportGeneratedEvent, new EventBusOptions("report_generated_queue", "to_notification", "direct", "report_generated", new QueueOptions()) },

        // MDDSO Notification => MDSS Remediations
        { ScanReadyForExternalProcessingEvent, new EventBusOptions("scan_ready_for_external_processing_queue", "notifications", "direct", "scan_ready_for_processing", new QueueOptions())},

        // Re-encryption
        { ReEncryptSmtp, GetDirectEventBusOptions("re_encrypt_smtp_queue", "re_encrypt_commands", "smtp")},
        { ReEncryptSso, GetDirectEventBusOptions("re_encrypt_sso_queue", "re_encrypt_commands", "sso")},

        // Delete Scanned file
        { DetailedScanEvents.DeleteScanArchiveEvent, DetailedScanEvents.GetFanoutEventBusOptions("delete_scanned_file_queue", "scan_fanout") }
    };
}
