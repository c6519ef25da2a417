/*
 * Prism event that carries a RequestMenuEntryEventArgs payload rather than an instance of itself.
 */
namespace Milatix.LionFramework.Infrastructure
{
    public class RequestModuleMenuEntry : Microsoft.Practices.Prism.Events.CompositePresentationEvent<RequestMenuEntryEventArgs>
    {

    }
}
