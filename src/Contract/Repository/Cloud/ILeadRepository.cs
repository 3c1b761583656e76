using HIS.DBConnect.Entities.CRMModule;

namespace HIS.Contract.Repository.Cloud
{
    public interface ILeadRepository
    {
        Task<Guid?> GetLeadStatusIdAsync();
        Task<Guid?> GetLeadSourceIdSocialMediaAsync();
        Task<List<string>> GetExistingMobilesAsync(List<string> mobiles);
        Task InsertLeadsAsync(List<Lead> leads);
    }
}
