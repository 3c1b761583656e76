namespace HIS.Models.Dtos.Cloud
{
    public class BlobLeadDTO
    {
        public string? Name { get; set; }
        public string? MobileNumber { get; set; }
        public string? Platform { get; set; }
        public string? Department { get; set; }
        public string? Service { get; set; }
        public string? CampaignName { get; set; }
    }
}
