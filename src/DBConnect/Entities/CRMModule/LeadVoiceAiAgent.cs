namespace HIS.DBConnect.Entities.CRMModule
{
    public class LeadVoiceAiAgent
    {
        public Guid Id { get; set; }
        public Guid LeadId { get; set; }
        public string? CallSid { get; set; }
        public string Status { get; set; } = string.Empty;
        public string? Response { get; set; }
        public DateTime CreatedOn { get; set; } = DateTime.UtcNow;
    }
}
