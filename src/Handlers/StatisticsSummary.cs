/*
 * Holds a total file count and an infected file count.
 */
namespace Jalridex.Mddso.Notifications.Handlers;

public record StatisticsSummary(int TotalFiles, int InfectedFiles);
