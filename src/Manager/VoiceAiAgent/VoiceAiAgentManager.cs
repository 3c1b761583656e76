/*
 * Sends each pending lead to the voice agent service and records the outcome for that lead.
 * ProcessPendingCallsAsync loads pending leads and posts one request per lead. It then stores a
 * row with status ERROR or SENT, together with the raw response body. A failure on one lead is
 * logged and the loop moves on. The sync time is updated after the loop, and an exception outside
 * the per-lead handling is logged rather than thrown.
 */
using HIS.Contract.Manager.Cloud;
using HIS.Contract.Repository.Cloud;
using HIS.DBConnect.Entities.CRMModule;
using HIS.Models.Dtos.Cloud.VoiceAi;
using Microsoft.Extensions.Logging;
using System.Net.Http.Json;
using System.Text.Json;

namespace HIS.Cloud.Manager.Manager.VoiceAiAgent
{
    public class VoiceAiAgentManager : IVoiceAiAgentManager
    {
      
        private readonly IVoiceAiAgentRepository _repo;
        private readonly HttpClient _httpClient;
        private readonly ILogger<VoiceAiAgentManager> _logger;
        /// <summary>
        /// Created once and reused for every parse. Response property names match the DTO
        /// regardless of case.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonOpts = new() { PropertyNameCaseInsensitive = true };

        public VoiceAiAgentManager(IVoiceAiAgentRepository repo, HttpClient httpClient, ILogger<VoiceAiAgentManager> logger)
        {
            _repo = repo;
            _httpClient = httpClient;
            _logger = logger;
        }

        public async Task ProcessPendingCallsAsync()
        {
            try
            {
                _logger.LogInformation("ProcessPendingCallsAsync started.");

                var leads = await _repo.GetPendingLeadsAsync();

                // An empty or null result ends the run here, before the sync time is updated.
                if (leads == null || !leads.Any())
                {
                    _logger.LogInformation("No new leads found.");
                    return;
                }

                _logger.LogInformation("{Count} pending leads mili.", leads.Count);

                foreach (var lead in leads)
                {
                    try
                    {
                        // A null Phone or SpecialtyInterest is sent as an empty string; the
                        // description is passed as stored.
                        var payload = new VoiceAiLeadRequestDTO
                        {
                            lead_id = lead.Id.ToString(),
                            name = lead.FirstName,
                            number = lead.Phone ?? string.Empty,
                            SpecialtyInterest = lead.SpecialtyInterest ?? string.Empty,
                            description = lead.Description
                        };

                        // This is a relative path, resolved against the base address set when the
                        // typed client was registered.
                        var response = await _httpClient.PostAsJsonAsync("/trigger-bulk-calls", payload);
                        // The body is read before the status check, so both the error and success
                        // rows can store it.
                        var responseContent = await response.Content.ReadAsStringAsync();
                       
                        if (!response.IsSuccessStatusCode)
                        {
                            _logger.LogWarning("API failed for LeadId: {LeadId} | Response: {Response}", lead.Id, responseContent);

                            await _repo.AddLeadVoiceAiAgentAsync(
                                leadId: lead.Id,
                                callSid: null,
                                status: "ERROR",
                                response: responseContent);

                            continue;
                        }

                        // A success body that is not valid JSON throws here and goes to the inner
                        // catch, so that lead gets no stored row.
                        var agentResponse = JsonSerializer.Deserialize<VoiceAiAgentResponseDTO>(responseContent, _jsonOpts);
                        string? callSid = agentResponse?.CallSid;

                        // A success status without a call id is still recorded as ERROR.
                        if (string.IsNullOrEmpty(callSid))
                        {
                            _logger.LogWarning("call_sid  for LeadId: {LeadId} | Response: {Response}", lead.Id, responseContent);

                            await _repo.AddLeadVoiceAiAgentAsync(
                                leadId: lead.Id,
                                callSid: null,
                                status: "ERROR",
                                response: responseContent);

                            continue;
                        }


                        await _repo.AddLeadVoiceAiAgentAsync(
                             leadId: lead.Id,
                             callSid: callSid,
                             status: "SENT",
                             response: responseContent);

                      


                        _logger.LogInformation("Call triggered — LeadId: {LeadId} | CallSid: {CallSid}",
                            lead.Id, callSid);
                    }
                    catch (Exception innerEx)
                    {
                        // This catches failures from the request, the parse or the repository
                        // write for one lead; the other leads still run.
                        _logger.LogError(innerEx, "Error processing LeadId: {LeadId}", lead.Id);
                    }
                }

                // This line runs even when every lead failed, as long as the loop itself
                // completed.
                await _repo.UpdateSyncTimeAsync();

                _logger.LogInformation("ProcessPendingCallsAsync completed.");

              
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller sees a normal completion.
                _logger.LogError(ex, "Error in ProcessPendingCallsAsync");
              
            }
        }
    }
}
