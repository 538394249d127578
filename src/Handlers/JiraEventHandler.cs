/*
 * Opens a Jira issue listing infected files, for a whole scan or a single file, and saves the
 * returned issue reference on the scan or file row. Both ProcessEvent overloads share CreateIssue.
 * CreateIssue renders the summary and file list as an Atlassian Document Format description and
 * posts it with basic authentication.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using Jalridex.Mddso.Common.Jira;
using Jalridex.Mddso.Notifications.Constants;
using Jalridex.Mddso.Notifications.Handlers.Interfaces;
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Context;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Microsoft.EntityFrameworkCore;

namespace Jalridex.Mddso.Notifications.Handlers;

internal class JiraEventHandler(MddsoDbContext context, HttpClient httpClient) : IJiraEventHandler
{
    public async Task ProcessEvent(ScanComposite scan, Workflow workflow, JiraRemediation jiraRemediation, CancellationToken cancellationToken = default)
    {
        // Only this scan's infected files are listed. With none, the issue is still created, with
        // a summary such as "Scan Weekly: 0 infected files".
        var files = await context.Files.Where(file => file.ScanId == scan.Id && file.Infected).ToListAsync(cancellationToken);
        scan.JiraTicketUrl = await CreateIssue(jiraRemediation, $"Scan {scan.AdditionalProperties?.ScanName}: {files.Count} infected files", files, cancellationToken);
        await context.SaveChangesAsync(cancellationToken);
    }

    public async Task ProcessEvent(FileWithScanResult file, ScanComposite scan, Workflow workflow, JiraRemediation jiraRemediation,
        CancellationToken cancellationToken = default)
    {
        // The single file is listed as given, without checking its Infected flag.
        file.JiraTicketUrl = await CreateIssue(jiraRemediation, $"Scan {scan.AdditionalProperties?.ScanName}: {file.Name}", [file], cancellationToken);
        await context.SaveChangesAsync(cancellationToken);
    }

    private async Task<string> CreateIssue(JiraRemediation jira, string summary, List<FileWithScanResult> files, CancellationToken cancellationToken)
    {
        // Absolute URLs become text with a link mark so they are clickable; any other value stays
        // plain text.
        static object Text(string value) => Uri.IsWellFormedUriString(value, UriKind.Absolute)
            ? new { type = JiraComponents.Text, text = value, marks = new[] { new { type = JiraComponents.Link, attrs = new { href = value } } } }
            : new { type = JiraComponents.Text, text = value };
        // One table row whose cells, header or body cells chosen by cellType, each hold a
        // paragraph with one text node.
        static object Row(string cellType, params string[] values) => new
        {
            type = JiraComponents.TableRow,
            content = values.Select(value => new { type = cellType, content = new[] { new { type = JiraComponents.Paragraph, content = new[] { Text(value) } } } })
        };
        // A level-2 heading, a count line and a table whose File and Path header row is prepended
        // before one row per file.
        var description = new
        {
            type = "doc",
            version = 1,
            content = new object[]
            {
                new { type = JiraComponents.Heading, attrs = new { level = 2 }, content = new[] { Text(summary) } },
                new { type = JiraComponents.Paragraph, content = new[] { Text($"{files.Count} files with a finding:") } },
                new { type = JiraComponents.Table, content = files.Select(file => Row(JiraComponents.TableCell, file.Name, file.Path)).Prepend(Row(JiraComponents.TableHeader, "File", "Path")) }
            }
        };
        using var request = new HttpRequestMessage(HttpMethod.Post, $"{jira.Url}/rest/api/3/issue")
        {
            Content = JsonContent.Create(new { fields = new { project = new { key = jira.ProjectKey }, summary, issuetype = new { name = jira.IssueType }, description } })
        };
        // Basic authentication carries the Base64 of username:token encoded in UTF-8.
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{jira.Username}:{jira.ApiToken}")));
        var response = await httpClient.SendAsync(request, cancellationToken);
        // A non-success status throws HttpRequestException; otherwise the Self value of the
        // response body is returned and stored.
        return (await response.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<JiraIssue>(cancellationToken)).Self;
    }
}
