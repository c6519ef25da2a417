using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Milatix.LionFramework.Data.Trdp;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator
{
    public static class TrdpDataIdTypeTextDefinitions
    {
#if DEBUG
        [SuppressMessage("ReSharper", "InconsistentNaming")]
#endif
        public static readonly List<string> HeaderTypeLabels = new List<string>{"TYPE", "END_TYPE"};

#if DEBUG
        [SuppressMessage("ReSharper", "InconsistentNaming")]
#endif
        public static readonly List<string> HeaderStructLabels = new List<string>{"STRUCT", "END_STRUCT"};
    }

}
