using System;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
  /// <summary>
  /// SDTv2 parameter set; Tguard is not part of the equality or hash.
  /// </summary>
  public class SDTv2
  {
    public UInt32 SMI                        = 0;      // Source und SINK
    public UInt32 CMThr                      = 0;      // 4
    public UInt16 Ttx_period                 = 0;      // 2
    public UInt16 Trx_period                 = 0;      // 2
    public byte UDV                          = 0;      // 1
    public byte Nrx_safe                     = 0;      // 1
    public UInt16 Tguard                     = 30;     // 2 In SDTv2 dem Telegramm nicht mit übergeben, sondern als zweiter Wert in GetMVBnetParam als Tguard

    public bool SDTValid
    {
      // Setting SDTValid false clears SMI and so makes it invalid; true keeps SMI.
      set { if (!value) SMI = 0; }
      get { return SMI != 0; }
    }

    public SDTv2 Clone()
    {
      return (SDTv2)this.MemberwiseClone();
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;
      if (Object.ReferenceEquals(this, obj))
        return true;
      // Es sind keine zwei unterschiedlichen Typen, die wir hier vergleichen
      var sdtv2 = obj as SDTv2;
      // Equality compares the parameter fields themselves (Tguard excluded).
      return ((sdtv2 != null) && SMI == sdtv2.SMI && CMThr == sdtv2.CMThr && Ttx_period == sdtv2.Ttx_period
              && Trx_period == sdtv2.Trx_period && UDV == sdtv2.UDV && Nrx_safe == sdtv2.Nrx_safe);
    }

    public override int GetHashCode()
    {
      return 0x000000 ^ SMI.GetHashCode() ^ CMThr.GetHashCode() ^ Ttx_period.GetHashCode() ^ Trx_period.GetHashCode() ^ UDV.GetHashCode() ^ Nrx_safe.GetHashCode();
    }
  }
}
