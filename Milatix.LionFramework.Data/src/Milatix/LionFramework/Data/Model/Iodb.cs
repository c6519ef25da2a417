using System;
using System.Collections.ObjectModel;

namespace Milatix.LionFramework.Data.Model
{
    /// <summary>
    /// An IO station: the root of an .iodb file.
    /// </summary>
    public class Iodb
    {
        public Iodb()
        {
            SectionNumber = string.Empty;
            IoStationAddress = string.Empty;
            IoStationNumber = string.Empty;
            Vehicle = string.Empty;
            LddVersion = string.Empty;
            Author = string.Empty;
            Version = string.Empty;
            ProjectName = string.Empty;
            Comment = string.Empty;
            Lines = new ObservableCollection<Line>();
        }

        public string ProjectName { get; set; }

        public string Vehicle { get; set; }

        public string SectionNumber { get; set; }

        public string IoStationNumber { get; set; }

        public string IoStationAddress { get; set; }

        public string Version { get; set; }

        public string Author { get; set; }

        public string Comment { get; set; }

        /// <summary> Version of the LDD catalogue the devices were taken from. </summary>
        public string LddVersion { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime LastUpdateDate { get; set; }

        /// <summary> Result of the last validation when the file was saved. </summary>
        public bool IsValid { get; set; }

        public ObservableCollection<Line> Lines { get; set; }
    }
}
