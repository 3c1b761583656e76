using HIS.Contract.Repository.Cloud;
using HIS.DBConnect;
using HIS.DBConnect.Entities.ExternalDataModule;
using Microsoft.EntityFrameworkCore;

namespace HIS.Cloud.Repo.Repository
{
    public class JobRepository : IJobRepository
    {
        private const string JobName = "LeadImport";
        private readonly CloudDbContext _context;

        public JobRepository(CloudDbContext context)
        {
            _context = context;
        }

        public Task<DateTime?> GetLastRunTimeAsync() => _context.GetRunTimeAsync(JobName);

        public Task<bool> IsFileAlreadyProcessedAsync(string fileName) =>
            _context.BlobFileLogs.AnyAsync(l => l.FileName == fileName);

        public async Task InsertFileLogsAsync(List<BlobFileLogs> logs)
        {
            _context.BlobFileLogs.AddRange(logs);
            await _context.SaveChangesAsync();
        }

        public Task UpdateLastRunTimeAsync(DateTime runTime) => _context.SetRunTimeAsync(JobName, runTime);
    }
}
