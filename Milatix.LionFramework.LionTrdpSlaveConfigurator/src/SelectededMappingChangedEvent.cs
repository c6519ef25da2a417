/*
 * Prism event used as its own payload, carrying an IO slot, offset and ComID plus a command that
 * can end or clear selection.
 */
using Microsoft.Practices.Prism.Events;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    public class SelectededMappingChangedEvent : CompositePresentationEvent<SelectededMappingChangedEvent>
    {

        public  int Offset { get; set; }
        public  int Slot { get; set; }
        public  uint ComID { get; set; }
        public spezialCommand CMD { get; set; }
    }
        }
