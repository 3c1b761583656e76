namespace HIS.DBConnect.Entities.ExternalDataModule
{
    public class BlobFileLogs
    {
        public Guid Id { get; set; }
        public string FileName { get; set; } = string.Empty;
        public string Status { get; set; } = string.Empty;
        public string? Message { get; set; }
        public string? JsonData { get; set; }
        public DateTime CreatedOn { get; set; } = DateTime.UtcNow;
    }
}
