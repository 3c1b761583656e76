using HIS.DBConnect.Entities.ExternalDataModule;

namespace HIS.Contract.Repository.Cloud
{
    public interface IJobRepository
    {
        Task<DateTime?> GetLastRunTimeAsync();
        Task<bool> IsFileAlreadyProcessedAsync(string fileName);
        Task InsertFileLogsAsync(List<BlobFileLogs> logs);
        Task UpdateLastRunTimeAsync(DateTime runTime);
    }
}
