/*
 * Prism event whose payload is a RequestMenuEntryEventArgs, the same type used by the other
 * menu-entry request events.
 */
using System.Windows.Controls;
using System.Windows;

namespace Milatix.LionFramework.Infrastructure
{
    public class RequestNewFileMenuEntry : Microsoft.Practices.Prism.Events.CompositePresentationEvent<RequestMenuEntryEventArgs>
    {

    }
}
