/*
 * Prism event with no members; subscribers receive an instance of this class as the payload.
 */
namespace Milatix.LionFramework.Infrastructure
{
    public class SplashScreenCloseEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<SplashScreenCloseEvent>
    {
    }
}
