namespace HIS.DBConnect.Entities.CRMModule
{
    public class LeadStatus
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = string.Empty;
    }
}
