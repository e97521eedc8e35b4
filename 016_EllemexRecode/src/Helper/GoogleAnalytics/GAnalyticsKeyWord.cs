namespace Ellemex.Recode.Helper.GoogleAnalytics
{
    /// <summary>
    /// Key words of the analytics events.
    /// </summary>
    public static class GAnalyticsKeyWord
    {
    }
}
