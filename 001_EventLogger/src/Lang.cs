namespace AACE.Localization
{
    public enum Lang
    {
        Undefined,
        Pl,
        En,
        De,
        EN = En,
        DE = De
    }
}
