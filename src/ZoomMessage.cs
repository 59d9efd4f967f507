/// <summary>
/// State of the zoom hint: how many times it was shown (kept in the settings file) and whether a
/// checkpoint reload should skip it.
/// </summary>
public static class ZoomMessage
{
    public static int timesShown = 0;
    public static bool dontShowOnReloadCheckpoint = false;
}
