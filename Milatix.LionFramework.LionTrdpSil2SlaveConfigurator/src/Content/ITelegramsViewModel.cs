/*
 * Declares a telegram entry with a name, communication and parameter identifiers, parameter and
 * direction enums, and a read-only header identifier.
 */
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
  public interface ITelegramsViewModel
  {
    string Name { get; set; }
    uint ComId { get; set; }
    uint ComParameterId { get; set; }
    Parameters Parameter { get; set; }
    Directions Direction { get; set; }
    string HeaderIdent { get; }
  }
}
