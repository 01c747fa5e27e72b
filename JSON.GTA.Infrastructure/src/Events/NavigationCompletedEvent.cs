using Microsoft.Practices.Prism.Events;

namespace JSON.GTA.Infrastructure.Events
{
    /// <summary>
    /// Published with the platform's name when a platform has shown a shop; the other platforms
    /// then uncheck their entries.
    /// </summary>
    public class NavigationCompletedEvent : CompositePresentationEvent<string>
    {
    }
}
