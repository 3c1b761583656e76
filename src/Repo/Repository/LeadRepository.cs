using HIS.Contract.Repository.Cloud;
using HIS.DBConnect;
using HIS.DBConnect.Entities.CRMModule;
using Microsoft.EntityFrameworkCore;

namespace HIS.Cloud.Repo.Repository
{
    public class LeadRepository : ILeadRepository
    {
        private readonly CloudDbContext _context;

        public LeadRepository(CloudDbContext context)
        {
            _context = context;
        }

        public Task<Guid?> GetLeadStatusIdAsync() =>
            _context.LeadStatus.Where(s => s.Name == "New").Select(s => (Guid?)s.Id).FirstOrDefaultAsync();

        public Task<Guid?> GetLeadSourceIdSocialMediaAsync() =>
            _context.LeadSource.Where(s => s.Name == "Social Media").Select(s => (Guid?)s.Id).FirstOrDefaultAsync();

        public Task<List<string>> GetExistingMobilesAsync(List<string> mobiles) =>
            _context.Lead.Where(l => l.Phone != null && mobiles.Contains(l.Phone))
                .Select(l => l.Phone!).Distinct().ToListAsync();

        public async Task InsertLeadsAsync(List<Lead> leads)
        {
            _context.Lead.AddRange(leads);
            await _context.SaveChangesAsync();
        }
    }
}
