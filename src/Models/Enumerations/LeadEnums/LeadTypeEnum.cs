namespace HIS.Models.Enumerations.LeadEnums
{
    public enum LeadTypeEnum
    {
        Lead
    }
}
