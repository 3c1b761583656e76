namespace HIS.Contract.Manager.Cloud
{
    public interface ILeadImportManager
    {
        Task SyncDataAsync();
    }
}
