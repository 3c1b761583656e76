namespace HIS.DBConnect.Entities.CRMModule
{
    public class Lead
    {
        public Guid Id { get; set; }
        public string FirstName { get; set; } = string.Empty;
        public string? LastName { get; set; }
        public string? Phone { get; set; }
        public string? Description { get; set; }
        public string? SpecialtyInterest { get; set; }
        public string? LeadType { get; set; }
        public string? LifecycleStage { get; set; }
        public int LeadScore { get; set; }
        public bool IsConverted { get; set; }
        public bool IsActive { get; set; }
        public bool IsDelete { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid TenantId { get; set; }
        public Guid EntityId { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid OwnerId { get; set; }
        public Guid? LeadStatusId { get; set; }
        public Guid? LeadSourceId { get; set; }
        public string? Service { get; set; }
        public string? Campaign { get; set; }
    }
}
