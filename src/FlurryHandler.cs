using FlurrySDK;

/// <summary>
/// Holds the analytics session that the game logs its events to; it is made once, with the
/// handler.
/// </summary>
public class FlurryHandler : Singleton<FlurryHandler>
{
    private const string apiKey = "YOUR_FLURRY_API_KEY";

    public FlurryAnalytics service = new FlurryAnalytics(apiKey);

    protected FlurryHandler() { }
}
