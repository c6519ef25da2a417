/*
 * Prism event with no members, published with an instance of itself as payload.
 */
namespace Milatix.LionFramework.Infrastructure
{
    public class ExitApplicationEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<ExitApplicationEvent>
    {
    }
}
