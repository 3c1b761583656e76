namespace HIS.Contract.Manager.Cloud
{
    public interface IVoiceAiAgentManager
    {
        Task ProcessPendingCallsAsync();
    }
}
