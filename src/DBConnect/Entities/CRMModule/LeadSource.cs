namespace HIS.DBConnect.Entities.CRMModule
{
    public class LeadSource
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = string.Empty;
    }
}
