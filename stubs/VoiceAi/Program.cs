// Stand-in for the voice AI calling server, which places the real phone calls. It places none:
// it logs the call it would place and answers with a new call id, as the library expects. A lead
// without a number cannot be called and is refused.
using System.Text.Json;

var app = WebApplication.CreateBuilder(args).Build();

app.MapPost("/trigger-bulk-calls", (JsonElement lead, ILogger<Program> logger) =>
{
    if (string.IsNullOrEmpty(lead.GetProperty("number").GetString()))
        return Results.BadRequest("no number to call");
    var callSid = "CA" + Guid.NewGuid().ToString("N");
    logger.LogInformation("Would call {Lead} as {CallSid}", lead.GetRawText(), callSid);
    return Results.Ok(new Dictionary<string, string> { ["call_sid"] = callSid });
});

app.Run();
