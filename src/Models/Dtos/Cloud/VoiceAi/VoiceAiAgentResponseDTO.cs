using System.Text.Json.Serialization;

namespace HIS.Models.Dtos.Cloud.VoiceAi
{
    public class VoiceAiAgentResponseDTO
    {
        [JsonPropertyName("call_sid")]
        public string? CallSid { get; set; }
    }
}
