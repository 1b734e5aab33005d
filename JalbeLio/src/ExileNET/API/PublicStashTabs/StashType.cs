namespace ExileNET.API.PublicStashTabs
{
    /// <summary>
    /// The "stashType" of a public stash tab.
    /// </summary>
    public enum StashType
    {
        Unknown,
        NormalStash,
        PremiumStash,
        QuadStash,
        CurrencyStash,
        MapStash,
        FragmentStash,
        DivinationCardStash,
        EssenceStash,
        UniqueStash,
        DelveStash,
        BlightStash,
        MetamorphStash,
        DeliriumStash
    }
}
