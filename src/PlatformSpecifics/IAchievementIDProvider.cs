namespace PlatformSpecifics
{
    /// <summary>
    /// The platform's achievement IDs, by achievement index.
    /// </summary>
    public interface IAchievementIDProvider
    {
        object this[int idIdx] { get; }

        int Count { get; }
    }
}
