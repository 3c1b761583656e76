using HIS.DBConnect.Entities.CRMModule;
using HIS.DBConnect.Entities.ExternalDataModule;
using Microsoft.EntityFrameworkCore;

namespace HIS.DBConnect
{
    public class CloudDbContext : DbContext
    {
        public CloudDbContext(DbContextOptions<CloudDbContext> options) : base(options) { }

        public DbSet<Lead> Lead => Set<Lead>();
        public DbSet<LeadStatus> LeadStatus => Set<LeadStatus>();
        public DbSet<LeadSource> LeadSource => Set<LeadSource>();
        public DbSet<LeadVoiceAiAgent> LeadVoiceAiAgent => Set<LeadVoiceAiAgent>();
        public DbSet<BlobFileLogs> BlobFileLogs => Set<BlobFileLogs>();
        public DbSet<JobRunTime> JobRunTime => Set<JobRunTime>();

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<LeadStatus>().HasData(
                new LeadStatus { Id = new Guid("2d1c6a0e-5b7f-4c1e-9a53-0f4e8b7a1c01"), Name = "New" });
            modelBuilder.Entity<LeadSource>().HasData(
                new LeadSource { Id = new Guid("2d1c6a0e-5b7f-4c1e-9a53-0f4e8b7a1c02"), Name = "Social Media" });
        }

        /// <summary>The last run time stored for a job, or null before its first run.</summary>
        public Task<DateTime?> GetRunTimeAsync(string jobName) =>
            JobRunTime.Where(j => j.JobName == jobName).Select(j => (DateTime?)j.LastRunTime).FirstOrDefaultAsync();

        public async Task SetRunTimeAsync(string jobName, DateTime runTime)
        {
            var row = await JobRunTime.FindAsync(jobName);
            if (row == null)
                JobRunTime.Add(new JobRunTime { JobName = jobName, LastRunTime = runTime });
            else
                row.LastRunTime = runTime;
            await SaveChangesAsync();
        }
    }
}
