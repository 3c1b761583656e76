namespace HIS.Models.Enumerations.CRMEnums
{
    public enum LifecycleStageEnum
    {
        Subscriber
    }
}
