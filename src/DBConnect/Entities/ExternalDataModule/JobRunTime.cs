using System.ComponentModel.DataAnnotations;

namespace HIS.DBConnect.Entities.ExternalDataModule
{
    public class JobRunTime
    {
        [Key]
        public string JobName { get; set; } = string.Empty;
        public DateTime LastRunTime { get; set; }
    }
}
