namespace HIS.Contract.Manager.Cloud
{
    public interface IBlobLeadManager
    {
        Task<List<(string FileName, string JsonContent, DateTimeOffset? lastModified)>> FetchJsonsAsync(DateTime? lastRun);
    }
}
