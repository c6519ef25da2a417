/*
 * Prism event with a RequestMenuEntryEventArgs payload and no members of its own.
 */
namespace Milatix.LionFramework.Infrastructure
{
    public class RequestProcessForMultiProgMenuEntry : Microsoft.Practices.Prism.Events.CompositePresentationEvent<RequestMenuEntryEventArgs>
    {
    }
}
