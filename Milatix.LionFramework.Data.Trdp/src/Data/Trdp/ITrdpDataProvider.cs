/*
 * Contract for reading a NodeProperties object from text and writing one back.
 */
using System.IO;

namespace Milatix.LionFramework.Data.Trdp
{
    public interface ITrdpDataProvider
    {
        NodeProperties Read(TextReader textReader);
        void Write(NodeProperties device, TextWriter textWriter);
    }
}
