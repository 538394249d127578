// Stand-in for the system's shared data library: the entities and the EF Core context that this service reads and
// writes, with only the members that it calls. The schema is created from this model.
using Mddso.Common.Data.Composites.ScanCompositeBase;
using Mddso.Common.Data.Entities;
using Mddso.Common.Data.Entities.ExtendedEntities;
using Mddso.Common.Data.Projections;
using Mddso.Common.Models;
using jalridex.mdss.core.infrastructure;
using Microsoft.EntityFrameworkCore;

namespace Mddso.Common.Models
{
    public enum ProtocolType { S3 = 1, Smb = 2, Sftp = 3 }
}

namespace jalridex.mdss.core.infrastructure
{
    public enum StorageVendorType { AmazonS3 = 1, AzureBlob = 2, FileShare = 3 }
}

namespace Mddso.Common.Data.Entities
{
    public class Smtp { public int Id { get; set; } public string Host { get; set; } public int Port { get; set; } public string Username { get; set; } public string Password { get; set; } public string Sender { get; set; } public bool AttachReport { get; set; } }
    public class Sso { public int Id { get; set; } public string ClientId { get; set; } public string ClientSecret { get; set; } }
    public class Teams { public int Id { get; set; } public string Name { get; set; } public string WebhookUrl { get; set; } }
    [Owned] public class TeamsRemediation { public int TeamsId { get; set; } }
    [Owned] public class JiraRemediation { public string Url { get; set; } public string Username { get; set; } public string ApiToken { get; set; } public string ProjectKey { get; set; } public string IssueType { get; set; } }
    public class Workflow
    {
        public string Id { get; set; }
        public string TenantId { get; set; }
        public string EmailRecipients { get; set; }
        public JiraRemediation JiraRemediation { get; set; }
        public TeamsRemediation TeamsRemediation { get; set; }
        public string CopyDestination { get; set; }
        public bool SoftDelete { get; set; }
        public bool PackageDelete { get; set; }
        public string CrossDomainTarget { get; set; }
    }
}

namespace Mddso.Common.Data.Projections
{
    public class ScanCompositeProjectionSql { public string Id { get; set; } }
    [Owned] public class AdditionalProperties { public string ScanName { get; set; } public string StorageName { get; set; } }
    public class FileDto { public string Id { get; set; } public string ScanId { get; set; } public string Name { get; set; } public string Path { get; set; } public string Hash { get; set; } }
}

namespace Mddso.Common.Data.Composites.ScanCompositeBase
{
    public class ScanComposite : ScanCompositeProjectionSql
    {
        public string WorkflowId { get; set; }
        public ProtocolType ProtocolType { get; set; }
        public StorageVendorType VendorType { get; set; }
        public AdditionalProperties AdditionalProperties { get; set; }
        public string ReportPath { get; set; }
        public string JiraTicketUrl { get; set; }
        public string Statistics { get; set; }
    }
}

namespace Mddso.Common.Data.Entities.ExtendedEntities
{
    public class FileWithScanResult : FileDto { public bool Infected { get; set; } public string ParentId { get; set; } public string JiraTicketUrl { get; set; } }
    public class ArchiveFileWithScanResult : FileWithScanResult { public string Statistics { get; set; } }
}

namespace Mddso.Common.Data.Context
{
    public class MddsoDbContext(DbContextOptions<MddsoDbContext> options) : DbContext(options)
    {
        public DbSet<Smtp> Smtps => Set<Smtp>();
        public DbSet<Sso> Ssos => Set<Sso>();
        public DbSet<Teams> Teams => Set<Teams>();
        public DbSet<Workflow> Workflows => Set<Workflow>();
        public DbSet<ScanComposite> Scans => Set<ScanComposite>();
        public DbSet<FileWithScanResult> Files => Set<FileWithScanResult>();
        public DbSet<ArchiveFileWithScanResult> Archives => Set<ArchiveFileWithScanResult>();
    }
}
