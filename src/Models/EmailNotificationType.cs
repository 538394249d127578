/*
 * Numbering starts at 1, so the default value 0 names no member.
 */
namespace Jalridex.Mddso.Notifications.Models;

public enum EmailNotificationType
{
    ReportGenerated = 1,
    ObjectPostProcessedEvent = 2,
    ResetPassword = 3,
    ResetPasswordCompleted = 4
}
