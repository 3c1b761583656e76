// Stand-in for the voice AI calling server, which places the real phone calls. It places none:
// it logs the call it would place and answers with a new call id, as the library expects.
using System.Text.Json;

var app = WebApplication.CreateBuilder(args).Build();

app.MapPost("/trigger-bulk-calls", (JsonElement lead, ILogger<Program> logger) =>
{
    var callSid = "CA" + Guid.NewGuid().ToString("N");
    logger.LogInformation("Would call {Lead} as {CallSid}", lead.GetRawText(), callSid);
    return Results.Ok(new Dictionary<string, string> { ["call_sid"] = callSid });
});

app.Run();
