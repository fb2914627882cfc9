namespace Tender.Helpers
{
    /// <summary>
    /// Enumerations of the tender pages.
    /// </summary>
    public static class TendersEnum
    {
    }
}
