using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
    /// <summary>
    /// The ports of one NSDB. PortList order is the save order of the traffic store and the
    /// sink-time supervision records.
    /// </summary>
    public class PortContainer : NsdbVMBase
    {
        readonly ObservableCollection<Port> _PortList = new ObservableCollection<Port>();

        public PortContainer(NSDB owner)
        {
            Owner = owner;
        }

        public NSDB Owner { get; private set; }

        public override string MenuEntryName { get { return "Ports"; } }

        public ObservableCollection<Port> PortList { get { return _PortList; } }

        /// <summary>Sources before sinks, each by address.</summary>
        public IEnumerable<Port> SortedPortList { get { return _PortList.OrderBy(p => p.Type).ThenBy(p => p.Address).ToList(); } }

        public System.Collections.IEnumerable PortListSortedView { get { return SortedPortList; } }

        public IEnumerable<Port> Sources { get { return _PortList.Where(p => p.Type == PortType.Source); } }
        public IEnumerable<Port> Sinks { get { return _PortList.Where(p => p.Type == PortType.Sink); } }

        public void AddPort(Port port)
        {
            _PortList.Add(port);
        }

        public void RemovePort(Port port)
        {
            _PortList.Remove(port);
        }

        /// <summary>The port with this address, or null.</summary>
        public Port GetPort(ushort address)
        {
            return _PortList.FirstOrDefault(p => p.Address == address);
        }

        /// <summary>
        /// True while a port holds an SDTv2 guard time other than the fixed 30 that the file view
        /// model enforces on open.
        /// </summary>
        public bool IsDirtySDTv2Config()
        {
            return _PortList.Any(p => p.SDTv2Ref != null && p.SDTv2Ref.Tguard != 30);
        }

        /// <summary>
        /// Ports that carry the same safe message (same non-zero SMI) must have equal SDTv2
        /// parameters.
        /// </summary>
        public bool SDTv2Equals()
        {
            foreach (var group in _PortList.Where(p => p.SDTv2Checked).GroupBy(p => p.SDTv2Ref.SMI))
            {
                var first = group.First().SDTv2Ref;
                if (group.Any(p => !first.Equals(p.SDTv2Ref)))
                    return false;
            }
            return true;
        }
    }
}
