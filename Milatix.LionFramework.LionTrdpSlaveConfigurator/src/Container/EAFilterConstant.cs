namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container
{
    /// <summary>
    /// One choice of an I/O module's filter configuration area: the text shown, the byte written
    /// into the module parameter and the filter value it stands for (-1 for "filter").
    /// </summary>
    public class EAFilterConstant
    {
        public EAFilterConstant(string ident, byte bValue, short constantValue)
        {
            Ident = ident;
            this.bValue = bValue;
            ConstantValue = constantValue;
        }

        public string Ident { get; private set; }

        public byte bValue { get; private set; }

        public short ConstantValue { get; private set; }

        public override string ToString() => Ident;
    }
}
