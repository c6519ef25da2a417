/*
 * Declares a communication parameter view model with a settable id, QOS, TTL and retries, plus
 * read-only header text.
 */
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    public interface IComParameterViewModel
    {
        uint Id { get; set; }
        uint QOS { get; set; }
        uint TTL { get; set; }
        uint Retries { get; set; }
        string HeaderIdent { get; }
    }
}
