using HIS.Contract.Repository.Cloud;
using HIS.DBConnect;
using HIS.DBConnect.Entities.CRMModule;
using Microsoft.EntityFrameworkCore;

namespace HIS.Cloud.Repo.Repository
{
    public class VoiceAiAgentRepository : IVoiceAiAgentRepository
    {
        private const string JobName = "VoiceAiAgent";
        private readonly CloudDbContext _context;

        public VoiceAiAgentRepository(CloudDbContext context)
        {
            _context = context;
        }

        /// <summary>Active, undeleted leads created after the last sync; all of them before the first.</summary>
        public async Task<List<Lead>> GetPendingLeadsAsync()
        {
            var lastSync = await _context.GetRunTimeAsync(JobName);
            return await _context.Lead
                .Where(l => l.IsActive && !l.IsDelete && (lastSync == null || l.CreatedOn > lastSync))
                .ToListAsync();
        }

        public async Task AddLeadVoiceAiAgentAsync(Guid leadId, string? callSid, string status, string response)
        {
            _context.LeadVoiceAiAgent.Add(new LeadVoiceAiAgent
            {
                Id = Guid.NewGuid(),
                LeadId = leadId,
                CallSid = callSid,
                Status = status,
                Response = response
            });
            await _context.SaveChangesAsync();
        }

        public Task UpdateSyncTimeAsync() => _context.SetRunTimeAsync(JobName, DateTime.UtcNow);
    }
}
