namespace HIS.Models.Dtos.Cloud.VoiceAi
{
    public class VoiceAiLeadRequestDTO
    {
        public string lead_id { get; set; } = string.Empty;
        public string? name { get; set; }
        public string number { get; set; } = string.Empty;
        public string SpecialtyInterest { get; set; } = string.Empty;
        public string? description { get; set; }
    }
}
