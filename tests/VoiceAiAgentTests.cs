using System.Net;
using HIS.Contract.Manager.Cloud;
using HIS.DBConnect.Entities.CRMModule;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

public class VoiceAiAgentTests
{
    static Task AddLeadsAsync(IServiceProvider provider, params Lead[] leads) =>
        provider.WithDbAsync(db =>
        {
            db.Lead.AddRange(leads);
            return db.SaveChangesAsync();
        });

    static Lead NewLead(string name, bool isDelete = false) =>
        new() { Id = Guid.NewGuid(), FirstName = name, Phone = "+966501234567", IsActive = true, IsDelete = isDelete, CreatedOn = DateTime.UtcNow };

    [Fact]
    public async Task ProcessPendingCallsAsync_CallsEachNewLeadOnce()
    {
        await using var provider = await TestServices.StartAsync("voiceaitest");
        Lead first = NewLead("Sara"), second = NewLead("Omar"), deleted = NewLead("Gone", isDelete: true);
        await AddLeadsAsync(provider, first, second, deleted);

        await provider.RunAsync<IVoiceAiAgentManager>(job => job.ProcessPendingCallsAsync());

        var rows = await provider.WithDbAsync(db => db.LeadVoiceAiAgent.ToListAsync());
        Assert.Equal(new[] { first.Id, second.Id }.Order(), rows.Select(r => r.LeadId).Order());
        Assert.All(rows, r => Assert.Equal("SENT", r.Status));
        Assert.All(rows, r => Assert.False(string.IsNullOrEmpty(r.CallSid)));
        Assert.NotEqual(rows[0].CallSid, rows[1].CallSid);
        var syncTime = await provider.WithDbAsync(db => db.GetRunTimeAsync("VoiceAiAgent"));
        Assert.True(syncTime > second.CreatedOn);

        await provider.RunAsync<IVoiceAiAgentManager>(job => job.ProcessPendingCallsAsync());
        Assert.Equal(2, await provider.WithDbAsync(db => db.LeadVoiceAiAgent.CountAsync()));

        // Only leads created after the sync time are called next.
        var later = NewLead("Later");
        await AddLeadsAsync(provider, later);
        await provider.RunAsync<IVoiceAiAgentManager>(job => job.ProcessPendingCallsAsync());
        Assert.Equal(later.Id, await provider.WithDbAsync(db => db.LeadVoiceAiAgent.Where(r => r.LeadId != first.Id && r.LeadId != second.Id).Select(r => r.LeadId).SingleAsync()));
    }

    class AnswerHandler(HttpStatusCode status, string body) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent(body) });
    }

    [Theory]
    [InlineData(HttpStatusCode.InternalServerError, "line busy")]
    [InlineData(HttpStatusCode.OK, """{"status": "queued"}""")]
    public async Task ProcessPendingCallsAsync_StoresErrorWhenNoCallIsPlaced(HttpStatusCode status, string body)
    {
        await using var provider = await TestServices.StartAsync("voiceaierror" + (int)status, services =>
            services.ConfigureHttpClientDefaults(client => client.ConfigurePrimaryHttpMessageHandler(() => new AnswerHandler(status, body))));
        var lead = NewLead("Sara");
        await AddLeadsAsync(provider, lead);

        await provider.RunAsync<IVoiceAiAgentManager>(job => job.ProcessPendingCallsAsync());

        var row = await provider.WithDbAsync(db => db.LeadVoiceAiAgent.SingleAsync());
        Assert.Equal((lead.Id, "ERROR", null, body), (row.LeadId, row.Status, row.CallSid, row.Response));
    }
}
