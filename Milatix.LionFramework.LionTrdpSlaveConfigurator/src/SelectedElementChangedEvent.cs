/*
 * Prism event used as its own payload to announce a selected tree element; CheckInTreeContainer
 * chooses how receiving nodes update their selection.
 */
using Microsoft.Practices.Prism.Events;
using Milatix.LionFramework.Data.Trdp;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    public class SelectedElementChangedEvent:  CompositePresentationEvent<SelectedElementChangedEvent>
    {
       public  int SelectedElementIdx { get; set; }

        public Element Element { get; set; }

        public TreeElementContainer Container { get; set; }

        public bool CheckInTreeContainer { get; set; }
    }
}
