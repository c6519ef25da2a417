/*
 * Declares a bus interface view model's editable network id, name and IP strings, plus read-only
 * header text.
 */
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    public interface IBusInterfaceViewModel
    {
        string HeaderIdent { get; }
        byte NetworkId { get; set; }
        string Name { get; set; }
        string HostIP { get; set; }
        string LeaderIP { get; set; }
    }
}
