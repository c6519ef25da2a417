namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Application-wide limits and constants, with their defaults in this one place. Resolved from the service
    /// locator; without a registered instance each Resolve builds one with these defaults.
    /// </summary>
    public class AppProperties
    {
        /// <summary>L-Bus² telegram overhead per direction of a SIL0 / SIL2 module.</summary>
        public int Sil0HeaderLength { get; set; } = 9;
        public int Sil2HeaderLength { get; set; } = 13;

        /// <summary>L-Bus timing: the bus time is max(LBusFactor · LBusTimePerByte_us · bits, MaxLBusTime_us).</summary>
        public double MaxLBusTime_us { get; set; } = 1000;
        public double LBusTimePerByte_us { get; set; } = 0.5;
        public double LBusFactor { get; set; } = 1.2;

        /// <summary>TDB format versions written for SIL0 / SIL2 target devices (low byte used).</summary>
        public int MajorVersionSil0 { get; set; } = 1;
        public int MinorVersionSil0 { get; set; } = 0;
        public int MajorVersionSil2 { get; set; } = 1;
        public int MinorVersionSil2 { get; set; } = 0;

        /// <summary>TRDP configuration limits.</summary>
        public int MaxCountTelegrams { get; set; } = 32;
        public int MaxCountDatasets { get; set; } = 32;
        public int MaxCountDatasetsElementsSil0 { get; set; } = 128;
        public int MaxCountDatasetsElementsSil2 { get; set; } = 64;
        public int MaxCountComParameters { get; set; } = 16;
        public int MaxCountMappingsSil0 { get; set; } = 256;
        public int MaxCountMappingsSil2 { get; set; } = 128;

        /// <summary>Recipient and subject of the quotation request e-mail.</summary>
        public string SalesEmailRecipient { get; set; } = "sales@example.com";
        public string SalesEmailSubject { get; set; } = "Quotation request";
    }
}
