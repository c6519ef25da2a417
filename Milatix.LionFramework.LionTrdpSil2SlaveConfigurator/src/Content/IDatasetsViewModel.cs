/*
 * Declares a dataset list entry with a settable name and id and a read-only header.
 */
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    public interface IDatasetsViewModel
    {
        string Name { get; set; }
        uint Id { get; set; }

        string HeaderIdent { get; }
    }
}
