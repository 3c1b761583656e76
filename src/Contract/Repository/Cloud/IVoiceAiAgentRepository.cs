using HIS.DBConnect.Entities.CRMModule;

namespace HIS.Contract.Repository.Cloud
{
    public interface IVoiceAiAgentRepository
    {
        Task<List<Lead>> GetPendingLeadsAsync();
        Task AddLeadVoiceAiAgentAsync(Guid leadId, string? callSid, string status, string response);
        Task UpdateSyncTimeAsync();
    }
}
