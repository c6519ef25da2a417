/*
 * Declares one dataset element as a view sees it. Name, data type, array size, scale, unit and
 * diagnostic port type are settable, while offset and header text are read-only.
 */
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    using Data.Trdp;
    public interface IDatasetViewModel
    {
        string ElementName { get; set; }
        TdbDataType ElementType { get; set; }
        uint ArraySize { get; set; }
        int ElementOffset { get; }
        float ElementScale { get; set; }
        string ElementUnit { get; set; }

        string HeaderIdent { get; }
        DiagnosticPortType DiagPortType { get; set; }
    }
}
