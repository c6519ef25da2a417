/*
 * Converts between a binary NSDB file and an in-memory list of NSDB objects, each holding modules,
 * ports, PV names and signals. Saving builds the whole file in an NSDBFileWriter: a two-byte count
 * prefix, then for each NSDB a checksum block and a run of typed, length-prefixed records whose
 * lengths and checksums are patched by seeking back. The file is written only if no error and no
 * SDTv2 warning came up. Loading checks the prefix, then reads NSDBs one after another until the
 * reader is empty. Each NSDB is rebuilt with modules from the device database first, then ports,
 * then the PV names and signals that refer to them. Most problems are gathered as results in
 * ResultSet objects instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Milatix.LionFramework.Data.Enum;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Results;


namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
    /// <summary>
    /// Results from both directions land in ResultSet objects; each NSDB also keeps its own result
    /// set in NSDBResultSet, while the method return carries the merged set.
    /// </summary>
    public class NSDBCollection
    {
        /// <summary>
        /// Serves twice: as the upper bound for the NSDB count decoded from the file prefix, and as
        /// the width of the Vehicle and IOStationNumber strings in the header record, on which
        /// writer and reader must agree.
        /// </summary>
        public const int SumNSDBNumberMax = 16;

        /// <summary>
        /// Holds the NSDBs in insertion order; SaveNSDBFile writes them in this order, and
        /// LoadNSDBFile appends to it without clearing what is already there.
        /// </summary>
        private ObservableCollection<NSDB> _NSDBList;

        public NSDBCollection()
        {
            _NSDBList = new ObservableCollection<NSDB>();
        }

        /// <summary>
        /// Builds a new instance on every read, so callers never share one object; both dirty flags
        /// start true, so a fresh set counts as unsaved and as lacking a current safety checksum.
        /// </summary>
        public static NSDB EmptyNSDB
        {
            get
            {
                return new NSDB()
                {
                    IsDirty = true,
                    IsDirtySafetyCSum = true
                };
            }
        }

        public ObservableCollection<NSDB> NSDBList
        {
            get { return _NSDBList; }
        }

        /// <summary>
        /// Raised with the flag of the single NSDB whose dirty state changed, not with the combined
        /// IsDirty of the collection.
        /// </summary>
        public event Action<bool> IsDirtyChanged;
        /// <summary>
        /// Subscribes before inserting so the collection forwards this NSDB's dirty changes; an
        /// NSDB put straight into NSDBList is not subscribed, and its changes are not forwarded.
        /// </summary>
        public void AddNSDB(NSDB nsdb)
        {
            nsdb.IsDirtyChanged += _nsdb_IsDirtyChanged;
            _NSDBList.Add(nsdb);
        }


        /// <summary>
        /// Unsubscribes so a removed NSDB no longer raises IsDirtyChanged here; removing an NSDB
        /// that is not in the list only detaches the handler.
        /// </summary>
        public void RemoveNSDB(NSDB nsdb)
        {
            nsdb.IsDirtyChanged -= _nsdb_IsDirtyChanged;
            _NSDBList.Remove(nsdb);
        }

        /// <summary>
        /// Reads as true when any NSDB is dirty and as false for an empty list; setting it writes
        /// the same value to every NSDB, which is how saving raises or clears the flag for the
        /// whole file at once.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                var bRes = false;
                foreach (var item in NSDBList)
                {
                    bRes |= item.IsDirty;
                }
                return bRes;
            }
            set
            {
                foreach (var item in NSDBList)
                {
                    item.IsDirty = value;
                }
            }
        }

        /// <summary>
        /// Relays the value unchanged; the collection-wide state is available through IsDirty.
        /// </summary>
        void _nsdb_IsDirtyChanged(bool obj)
        {
            if (IsDirtyChanged != null)
                IsDirtyChanged(obj);
        }




        /// <summary>
        /// Writes every NSDB into one in-memory buffer and saves it to sFName only at the end, so
        /// when an error or an SDTv2 warning stops the save, nothing is written to sFName. With
        /// bSaveAsSecureNSDBFile false, the safety checksum field is written as zero and
        /// IsDirtySafetyCSum is left as it is. Checksums, lengths and HeaderNSDBLength are stored
        /// back onto each NSDB even when the file is not written.
        /// </summary>
        public ResultSet SaveNSDBFile(string sFName, bool bSaveAsSecureNSDBFile = false)
        {
            var rs = new ResultSet();
            var swof = new NSDBFileWriter();

            // The count goes out as a character code, count plus '0', and twice so LoadNSDBFile
            // can compare the two bytes; three NSDBs give two bytes of 0x33, and ten give ':'
            // because the code simply continues past '9'.
            swof.WriteUI8((byte)(NSDBList.Count + '0'));
            swof.WriteUI8((byte)(NSDBList.Count + '0'));

            foreach (var nsdb in NSDBList)
            {
                var rsNSDB = new ResultSet();
                // ----------------------------------------------------------------------
                // Bevor der Datensatz zurückgeschrieben wird, wird auf Dirty des PortContainer hin geprüft und ggf. wird die Datei wieder zurück geschrieben
                var bIsSDTv2PCCollectionDirty = nsdb.PC.IsDirtySDTv2Config();
                // A dirty SDTv2 configuration becomes a warning in this NSDB's results and marks
                // every NSDB dirty; the warning later keeps the buffer from being saved.
                if (nsdb.PC != null && bIsSDTv2PCCollectionDirty)
                {
                    var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.SDTv2ConfigDirty);
                    res.Filename = sFName;
                    rsNSDB.Add(res);
                    this.IsDirty = bIsSDTv2PCCollectionDirty;
                }
                // ----------------------------------------------------------------------

                // Position szwischenspeichern
                var iStartWriterPos = swof.Position;

                // The block start is kept so lengths and checksums can be patched by seeking back.
                // The four plus two zero bytes reserve the slots for the safety checksum and the
                // byte checksum, and the second reset below makes the byte sum start at the header
                // record, matching LoadSingleNSDB, which resets its sum right after reading these
                // six bytes.
                swof.ByteSumReset();

                // dummy Safety-Checksum (Is computed at recordends(eof))
                swof.WriteUI32(0);

                // dummy Checksum (Is computed at recordends(eof))
                swof.WriteUI16(0);


                // new Checksum-Block
                swof.ByteSumReset();

                #region Header-Record
                // Header record: type, fixed length, a zero placeholder for the whole NSDB length
                // patched later, the two application IDs, the version bytes and the date as year,
                // month and day.
                swof.WriteUI16((ushort)NSDBRecordType.HeaderRecord);
                swof.WriteUI16((ushort)NSDBHeaderRec.StaticByteLength);

                // skip NSDB-Telegrammlaenge 
                swof.WriteUI16(0);

                swof.WriteUI16(nsdb.NsdbHdr.AppID);


                swof.WriteUI16(nsdb.NsdbHdr.VehicleAppID);

                swof.WriteUI8(nsdb.NsdbHdr.nVersionHigh);
                swof.WriteUI8(nsdb.NsdbHdr.nVersionLow);
                swof.WriteUI16((ushort)nsdb.NsdbHdr.Datum.Year);
                swof.WriteUI8((byte)nsdb.NsdbHdr.Datum.Month);
                swof.WriteUI8((byte)nsdb.NsdbHdr.Datum.Day);


                // Both strings use the width SumNSDBNumberMax, which is what LoadSingleNSDB reads
                // when the header length equals StaticByteLength; the older short header ends
                // before them.
                swof.WriteString(nsdb.NsdbHdr.Vehicle, SumNSDBNumberMax);
                swof.WriteString(nsdb.NsdbHdr.IOStationNumber, SumNSDBNumberMax);
                #endregion

                #region Signal-Record
                // These record writers report into the overall rs, not into rsNSDB, so their
                // warnings do not reach NSDBResultSet.
                SaveSignalsRecord(swof, ref rs, nsdb.PC);
                #endregion

                #region Traffic-Store + Sink-Time-Super.-Record
                // Written by one call so the traffic-store port descriptors and the sink-time
                // tacks share one port order, which the loader relies on when it pairs them by
                // index.
                SaveTrafficStoreAndSSTRecord(swof, ref rs, nsdb);
                #endregion

                #region MVB-Controller-Record
                // The MVB controller fields are written in the exact order LoadSingleNSDB reads
                // them, and the loader reads Reserved back as 22 bytes.
                swof.WriteUI16((ushort)NSDBRecordType.MVBControllerRecord);
                swof.WriteUI16((ushort)NSDBMVBCRecord.StaticByteLength);

                swof.WriteUI16(nsdb.MVBCRec.TrafficStoreID);
                swof.WriteUI32(nsdb.MVBCRec.StartAdress);
                swof.WriteUI16(nsdb.MVBCRec.MemConf);
                swof.WriteUI16(nsdb.MVBCRec.MessageOffset);
                swof.WriteUI16(nsdb.MVBCRec.MasterframeOffset);
                swof.WriteUI16(nsdb.MVBCRec.LineConf);
                swof.WriteUI16(nsdb.MVBCRec.TreplyConf);
                swof.WriteUI16(nsdb.MVBCRec.DeviceAddress);
                swof.WriteBytes(nsdb.MVBCRec.Reserved);
                #endregion

                #region PV-Namen-Record
                SavePVNamesRecord(swof, ref rs, nsdb);
                #endregion

                #region Record Versionsinfo

                // Version record: ID, a type word always written as 0 that the loader reads and
                // drops, then the file name in a 12-character field.
                swof.WriteUI16((ushort)NSDBRecordType.VersionRecord);
                swof.WriteUI16((ushort)NSDBVersionRec.StaticByteLength);

                swof.WriteUI16(nsdb.VersionRec.ID);
                swof.WriteUI16(0); // Versionstype Allways 0

                // Pads with NUL characters or truncates so the name has exactly 12 characters, as
                // the loader's NextString(12) expects; a null name becomes 12 NULs, and
                // "config.nsdb" (11 characters) gets one NUL.
                var sFileName = nsdb.VersionRec.Filename ?? "";
                while (sFileName.Length < 12) sFileName += "\0";
                if (sFileName.Length > 12) sFileName = sFileName.Substring(0, 12);

                swof.WriteString(sFileName);
                #endregion Record Versionsinfo

                #region Trailer-Record
                // The trailer carries only its type and a length of 4, the size of those two
                // fields, so it has no data; the loader stops reading this NSDB when it meets it.
                swof.WriteUI16((ushort)NSDBRecordType.TrailerRecord);
                swof.WriteUI16((ushort)4);
                #endregion Trailer

                // compute and write header length
                var lBit = swof.Position - iStartWriterPos;
                // lBit counts the whole block from the safety checksum through the trailer. The
                // seek skips the safety checksum (4), the byte checksum (2), the header type (2)
                // and the header length (2) to land on the NSDB length placeholder; a 600-byte
                // block writes 600 there.
                swof.Seek(iStartWriterPos + 4 + 2 + 2 + 2, SeekOrigin.Begin);
                swof.WriteUI16((ushort)lBit);
                nsdb.HeaderNSDBLength = (int)lBit;

                // compute and write CSum
                var CSum = swof.ByteSum;
                // The byte checksum goes into the 2-byte slot after the 4-byte safety field.
                swof.Seek(iStartWriterPos + 4, SeekOrigin.Begin);
                swof.WriteUI16(CSum);
                nsdb.CSum = CSum;

                // compute and write safety CSum
                swof.Seek(iStartWriterPos, SeekOrigin.Begin);
                UInt32 CSumSafety = 0x00;
                if (bSaveAsSecureNSDBFile)
                {
                    // Covers lBit minus 4 bytes starting after the safety field, so it includes
                    // the byte checksum and the NSDB length patched just before; the loader resets
                    // its safety sum right after reading the safety field and so checks the same
                    // span.
                    CSumSafety = swof.SafetyChecksum(iStartWriterPos + 4, lBit - 4);
                    nsdb.IsDirtySafetyCSum = false;
                }
                // Stored on the NSDB and written at the block start, where the writer was placed
                // before the branch; it is zero in non-secure mode.
                nsdb.SafetyCSum = CSumSafety;
                swof.WriteUI32(CSumSafety);

                // Back to the end so the next NSDB is appended after this one.
                swof.Seek(0, SeekOrigin.End);

                // ----------------------------------------------------------------------
                // Nach dem schreiben des NSDB-Record wird dieses wieder eingelsesen und geprüft ob die geschriebenen Daten mit der Collection übereinstimmen
                // das kann notwendig sein wenn intern in der Collection ID's umsortiert werden
                // wenn das geschehen ist und die Collection noch flag als Dirty versehen sind, wird dieses hier nocheinmal geprüft
                // ggf. wird die Datei dann zurückgeschrieben
                var bIsNotSDTv2Equals = nsdb.PC.SDTv2Equals();
                // The name stands as it is: the value is true when SDTv2Equals reports a match,
                // and the warning is raised when it does not.
                if (nsdb.PC != null && !bIsNotSDTv2Equals)
                {
                    var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.SDTv2ConfigDirty);
                    res.Filename = sFName;
                    rsNSDB.Add(res);
                    this.IsDirty = !bIsNotSDTv2Equals;
                }
                // ----------------------------------------------------------------------


                nsdb.NSDBResultSet = rsNSDB;
                // The NSDB keeps its own results; merging them into rs lets an error here end the
                // loop, so later NSDBs are not written and the file is not saved.
                rs.Add(rsNSDB);
                nsdb.SaveWebServerVersion();

                if (rs.Condition == ResultCondition.Error)
                    break;
            }

            // Saving proceeds only without errors; an SDTv2 warning alone also blocks the write,
            // as handled below.
            if (rs.Condition != ResultCondition.Error)
            {
                // Abfangen bzw. Ausgabe wenn ein Problem bzgl. der PortContainer Dirty festgestellt wird.
                var sdtv2Warnings = rs.Results.Where(r => r is Result_NSDB_Load &&
                    r.Condition == ResultCondition.Warning &&
                    ((Result_NSDB_Load)r).Reason == ResultReason_NSDB_Load.SDTv2ConfigDirty).ToList();

                // Shows only the first matching warning, in a modal message box, and skips
                // writing, so the collection stays dirty and the caller receives rs with the
                // warnings.
                if (sdtv2Warnings.Any())
                {
                    var firstWarning = sdtv2Warnings.FirstOrDefault();
                    MessageBox.Show(firstWarning.ResultDescription, "SDTv2 configurations are incorrect", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    // IsDirty is cleared only when SaveToFile reports success.
                    if (swof.SaveToFile(sFName))
                        this.IsDirty = false;
                }
            }

            return rs;
        }

        /// <summary>
        /// Appends the NSDBs read from sFName to the collection without clearing earlier entries.
        /// Loading stops at the first NSDB that raises an error, keeping the NSDBs already added,
        /// and the returned set carries all results.
        /// </summary>
        public ResultSet LoadNSDBFile(string sFName)
        {
            var rs = new ResultSet();
            var iNSDBCount = 0;

            // A null reader means the file could not be opened; this is the only early return, and
            // nothing is added.
            var reader = NSDBFileReader.Open(sFName);

            if (reader == null)
            {
                var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.CantOpenFile);
                res.Filename = sFName;
                rs.Add(res);
                return rs;
            }

            // Files above 16 * 1024 - 256 = 16128 bytes are reported but still read.
            if (reader.Length > 16 * 1024 - 256)
            {
                var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.FileSizeExceeded);
                res.Filename = sFName;
                res.ErrValue = reader.Length;
                rs.Add(res);
            }

            // The two prefix bytes are the duplicated count written by SaveNSDBFile; a difference
            // is only a warning.
            var c1 = reader.NextUI8();
            var c2 = reader.NextUI8();
            if (c1 != c2)
            {
                var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.SumNSDBNumberMismatch);
                res.Filename = sFName;
                rs.Add(res);
            }

            // Reverses the encoding of the count: '3' (0x33) minus '0' gives 3. Values outside
            // 1..SumNSDBNumberMax are reported, but the loop below reads NSDBs until the data runs
            // out regardless of this number.
            var iChecksum = c1 - '0';

            if (iChecksum < 1 || iChecksum > SumNSDBNumberMax)
            {
                var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.SumNSDBNumberWrong);
                res.Filename = sFName;
                res.ErrValue = iChecksum;
                rs.Add(res);
            }

            try
            {
            // At least one NSDB is read, and reading continues while bytes remain.
            do
            {
                var rsNSDB = new ResultSet();
                // LoadSingleNSDB returns null when its results contain an error; the check right
                // after the merge stops before that null is used.
                var nsdb = LoadSingleNSDB(reader, ref rsNSDB);
                rs.Add(rsNSDB);

                if (rs.Condition == ResultCondition.Error)
                    break;

                nsdb.NSDBResultSet = rsNSDB;
                nsdb.SaveWebServerVersion();
                nsdb.LoadedIdent = nsdb.NSDBIdent + ", CheckSUM " + nsdb.CSumStr;

                // Counts warnings other than a safety checksum mismatch. A file saved without the
                // secure option carries zero in its safety field; when a mismatch there is the
                // only warning, the NSDB is not marked dirty, while any other warning marks it
                // dirty so it gets saved again.
                var iWarnignsWithoutSafetyCSumError = rsNSDB.Results
                    .Count(r => r is Result_NSDB_Load && r.Condition == ResultCondition.Warning && ((Result_NSDB_Load)r).Reason != ResultReason_NSDB_Load.SafetyChecksumError || !(r is Result_NSDB_Load) && r.Condition == ResultCondition.Warning);

                if (rsNSDB.Condition == ResultCondition.Warning && iWarnignsWithoutSafetyCSumError > 0)
                    nsdb.IsDirty = true;

                // Added through AddNSDB so its dirty changes are forwarded.
                AddNSDB(nsdb);

                ++iNSDBCount;
            } while (reader.LengthLeft > 0);
            }
            finally
            {
                // Also on an exception, so the file is not left locked.
                reader.Close();
            }
            return rs;
        }

        /// <summary>
        /// Expected full lengths, including the 4-byte type and length fields, of the fixed-size
        /// record types; the variable-size records are absent and so never checked. LoadSingleNSDB
        /// also accepts OldStaticByteLength for the header record.
        /// </summary>
        public static readonly Dictionary<int, int> cRecordLen = new Dictionary<int, int> { { (int)NSDBRecordType.HeaderRecord, NSDBHeaderRec.StaticByteLength },                                              
                                                                                            {(int)NSDBRecordType.VersionRecord, NSDBVersionRec.StaticByteLength},                                              
                                                                                            { (int)NSDBRecordType.TrailerRecord, 4 },                                              
                                                                                            { (int)NSDBRecordType.MVBControllerRecord, NSDBMVBCRecord.StaticByteLength } };

        /// <summary>
        /// Reads one NSDB block from the reader's position up to its trailer record and rebuilds an
        /// NSDB from it. Records may come in any order, since each is kept in its own variable by
        /// type and the object graph is built only after the trailer. Returns null when the results
        /// hold an error, either from reading or from a missing required record.
        /// </summary>
        private NSDB LoadSingleNSDB(NSDBFileReader reader, ref ResultSet rs)
        {
            // The safety field and the byte checksum are read before their accumulators are reset,
            // so each sum covers only what follows it, the same spans SaveNSDBFile checksums.
            var SafetyCSum = reader.NextUI32();
            reader.SafetyChecksumReset();

            var CSum = reader.NextUI16();
            reader.ByteSumReset();

            NSDBHeaderRec HeaderRec = null;
            NSDBVersionRec VersionRec = null;
            NSDBTrafficStoreRec TrafficStoreRec = null;
            NSDBSinktimeSupervisionRecord SinktimeSupervisionRec = null;
            NSDBMVBCRecord MVBCRec = null;
            NSDBPVNamesRecord PVNamesRec = null;
            NSDBSignalsRecord SignalsRec = null;

            while (rs.Condition != ResultCondition.Error)
            {
                var idx = reader.NextUI16();
                var len = reader.NextUI16();

                // A length mismatch is only a warning; reading goes on with the length from the
                // file, which decides where the next record starts.
                if (cRecordLen.ContainsKey(idx) && len != cRecordLen[idx] && !(idx == (int)NSDBRecordType.HeaderRecord && len == NSDBHeaderRec.OldStaticByteLength))
                {
                    var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.RecordLenMismatch);
                    res.PosOffset = reader.Position;
                    res.ErrValue = len;
                    rs.Add(res);
                }

                // len includes the 4 bytes just read; a record of length 40 leaves 36 data bytes,
                // and posNextRecord is where its successor must begin.
                var lenRecordData = len - 4L;
                var posNextRecord = reader.Position + lenRecordData;

                switch ((NSDBRecordType)idx)
                {
                    case NSDBRecordType.HeaderRecord:
                        HeaderRec = new NSDBHeaderRec();
                        HeaderRec.LenNSDB = reader.NextUI16();
                        HeaderRec.AppID = reader.NextUI16();
                        HeaderRec.VehicleAppID = reader.NextUI16();
                        HeaderRec.nVersionHigh = reader.NextUI8();
                        HeaderRec.nVersionLow = reader.NextUI8();
                        var yyyy = reader.NextUI16();
                        var mm = reader.NextUI8();
                        var dd = reader.NextUI8();
                        // The DateTime constructor throws for an impossible date such as month 0;
                        // that exception is not caught here and leaves LoadNSDBFile, whose finally
                        // block still closes the reader.
                        HeaderRec.Datum = new DateTime(yyyy, mm, dd);

                        // The older header length ends after the date, so the vehicle and station
                        // strings stay unset.
                        if (len != NSDBHeaderRec.StaticByteLength) break;

                        HeaderRec.Vehicle = reader.NextString(SumNSDBNumberMax);
                        HeaderRec.IOStationNumber = reader.NextString(SumNSDBNumberMax);
                        break; 

                    case NSDBRecordType.VersionRecord:
                        VersionRec = new NSDBVersionRec();
                        VersionRec.ID = reader.NextUI16();
                        reader.NextUI16(); // Type of Version
                        VersionRec.Filename = reader.NextString(12);
                        break;
                   
                    case NSDBRecordType.TrafficStoreRecord:
                        TrafficStoreRec = LoadTrafficStoreRecord(reader, ref rs, lenRecordData);
                        break;

                    case NSDBRecordType.SinktimeSupervisionRecord:
                        SinktimeSupervisionRec = LoadSinktimeSupervisionRecord(reader, ref rs, lenRecordData);
                        break;

                    case NSDBRecordType.MVBControllerRecord:
                        MVBCRec = new NSDBMVBCRecord();
                        MVBCRec.TrafficStoreID = reader.NextUI16();
                        MVBCRec.StartAdress = reader.NextUI32();
                        MVBCRec.MemConf = reader.NextUI16();
                        MVBCRec.MessageOffset = reader.NextUI16();
                        MVBCRec.MasterframeOffset = reader.NextUI16();
                        MVBCRec.LineConf = reader.NextUI16();
                        MVBCRec.TreplyConf = reader.NextUI16();
                        MVBCRec.DeviceAddress = reader.NextUI16();
                        // Reserved is always read as 22 bytes.
                        MVBCRec.Reserved = reader.NextBytes(22);
                        break;

                    case NSDBRecordType.PVNamesRecord:
                        PVNamesRec = LoadPVNamesRecord(reader, ref rs, lenRecordData);
                        break;

                    case NSDBRecordType.SignalsRecord:
                        SignalsRec = LoadSignalsRecord(reader, ref rs, lenRecordData);
                        break;
                    // Has no data; the loop ends after the position check below.
                    case NSDBRecordType.TrailerRecord:
                        break;

                    // Unknown record types are skipped by their length so later records can still
                    // be read.
                    default:
                        Trace.WriteLine("RecordType: ID: 0x" + idx.ToString("X") + " unknown.");
                        reader.Skip((int)lenRecordData);
                        break;
                }

                // Any read error so far ends the loop with an error, which makes this method
                // return null.
                if (reader.ReadErrorCount > 0)
                {
                    var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.ErrorFileRead);
                    res.ErrValue = reader.ReadErrorCount;
                    res.PosOffset = reader.Position;
                    rs.Add(res);
                    break;
                }

                Trace.WriteLine("RecordType: 0x" + idx.ToString("X"));

                // When a record handler read fewer bytes than its length field promises, the rest
                // is reported and skipped; with 36 data bytes and 30 read, 6 bytes are skipped and
                // ErrValue is 6.
                if (reader.Position != posNextRecord)
                {
                    var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.RecordBytesIgnored);
                    res.PosOffset = reader.Position;
                    res.ErrValue = (posNextRecord - reader.Position);
                    rs.Add(res);

                    reader.Skip((int)(posNextRecord - reader.Position));
                }

                // Only the trailer ends a normal read of one NSDB.
                if (idx == (int)NSDBRecordType.TrailerRecord)
                    break;
            }

            if (rs.Condition == ResultCondition.Error)
                return null;

            var nsdb = new NSDB();
            nsdb.SafetyCSum = SafetyCSum;
            nsdb.CSum = CSum;

            // Checksum mismatches are warnings, and the NSDB is still built; ErrValue holds the
            // sum computed while reading.
            if (reader.ByteSum != CSum)
            {
                var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.ChecksumError);
                res.PosOffset = reader.Position;
                res.ErrValue = reader.ByteSum;
                rs.Add(res);
            }

            if (reader.SafetyChecksum != SafetyCSum)
            {
                var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.SafetyChecksumError);
                res.PosOffset = reader.Position;
                res.ErrValue = reader.SafetyChecksum;
                rs.Add(res);
            }


            // Header, signals, traffic store, sink-time supervision, PV names and version records
            // are required; each missing one adds its own error, so one load can report several.
            if (HeaderRec == null)
            {
                var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.MissingRecord);
                res.RecType = NSDBRecordType.HeaderRecord;
                rs.Add(res);
            }
            nsdb.NsdbHdr = HeaderRec;

            if (SignalsRec == null)
            {
                var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.MissingRecord);
                res.RecType = NSDBRecordType.SignalsRecord;
                rs.Add(res);
            }

            if (TrafficStoreRec == null)
            {
                var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.MissingRecord);
                res.RecType = NSDBRecordType.TrafficStoreRecord;
                rs.Add(res);
            }
            if (SinktimeSupervisionRec == null)
            {
                var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.MissingRecord);
                res.RecType = NSDBRecordType.SinktimeSupervisionRecord;
                rs.Add(res);
            }

            // The MVB controller record is not required. The NSDB keeps its default record when
            // the file has none.
            if (MVBCRec != null)
                nsdb.MVBCRec = MVBCRec;

            if (PVNamesRec == null)
            {
                var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.MissingRecord);
                res.RecType = NSDBRecordType.PVNamesRecord;
                rs.Add(res);
            }

            if (VersionRec == null)
            {
                var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.MissingRecord);
                res.RecType = NSDBRecordType.VersionRecord;
                rs.Add(res);
            }
            nsdb.VersionRec = VersionRec;

            if (SinktimeSupervisionRec != null)
                nsdb.BasicPeriod_ms = SinktimeSupervisionRec.BasicPeriod_ms;

            // Past this point every required record is present, so the record variables used below
            // are not null.
            if (rs.Condition == ResultCondition.Error)
                return null;


            // SubStationList holds one entry per used slot, in slot order. A slot with ID 0 adds
            // no module, so Station gets only the non-zero slots.
            for (var i_ss = 0; i_ss < PVNamesRec.SubStationList.Count; i_ss++)
            {
                var subStat_I = PVNamesRec.SubStationList[i_ss];

                if (subStat_I.SubStationID == 0)
                    continue;

                // NewEAModule looks the ID up in the device database; null means the ID is unknown
                // there, and an inconsistent device entry makes it throw out of this method.
                var EAModuleNew = NewEAModule(subStat_I.SubStationID, ref rs);

                if (EAModuleNew != null)
                {
                    // Correct Filter if needed and set the Filterconstant in EAModule-Parameters byte[]
                    if (EAModuleNew.IsExistFilterConfigData)
                    {
                        // Check if values are given in FilterconstantTitle 
                        var bParameters = EAModuleHelper.ReplaceFilterConstantBytes(subStat_I.KonfigData);

                        // if values are given in FilterconstantTitle baue filterconstants neu auf
                        var sConfigDataCorrect = EAModuleHelper.ConvertParam2String(subStat_I.KonfigData);
                        var sConfigDataCalculate = EAModuleHelper.ConvertParam2String(bParameters);

                        // For modules with filter configuration, the stored bytes are compared, in
                        // string form, with the bytes ReplaceFilterConstantBytes derives from
                        // them; on a difference, the derived bytes are copied into the module's
                        // existing Parameters array from index 0, otherwise the file's bytes are
                        // used as they are.
                        if (sConfigDataCorrect != sConfigDataCalculate)
                        {
                            bParameters.CopyTo(EAModuleNew.Parameters, 0);
                        }
                        else
                            EAModuleNew.Parameters = subStat_I.KonfigData;
                    }
                    else
                        EAModuleNew.Parameters = subStat_I.KonfigData;
                    nsdb.Station.Add(EAModuleNew);
                }
                else
                {
                    // A module unknown in the LDD keeps its slot as an empty module, so the PV
                    // names attached by module index still find their own module.
                    rs.Add(new Result_Text(ResultCondition.Warning, "L-Bus module ID " + subStat_I.SubStationID + " in slot " + (i_ss + 1) + " is not known in the device database"));
                    // The slot number in the warning text is i_ss plus one, so the first slot
                    // reads as slot 1.
                    nsdb.Station.Add(new EAModule(subStat_I.SubStationID, new EALengthDescr(0, 0, 0, 0, 0, 0, false)) { Parameters = subStat_I.KonfigData });
                }
            }

            // Ports are created in traffic-store order, and the sink-time tack at the same index
            // goes to the same port, the pairing SaveTrafficStoreAndSSTRecord writes. A port
            // without a matching tack keeps the Port default for STS.
            for (var i_tsd = 0; i_tsd < TrafficStoreRec.PortDeskrList.Count; i_tsd++)
            {
                var tsd = TrafficStoreRec.PortDeskrList[i_tsd];
                var port = new Port(nsdb, tsd.TypeOfPort, tsd.PortAddr, tsd.PortByteLen);
                port.SDTv2Ref = tsd.SDT;

                if (i_tsd < SinktimeSupervisionRec.PortTackList.Count)
                {
                    var pt = SinktimeSupervisionRec.PortTackList[i_tsd];
                    port.STS = pt.TackValue;
                }

                nsdb.PC.AddPort(port);
            }

            // PV names and signals are inserted only after all ports and modules exist, since each
            // looks up its port by address, and PV names also look up their module by index.
            foreach (var pvNameRec in PVNamesRec.SourcePVNameList)
            {
                InsertPVNameFromDescrRec(nsdb, ref rs, pvNameRec);
            }

            foreach (var pvNameRec in PVNamesRec.SinkPVNameList)
            {
                InsertPVNameFromDescrRec(nsdb, ref rs, pvNameRec);
            }


            foreach (var sigDesc in SignalsRec.SigDescrList)
            {
                InsertSignalFromDescrRec(nsdb, ref rs, sigDesc);
            }

            return nsdb;
        }

        /// <summary>
        /// Turns one signal descriptor into a Signal on the port with the descriptor's address. An
        /// unknown type is an error, while an unknown port or a signal running past the port's end
        /// is a warning; in all three cases the signal is dropped.
        /// </summary>
        private void InsertSignalFromDescrRec(NSDB nsdb, ref ResultSet rs, NSDBSignalsRecord.NSDBSignalDescrRec sig_descr)
        {
            var SubStatColl = nsdb.Station;
            var Ports = nsdb.PC;

            var dt = MVBDataTypeCollection.DecodeNSDBType(sig_descr.SigType, sig_descr.SigLen);

            if (dt == null)
            {
                var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.UnknownDataType);
                res.RecType = NSDBRecordType.SignalsRecord;
                res.PosOffset = sig_descr.SigOffset;
                // ErrValue packs the type into the upper 16 bits and the length into the lower;
                // type 3 with length 2 gives 0x30002.
                res.ErrValue = (sig_descr.SigType << 16) + sig_descr.SigLen;
                rs.Add(res);
                return;
            }

            var port = Ports.GetPort(sig_descr.PortAddr);

            if (port == null)
            {
                var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.DataItemPortAddrUnknown);
                res.RecType = NSDBRecordType.SignalsRecord;
                res.PosOffset = sig_descr.SigOffset;
                res.ErrValue = dt.BitLength;
                rs.Add(res);
                return;
            }

            // The range check is in bits: a 16-bit type at offset 24 needs 40 bits and is rejected
            // on a 32-bit port.
            if (sig_descr.SigOffset + dt.BitLength > port.BitLength)
            {
                var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.DataItemRangeOverflow);
                res.RecType = NSDBRecordType.SignalsRecord;
                res.PosOffset = sig_descr.SigOffset;
                res.ErrValue = dt.BitLength;
                rs.Add(res);
                return;
            }


            var sig = new Signal(dt, sig_descr.SigOffset);
            sig.CycleTime = sig_descr.CycleTime;
            sig.SignalGroupName = sig_descr.GroupName;
            sig.SignalName = sig_descr.SignalName;

            rs.Add(port.Add(sig));
            // CVOffset links the signal to its check value; SaveSignalsRecord writes
            // OffsetInvalidCheckValue when there is none.
            sig.AddCheckValue(ref rs, sig_descr.CVOffset);
        }

        /// <summary>
        /// Runs the same checks as InsertSignalFromDescrRec, then adds the PV name to its port,
        /// connects it to the module at index eamod_nr at bit offset eamod_offset, and links it to
        /// its check value.
        /// </summary>
        private void InsertPVNameFromDescrRec(NSDB nsdb, ref ResultSet rs, NSDBPVNamesRecord.PVNameDescrRec pvn_descr)
        {
            var station = nsdb.Station;
            var PC = nsdb.PC;

            var dt = MVBDataTypeCollection.DecodeNSDBType(pvn_descr.pvtyp, pvn_descr.pvlen);

            if (dt == null)
            {
                var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.UnknownDataType);
                res.RecType = NSDBRecordType.PVNamesRecord;
                res.PosOffset = pvn_descr.pvoff;
                res.ErrValue = (pvn_descr.pvtyp << 16) + pvn_descr.pvlen;
                rs.Add(res);
                return;
            }

            var port = PC.GetPort(pvn_descr.portadr);

            if (port == null)
            {
                var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.DataItemPortAddrUnknown);
                res.RecType = NSDBRecordType.PVNamesRecord;
                res.PosOffset = pvn_descr.pvoff;
                res.ErrValue = dt.BitLength;
                rs.Add(res);
                return;
            }

            if (pvn_descr.pvoff + dt.BitLength > port.BitLength)
            {
                var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.DataItemRangeOverflow);
                res.RecType = NSDBRecordType.PVNamesRecord;
                res.PosOffset = pvn_descr.pvoff;
                res.ErrValue = dt.BitLength;
                rs.Add(res);
                return;
            }


            var pvn = new PVName(dt, pvn_descr.pvoff, "");
            // Any non-zero def becomes FailsafeBehavior 1 and zero stays 0, mirroring how
            // SavePVNamesRecord turns FailsafeAction into the one-bit def.
            pvn.FailsafeAction = (FailsafeBehavior)(pvn_descr.def == 0 ? 0 : 1);

            ResultSet lrs;
            lrs = port.Add(pvn);
            rs.Add(lrs);

            // The index is the position in Station that SavePVNamesRecord took from GetModuleIdx.
            lrs = pvn.ConnectToEAModule(station.Module(pvn_descr.eamod_nr), pvn_descr.eamod_offset);
            rs.Add(lrs);

            pvn.AddCheckValue(ref rs, pvn_descr.cvoff);
        }

        /// <summary>
        /// Writes the traffic-store record, then the sink-time supervision record. Both are filled
        /// in one pass over nsdb.PC.PortList, so entry i of each describes the same port;
        /// LoadSingleNSDB pairs them by that index.
        /// </summary>
        private void SaveTrafficStoreAndSSTRecord(NSDBFileWriter writer, ref ResultSet rs, NSDB nsdb)
        {
            NSDBTrafficStoreRec TrafficRec = new NSDBTrafficStoreRec();
            TrafficRec.TrafficStoreID = 0;
            TrafficRec.HWType = 0;
            // Fixed values: the 28-byte register block is all zeros, and the store ID, hardware
            // type and maximum port index are 0; the loader reads these back but uses only the
            // port descriptors when building ports.
            TrafficRec.MVBBuskontrollerRegister = new byte[28];
            TrafficRec.MaxPortIdx = 0;

            NSDBSinktimeSupervisionRecord STSRec = new NSDBSinktimeSupervisionRecord();
            STSRec.BasicPeriod_ms = nsdb.BasicPeriod_ms;
            STSRec.HWType = 1;

            foreach (var Port in nsdb.PC.PortList)
            {
                NSDBTrafficStoreRec.PortDeskriptorRec PDRec = new NSDBTrafficStoreRec.PortDeskriptorRec();
                PDRec.PortAddr = Port.Address;
                PDRec.PortIdx = 0;
                // Bits to bytes with integer division: a 64-bit port is stored as 8.
                PDRec.PortByteLen = (ushort)(Port.BitLength / 8);
                PDRec.TypeOfPort = Port.Type;
                // If the port has no SDTv2 reference, a default SDTv2 object is put into the
                // record only, and the port's SDTv2Ref stays null.
                PDRec.SDT = Port.SDTv2Ref;


                // bei SDTv2 scheint es relevant zu sein, dass keine SDT-Referenzen auf "null" bestehen.
                if (PDRec.SDT == null)
                    PDRec.SDT = new SDTv2();

                STSRec.PortTackList.Add(new NSDBSinktimeSupervisionRecord.PortTack(Port.STS, false)); // Trafficstore- und STS-Records must be sorted together

                TrafficRec.PortDeskrList.Add(PDRec);
            }

            // write Traffic-Store-Record
            long iStartPosTSRec = writer.Position;
            writer.WriteUI16((ushort)NSDBRecordType.TrafficStoreRecord);
            // The length is written as 0 here and patched once the record's size is known.
            writer.WriteUI16(0); // lengthfield

            writer.WriteUI16(TrafficRec.TrafficStoreID);
            writer.WriteUI16(TrafficRec.HWType);
            writer.WriteBytes(TrafficRec.MVBBuskontrollerRegister);
            writer.WriteUI16(TrafficRec.MaxPortIdx);

            writer.WriteUI16((ushort)TrafficRec.PortDeskrList.Count);
            for (var i_tsd = 0; i_tsd < TrafficRec.PortDeskrList.Count; i_tsd++)
            {
                var tsrec = TrafficRec.PortDeskrList[i_tsd];

                writer.WriteUI16(tsrec.PortAddr);
                writer.WriteUI16(tsrec.PortIdx);
                writer.WriteUI16(tsrec.PortByteLen);
                // Only Source maps to the source code; every other port type is written as sink.
                writer.WriteUI16((ushort)(tsrec.TypeOfPort == PortType.Source ? NSDBRecordPortType.Source : NSDBRecordPortType.Sink));

                // SDTv2 part of TrafficStoreRecord schreiben
                writer.WriteUI32(tsrec.SDT.SMI);
                // The SDTv2 block is 16 bytes per port and keeps the order LoadTrafficStoreRecord
                // reads: SMI, CMThr, Ttx_period, Trx_period, UDV, Nrx_safe, Tguard.
                writer.WriteUI32(tsrec.SDT.CMThr);
                writer.WriteUI16(tsrec.SDT.Ttx_period);
                writer.WriteUI16(tsrec.SDT.Trx_period);
                writer.WriteUI8(tsrec.SDT.UDV);
                writer.WriteUI8(tsrec.SDT.Nrx_safe);
                writer.WriteUI16(tsrec.SDT.Tguard);
                
            }


            // correct record length
            long iEndPosTSRec = (writer.Position);
            writer.Seek(iStartPosTSRec + 2, SeekOrigin.Begin);
            // The length is end minus start and so includes the 4-byte type and length fields,
            // matching how the loader subtracts 4 to get the data length.
            writer.WriteUI16((ushort)(iEndPosTSRec - iStartPosTSRec));
            writer.Seek(iEndPosTSRec, SeekOrigin.Begin);




            // write Sinktime-Supervision-Record
            long iStartPosSTSRec = writer.Position;
            writer.WriteUI16((ushort)NSDBRecordType.SinktimeSupervisionRecord);
            writer.WriteUI16(0); // lengthfield

            writer.WriteUI16(STSRec.TrafficStoreID);
            writer.WriteUI16(STSRec.BasicPeriod_ms);
            writer.WriteUI16(STSRec.HWType);
            // TrafficStoreID and MaxDockIdx are not set in this method and go out as the values a
            // new record holds.
            writer.WriteUI16(STSRec.MaxDockIdx);

            writer.WriteUI16((ushort)STSRec.PortTackList.Count);
            for (var i_tsd = 0; i_tsd < STSRec.PortTackList.Count; i_tsd++)
            {
                var stsrec = STSRec.PortTackList[i_tsd];

                // Each tack goes out as TackValueInverted; PortTack is built with false here and
                // with true when LoadSinktimeSupervisionRecord reads a raw word, so both
                // directions go through PortTack.
                writer.WriteUI16(stsrec.TackValueInverted);
            }


            // correct record length
            long iEndPosSTSRec = (writer.Position);
            writer.Seek(iStartPosSTSRec + 2, SeekOrigin.Begin);
            writer.WriteUI16((ushort)(iEndPosSTSRec - iStartPosSTSRec));
            writer.Seek(iEndPosSTSRec, SeekOrigin.Begin);


        }

        /// <summary>
        /// Reads a traffic-store record whose data spans nRecordDataLen bytes from the current
        /// position: a 36-byte fixed part (2 + 2 + 28 + 2, plus the 2-byte count), then the port
        /// descriptors.
        /// </summary>
        private NSDBTrafficStoreRec LoadTrafficStoreRecord(NSDBFileReader reader, ref ResultSet rs, long nRecordDataLen)
        {
            NSDBTrafficStoreRec TrafficRec = new NSDBTrafficStoreRec();

            var posNextRecord = reader.Position + nRecordDataLen;

            // read priorityrecord
            TrafficRec.TrafficStoreID = reader.NextUI16();
            TrafficRec.HWType = reader.NextUI16();
            TrafficRec.MVBBuskontrollerRegister = reader.NextBytes(28);
            TrafficRec.MaxPortIdx = reader.NextUI16();

            int iPortDeskriptoren = reader.NextUI16(); // Port_Nr

            for (int i_pdn = 0; i_pdn < iPortDeskriptoren; i_pdn++)
            {
                // Once a descriptor no longer fits, the rest of the record is skipped, and each
                // later iteration finds zero room again and adds another warning. A count of 5
                // with room for 3 yields 3 descriptors, 2 warnings, and the count warning below
                // with ErrValue 3.
                if (reader.Position + NSDBTrafficStoreRec.PortDeskriptorRec.StaticByteLength > posNextRecord)
                {
                    var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.RecordInsufficientDataBytes);
                    res.RecType = NSDBRecordType.TrafficStoreRecord;
                    res.PosOffset = reader.Position;
                    rs.Add(res);

                    reader.Skip((int)(posNextRecord - reader.Position));
                    continue;
                }

                NSDBTrafficStoreRec.PortDeskriptorRec pd = new NSDBTrafficStoreRec.PortDeskriptorRec();
                pd.PortAddr = (UInt16)reader.NextUI16();
                pd.PortIdx = reader.NextUI16();
                pd.PortByteLen = reader.NextUI16();
                int typeOfPort = reader.NextUI16();
                // An unknown type code is reported, but the descriptor is still kept, with
                // TypeOfPort left at its default.
                switch (typeOfPort)
                {
                    case NSDBRecordPortType.Sink:
                        pd.TypeOfPort = PortType.Sink;
                        break;
                    case NSDBRecordPortType.Source:
                        pd.TypeOfPort = PortType.Source;
                        break;
                    default:
                        var res2 = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.RecordPortTypeUnknown);
                        res2.RecType = NSDBRecordType.TrafficStoreRecord;
                        res2.PosOffset = reader.Position;
                        res2.ErrValue = typeOfPort;
                        rs.Add(res2);
                        break;
                }

                // SDTv2 part of TrafficStoreRecord lesen
                pd.SDT = new SDTv2();
                pd.SDT.SMI = reader.NextUI32();
                pd.SDT.CMThr = reader.NextUI32();
                pd.SDT.Ttx_period = reader.NextUI16();
                pd.SDT.Trx_period = reader.NextUI16();
                pd.SDT.UDV =  reader.NextUI8();
                pd.SDT.Nrx_safe = reader.NextUI8();
                pd.SDT.Tguard = reader.NextUI16();
               

                TrafficRec.PortDeskrList.Add(pd);
            }

            // Bytes left after the last descriptor are skipped without a warning here.
            if (reader.Position < posNextRecord) reader.Skip((int)(posNextRecord - reader.Position));

            if (TrafficRec.PortDeskrList.Count != iPortDeskriptoren)
            {
                var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.RecordWrongPortDescriptorNumber);
                res.RecType = NSDBRecordType.TrafficStoreRecord;
                res.PosOffset = reader.Position;
                res.ErrValue = TrafficRec.PortDeskrList.Count;
                rs.Add(res);
            }

            return TrafficRec;
        }

        /// <summary>
        /// Follows the pattern of LoadTrafficStoreRecord: an 8-byte fixed part, a count, then one
        /// tack word per port, with missing room reported once for each remaining entry and a count
        /// mismatch reported at the end.
        /// </summary>
        private NSDBSinktimeSupervisionRecord LoadSinktimeSupervisionRecord(NSDBFileReader reader, ref ResultSet rs, long nRecordDataLen)
        {
            NSDBSinktimeSupervisionRecord STSRec = new NSDBSinktimeSupervisionRecord();

            var posNextRecord = reader.Position + nRecordDataLen;

            // read priorityrecord
            STSRec.TrafficStoreID = reader.NextUI16();
            STSRec.BasicPeriod_ms = reader.NextUI16();
            STSRec.HWType = reader.NextUI16();
            STSRec.MaxDockIdx = reader.NextUI16();

            int iPortDescr = reader.NextUI16(); // Portcounter

            for (int i_sstd = 0; i_sstd < iPortDescr; i_sstd++)
            {
                if (reader.Position + NSDBSinktimeSupervisionRecord.PortTack.StaticByteLength > posNextRecord)
                {
                    var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.RecordInsufficientDataBytes);
                    res.RecType = NSDBRecordType.SinktimeSupervisionRecord;
                    res.PosOffset = reader.Position;
                    rs.Add(res);

                    reader.Skip((int)(posNextRecord - reader.Position));
                    continue;
                }


                // The raw word is handed to PortTack with true, the counterpart of the false flag
                // used when saving.
                var pt = new NSDBSinktimeSupervisionRecord.PortTack(reader.NextUI16(), true);
                STSRec.PortTackList.Add(pt);
            }

            if (reader.Position < posNextRecord) reader.Skip((int)(posNextRecord - reader.Position));

            if (STSRec.PortTackList.Count != iPortDescr)
            {
                var res = new Result_NSDB_Load(ResultCondition.Warning, ResultReason_NSDB_Load.RecordWrongPortTackNumber);
                res.RecType = NSDBRecordType.SinktimeSupervisionRecord;
                res.PosOffset = reader.Position;
                res.ErrValue = STSRec.PortTackList.Count;
                rs.Add(res);
            }

            return STSRec;
        }

        /// <summary>
        /// Builds a PV names record with exactly SubStationNumberMax module slots and writes it.
        /// Only PV names with an L-Bus reference whose module index fits 5 bits are saved; the
        /// others are left out, those with an out-of-range module with a warning.
        /// </summary>
        private void SavePVNamesRecord(NSDBFileWriter writer, ref ResultSet rs, NSDB nsdb)
        {
            var station = nsdb.Station;

            NSDBPVNamesRecord PVNamesRec = new NSDBPVNamesRecord();


            // Slots past the last module, or holding a null module, get ID 0 and a zeroed config
            // block of KonfigDataBytelen bytes.
            for (int i_subsrec = 0; i_subsrec < NSDBPVNamesRecord.SubStationNumberMax; i_subsrec++)
            {
                NSDBPVNamesRecord.SubStationRec subrec = new NSDBPVNamesRecord.SubStationRec(0);
                subrec.KonfigData = new byte[NSDBPVNamesRecord.SubStationRec.KonfigDataBytelen];
                if (i_subsrec < station.ModuleList.Count && station.ModuleList[i_subsrec] != null)
                {
                    subrec = new NSDBPVNamesRecord.SubStationRec(station.ModuleList[i_subsrec].TypeID);
                    // A module whose Parameters length differs aborts the whole save with an
                    // exception, since each block must be exactly KonfigDataBytelen bytes for the
                    // loader's fixed-size reads to stay aligned.
                    if (station.ModuleList[i_subsrec].Parameters.Length != NSDBPVNamesRecord.SubStationRec.KonfigDataBytelen)
                    {
                        throw new Exception("KonfigDataBytelen mismatch!");
                    }
                    subrec.KonfigData = station.ModuleList[i_subsrec].Parameters;
                }
                PVNamesRec.SubStationList.Add(subrec);
            }



            foreach (var port in nsdb.PC.Sources)
            {
                foreach (var pvname in port.PVNames)
                {
                    if (pvname.LBusReferenz != null && !ModuleNumberFits(nsdb, pvname, ref rs))
                        continue;
                    if (pvname.LBusReferenz != null)
                    {
                        var lbusref = pvname.LBusReferenz;

                        NSDBPVNamesRecord.PVNameDescrRec pvnrec = new NSDBPVNamesRecord.PVNameDescrRec();
                        pvnrec.loctyp = 0;
                        pvnrec.def = (ushort)(pvname.FailsafeAction == 0 ? 0 : 1);
                        pvnrec.ts = 0;
                        pvnrec.portadr = (ushort)port.Address;
                        pvnrec.pvlen = pvname.WordLength;
                        pvnrec.pvoff = pvname.BitOffset;
                        pvnrec.pvtyp = pvname.ItemType.TypeID;
                        // cvoff is the bit offset of the referenced check value, or
                        // OffsetInvalidCheckValue when there is none.
                        pvnrec.cvoff = (pvname.Referenz != null ? pvname.Referenz.BitOffset : CheckValue.OffsetInvalidCheckValue);
                        // eamod_nr is the module's position in Station; ModuleNumberFits has
                        // already checked that it lies in 0..31.
                        pvnrec.eamod_nr = (ushort)nsdb.Station.GetModuleIdx(lbusref.RefEAModule);
                        pvnrec.eamod_offset = lbusref.BitOffset;

                        PVNamesRec.SourcePVNameList.Add(pvnrec);
                    }
                }
            }

            foreach (var port in nsdb.PC.Sinks)
            {
                foreach (var pvname in port.PVNames)
                {
                    if (pvname.LBusReferenz != null && !ModuleNumberFits(nsdb, pvname, ref rs))
                        continue;
                    if (pvname.LBusReferenz != null)
                    {
                        var lbusref = pvname.LBusReferenz;

                        NSDBPVNamesRecord.PVNameDescrRec pvnrec = new NSDBPVNamesRecord.PVNameDescrRec();
                        pvnrec.loctyp = 0;
                        pvnrec.def = (ushort)(pvname.FailsafeAction == 0 ? 0 : 1);
                        pvnrec.ts = 0;
                        pvnrec.portadr = (ushort)port.Address;
                        pvnrec.pvlen = pvname.WordLength;
                        pvnrec.pvoff = pvname.BitOffset;
                        pvnrec.pvtyp = pvname.ItemType.TypeID;
                        pvnrec.cvoff = (pvname.Referenz != null ? pvname.Referenz.BitOffset : CheckValue.OffsetInvalidCheckValue);
                        pvnrec.eamod_nr = (ushort)nsdb.Station.GetModuleIdx(lbusref.RefEAModule);
                        pvnrec.eamod_offset = lbusref.BitOffset;

                        PVNamesRec.SinkPVNameList.Add(pvnrec);
                    }
                }
            }

            // write PVNameRecord
            long iStartPosPVNRec = writer.Position;
            writer.WriteUI16((ushort)NSDBRecordType.PVNamesRecord);
            writer.WriteUI16(0); // lengthfield


            writer.WriteUI16(NSDBPVNamesRecord.DeviceID);
            // The count is capped at SubStationNumberMax, while all SubStationNumberMax IDs and
            // config blocks are always written; the loader keeps only the first count of them.
            writer.WriteUI16((ushort)Math.Min(station.ModuleList.Count, NSDBPVNamesRecord.SubStationNumberMax));

            for (int i = 0; i < NSDBPVNamesRecord.SubStationNumberMax; i++)
            {
                writer.WriteUI16(PVNamesRec.SubStationList[i].SubStationID);
            }

            for (int i = 0; i < NSDBPVNamesRecord.SubStationNumberMax; i++)
            {
                writer.WriteBytes(PVNamesRec.SubStationList[i].KonfigData);
            }



            writer.WriteUI16(NSDBPVNamesRecord.SourceID);
            writer.WriteUI16((ushort)PVNamesRec.SourcePVNameList.Count);
            for (int i = 0; i < PVNamesRec.SourcePVNameList.Count; i++)
            {
                NSDBPVNamesRecord.PVNameDescrRec pvn = PVNamesRec.SourcePVNameList[i];

                // Each PV name becomes five 16-bit words: def in bit 0 of the first word with
                // loctyp shifted up by 4; ts in the top 4 bits over a 12-bit port address; pvlen
                // and then pvtyp in the top 6 bits over a 10-bit offset; eamod_nr in the top 5
                // bits over an 11-bit module offset. Module 3 at offset 16 gives (3 << 11) + 16 =
                // 0x1810.
                writer.WriteUI16((ushort)((pvn.loctyp << 4) + (pvn.def & 0x0001)));
                writer.WriteUI16((ushort)((pvn.ts << 12) + (pvn.portadr & 0x0fff)));
                writer.WriteUI16((ushort)((pvn.pvlen << 10) + (pvn.pvoff & 0x03ff)));
                writer.WriteUI16((ushort)((pvn.pvtyp << 10) + (pvn.cvoff & 0x03ff)));
                writer.WriteUI16((ushort)((pvn.eamod_nr << 11) + (pvn.eamod_offset & 0x07ff)));
            }

            writer.WriteUI16(NSDBPVNamesRecord.SinkID);
            writer.WriteUI16((ushort)PVNamesRec.SinkPVNameList.Count);
            for (int i = 0; i < PVNamesRec.SinkPVNameList.Count; i++)
            {
                NSDBPVNamesRecord.PVNameDescrRec pvn = PVNamesRec.SinkPVNameList[i];

                // Sink entries use the same packing as sources; LoadPVNamesRecord unpacks both
                // with the same masks.
                writer.WriteUI16((ushort)((pvn.loctyp << 4) + (pvn.def & 0x0001)));
                writer.WriteUI16((ushort)((pvn.ts << 12) + (pvn.portadr & 0x0fff)));
                writer.WriteUI16((ushort)((pvn.pvlen << 10) + (pvn.pvoff & 0x03ff)));
                writer.WriteUI16((ushort)((pvn.pvtyp << 10) + (pvn.cvoff & 0x03ff)));
                writer.WriteUI16((ushort)((pvn.eamod_nr << 11) + (pvn.eamod_offset & 0x07ff)));
            }

            // correct record length
            long iEndPosPVNRec = (writer.Position);
            writer.Seek(iStartPosPVNRec + 2, SeekOrigin.Begin);
            writer.WriteUI16((ushort)(iEndPosPVNRec - iStartPosPVNRec));
            writer.Seek(iEndPosPVNRec, SeekOrigin.Begin);
        }

        /// <summary>
        /// The module number of a PV name descriptor has 5 bits; a PV name on a module outside
        /// 0..31 (or not in the station) cannot be saved and is reported instead.
        /// </summary>
        private static bool ModuleNumberFits(NSDB nsdb, PVName pvname, ref ResultSet rs)
        {
            // GetModuleIdx gives the position in Station, the same number stored as eamod_nr.
            var idx = nsdb.Station.GetModuleIdx(pvname.LBusReferenz.RefEAModule);
            if (idx >= 0 && idx <= 31)
                return true;
            // The warning goes to rs, and the caller skips only this PV name; the save goes on.
            rs.Add(new Result_Text(ResultCondition.Warning, pvname + " of port " + pvname.PortRef.Ident + ": its L-Bus module is not within slots 1..32, not saved"));
            return false;
        }

        /// <summary>
        /// Reads the three sections of the PV names record, each introduced by an ID word: modules,
        /// source PV names, sink PV names. A wrong ID is an error; the rest of the record is then
        /// skipped and the sections read so far are returned.
        /// </summary>
        private NSDBPVNamesRecord LoadPVNamesRecord(NSDBFileReader reader, ref ResultSet rs, long nRecordDataLen)
        {
            NSDBPVNamesRecord PVNamesRec = new NSDBPVNamesRecord();

            var posNextRecord = reader.Position + nRecordDataLen;

            var idx = reader.NextUI16();
            if (idx != NSDBPVNamesRecord.DeviceID)
            {
                var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.RecordPVNamesWrongID);
                res.RecType = NSDBRecordType.PVNamesRecord;
                res.PosOffset = reader.Position;
                res.ErrValue = idx;
                rs.Add(res);
                reader.Skip((int)(posNextRecord - reader.Position));
                return PVNamesRec;
            }

            // All SubStationNumberMax slot IDs are read to keep the position right, but only the
            // first nCountLBus2Device become entries.
            var nCountLBus2Device = reader.NextUI16();
            for (var i_ss = 0; i_ss < NSDBPVNamesRecord.SubStationNumberMax; i_ss++)
            {
                var value = reader.NextUI16();
                if (i_ss < nCountLBus2Device)
                    PVNamesRec.SubStationList.Add(new NSDBPVNamesRecord.SubStationRec(value));
            }

            for (var i_ss = 0; i_ss < NSDBPVNamesRecord.SubStationNumberMax; i_ss++)
            {
                // The configuration blocks are read with KonfigDataBytelen bytes, as the writer
                // writes them.
                var value = reader.NextBytes(NSDBPVNamesRecord.SubStationRec.KonfigDataBytelen);
                // SubStationList has exactly as many entries as the kept slots, in the same order,
                // so index i_ss finds its own entry.
                if (i_ss < nCountLBus2Device)
                    PVNamesRec.SubStationList[i_ss].KonfigData = value;
            }


            idx = reader.NextUI16();
            if (idx != NSDBPVNamesRecord.SourceID)
            {
                var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.RecordPVNamesWrongID);
                res.RecType = NSDBRecordType.PVNamesRecord;
                res.PosOffset = reader.Position;
                res.ErrValue = idx;
                rs.Add(res);
                reader.Skip((int)(posNextRecord - reader.Position));
                return PVNamesRec;
            }

            int iPorts = reader.NextUI16();
            for (var i_pv = 0; i_pv < iPorts; i_pv++)
            {
                NSDBPVNamesRecord.PVNameDescrRec pvn = new NSDBPVNamesRecord.PVNameDescrRec();

                ushort v1 = reader.NextUI16();
                ushort v2 = reader.NextUI16();
                ushort v3 = reader.NextUI16();
                ushort v4 = reader.NextUI16();
                ushort v5 = reader.NextUI16();

                pvn.loctyp = (ushort)(v1 >> 4);
                pvn.def = (ushort)(v1 & 0x0001);
                pvn.ts = (ushort)(v2 >> 12);
                pvn.portadr = (ushort)(v2 & 0x0fff);
                pvn.pvlen = (ushort)(v3 >> 10);
                pvn.pvoff = (ushort)(v3 & 0x03ff);
                pvn.pvtyp = (ushort)(v4 >> 10);
                // 0x003ff is the same 10-bit mask as 0x03ff; a fifth word of 0x1810 unpacks to
                // module 3 at offset 16.
                pvn.cvoff = (ushort)(v4 & 0x003ff);
                pvn.eamod_nr = (ushort)(v5 >> 11);
                pvn.eamod_offset = (ushort)(v5 & 0x07ff);

                PVNamesRec.SourcePVNameList.Add(pvn);
            }

            idx = reader.NextUI16();
            if (idx != NSDBPVNamesRecord.SinkID)
            {
                var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.RecordPVNamesWrongID);
                res.RecType = NSDBRecordType.PVNamesRecord;
                res.PosOffset = reader.Position;
                res.ErrValue = idx;
                rs.Add(res);
                reader.Skip((int)(posNextRecord - reader.Position));
                return PVNamesRec;
            }

            iPorts = reader.NextUI16();
            for (var i_pv = 0; i_pv < iPorts; i_pv++)
            {
                NSDBPVNamesRecord.PVNameDescrRec pvn = new NSDBPVNamesRecord.PVNameDescrRec();

                ushort v1 = reader.NextUI16();
                ushort v2 = reader.NextUI16();
                ushort v3 = reader.NextUI16();
                ushort v4 = reader.NextUI16();
                ushort v5 = reader.NextUI16();

                pvn.loctyp = (ushort)(v1 >> 4);
                pvn.def = (ushort)(v1 & 0x0001);
                pvn.ts = (ushort)(v2 >> 12);
                pvn.portadr = (ushort)(v2 & 0x0fff);
                pvn.pvlen = (ushort)(v3 >> 10);
                pvn.pvoff = (ushort)(v3 & 0x03ff);
                pvn.pvtyp = (ushort)(v4 >> 10);
                pvn.cvoff = (ushort)(v4 & 0x003ff);
                pvn.eamod_nr = (ushort)(v5 >> 11);
                pvn.eamod_offset = (ushort)(v5 & 0x07ff);

                PVNamesRec.SinkPVNameList.Add(pvn);
            }

            return PVNamesRec;
        }

        /// <summary>
        /// Writes the signals record for the signals of source ports only; signals on sink ports
        /// are not written. Descriptors come first, each with a next-descriptor offset, followed by
        /// one block holding all group and signal names.
        /// </summary>
        private void SaveSignalsRecord(NSDBFileWriter writer, ref ResultSet rs, PortContainer pc)
        {
            var SigRec = new NSDBSignalsRecord();


            foreach (var port in pc.Sources)
            {
                foreach (var sig in port.Signals)
                {
                    var sigdescr = new NSDBSignalsRecord.NSDBSignalDescrRec();
                    SigRec.SigDescrList.Add(sigdescr);
                    // ndx is the index of the descriptor just added, under which its name
                    // references are registered.
                    var ndx = SigRec.SigDescrList.Count - 1;

                    sigdescr.DiscardTime = 0;
                    sigdescr.Direction = 2;
                    sigdescr.Version = 0;
                    sigdescr.CycleTime = sig.CycleTime;
                    SigRec.AddGroupNameReference(ndx, sig.SignalGroupName);
                    SigRec.AddSignalNameReference(ndx, sig.SignalName);
                    sigdescr.TSNbr_Word10 = 0;
                    sigdescr.PortAddr = sig.PortRef.Address;
                    sigdescr.SignalGroupLen = 0;
                    sigdescr.SignalGroupOffset = 0;
                    sigdescr.SinktimeTack = 0;
                    sigdescr.TSNbr_Word13 = 0;
                    sigdescr.PortAddr_Word13 = 0;
                    sigdescr.SigLen = sig.WordLength;
                    sigdescr.SigOffset = sig.BitOffset;
                    sigdescr.SigType = sig.ItemType.TypeID;
                    sigdescr.CVOffset = (sig.Referenz != null ? sig.Referenz.BitOffset : CheckValue.OffsetInvalidCheckValue);
                }
            }

            // write SingalRecord

            var iStartPosSRec = writer.Position;
            writer.WriteUI16((ushort)NSDBRecordType.SignalsRecord);
            writer.WriteUI16(0); // lengthfield

            // Offsets to the next descriptor count from here, right after the record's type and
            // length fields.
            var iStartPosSigDescr = writer.Position;
            for (var i_ss = 0; i_ss < SigRec.SigDescrList.Count; ++i_ss)
            {
                var sigd = SigRec.SigDescrList[i_ss];


                // The last descriptor carries 0 as its next offset; every other one carries the
                // offset of the next, taken from where this descriptor starts plus
                // StaticByteLength, so descriptor k of size S points at (k + 1) * S.
                if (i_ss + 1 == SigRec.SigDescrList.Count)
                    writer.WriteUI32(0);
                else
                    writer.WriteUI32((uint)(writer.Position - iStartPosSigDescr + NSDBSignalsRecord.NSDBSignalDescrRec.StaticByteLength));

                writer.WriteUI32(sigd.DiscardTime);
                writer.WriteUI8(sigd.Direction);
                writer.WriteUI8(sigd.Version);
                writer.WriteUI16(sigd.CycleTime);
                // Name offsets are shifted by SigDescrListBytelength so they count from the start
                // of the descriptor area, after which the name block follows.
                writer.WriteUI32((uint)(sigd.OffsetGroupName + SigRec.SigDescrListBytelength));
                writer.WriteUI32((uint)(sigd.OffsetSignalName + SigRec.SigDescrListBytelength));

                writer.WriteUI16((ushort)((sigd.TSNbr_Word10 << 12) + (sigd.PortAddr & 0x0fff)));
                writer.WriteUI16((ushort)((sigd.SignalGroupLen << 10) + (sigd.SignalGroupOffset & 0x003ff)));
                writer.WriteUI16(sigd.SinktimeTack);
                writer.WriteUI16((ushort)((sigd.TSNbr_Word13 << 12) + (sigd.PortAddr_Word13 & 0x0fff)));

                writer.WriteUI16((ushort)((sigd.SigLen << 10) + (sigd.SigOffset & 0x3ff)));
                writer.WriteUI16((ushort)((sigd.SigType << 10) + (sigd.CVOffset & 0x3ff)));
            }


            writer.WriteString(SigRec.SignalNamesLine);


            var iEndPosSRec = writer.Position;

            // Descriptors plus names must take exactly the expected bytes; otherwise the next
            // offsets and name offsets written above would point to wrong places, so a mismatch
            // throws and the save fails.
            if (iEndPosSRec - iStartPosSigDescr != (SigRec.SigDescrListBytelength + SigRec.SignalNamesLine.Length))
                throw new Exception("WriteSigRecord: errechnete und tatsächline Länge differieren.");

            writer.Seek(iStartPosSRec + 2, SeekOrigin.Begin);
            writer.WriteUI16((ushort)(iEndPosSRec - iStartPosSRec));
            writer.Seek(iEndPosSRec, SeekOrigin.Begin);
        }

        /// <summary>
        /// Reads descriptors while a full one still fits before the record end, following the chain
        /// of next offsets until one is 0, then hands the remaining bytes to AddNames as the name
        /// block.
        /// </summary>
        private NSDBSignalsRecord LoadSignalsRecord(NSDBFileReader reader, ref ResultSet rs, long nRecordDataLen)
        {
            NSDBSignalsRecord SigRec = new NSDBSignalsRecord();

            var posNextRecord = reader.Position + nRecordDataLen;

            while (reader.Position + NSDBSignalsRecord.NSDBSignalDescrRec.StaticByteLength < posNextRecord)
            {
                var offsetNext = reader.NextUI32();
                NSDBSignalsRecord.NSDBSignalDescrRec sd = new NSDBSignalsRecord.NSDBSignalDescrRec();

                sd.DiscardTime = reader.NextUI32();
                sd.Direction = reader.NextUI8();
                sd.Version = reader.NextUI8();
                sd.CycleTime = reader.NextUI16();
                sd.OffsetGroupName = reader.NextUI32();
                sd.OffsetSignalName = reader.NextUI32();
                var val = reader.NextUI16();
                sd.TSNbr_Word10 = (ushort)(val >> 12);
                sd.PortAddr = (ushort)(val & 0x0fff);
                val = reader.NextUI16();
                sd.SignalGroupLen = (ushort)(val >> 10);
                sd.SignalGroupOffset = (ushort)(val & 0x03ff);
                sd.SinktimeTack = reader.NextUI16();
                val = reader.NextUI16();
                sd.TSNbr_Word13 = (ushort)(val >> 12);
                sd.PortAddr_Word13 = (ushort)(val & 0x0fff);
                val = reader.NextUI16();
                sd.SigLen = (ushort)(val >> 10);
                sd.SigOffset = (ushort)(val & 0x03ff);
                val = reader.NextUI16();
                sd.SigType = (ushort)(val >> 10);
                sd.CVOffset = (ushort)(val & 0x03ff);

                SigRec.SigDescrList.Add(sd);

                if (offsetNext == 0)
                    break;

                // sprungoffset prüfen
                if ((uint)(reader.Position - (posNextRecord - nRecordDataLen)) != offsetNext)
                {
                    // Each next offset must equal the position just reached, measured from the
                    // data start (posNextRecord - nRecordDataLen), the same base SaveSignalsRecord
                    // uses; a mismatch is an error, and the rest of the record is skipped.
                    var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.RecordSignalWrongNextDescr);
                    res.RecType = NSDBRecordType.SignalsRecord;
                    res.PosOffset = reader.Position;
                    res.ErrValue = offsetNext;
                    rs.Add(res);

                    reader.Skip((int)(posNextRecord - reader.Position));
                    return SigRec;
                }
            }


            // Whatever lies between the last descriptor and the record end is the name block;
            // AddNames returning false gives an error.
            var nameBytes = reader.NextBytes((int)(posNextRecord - reader.Position));

            if (!SigRec.AddNames(nameBytes))
            {
                var res = new Result_NSDB_Load(ResultCondition.Error, ResultReason_NSDB_Load.RecordSignalWrongNameRef);
                res.RecType = NSDBRecordType.SignalsRecord;
                res.PosOffset = reader.Position;
                res.ErrValue = 0;
                rs.Add(res);
            }

            return SigRec;
        }

        /// <summary>
        /// Builds an EAModule for nModuleID from the IO device in the LDD data provider whose Id
        /// parses to that number. Returns null when no device matches, when the lookup throws or
        /// when the device has no Io data; throws when the device's data areas need more bits than
        /// its PED, PAD, DED or DAD lengths allow.
        /// </summary>
        public static EAModule NewEAModule(ushort nModuleID, ref ResultSet rs)
        {
            var dataProvider = ServiceLocator.Instance.Resolve<ILddDataProvider>();
            var ioDevices = new List<IoDevice>();
            // Every call fetches all devices again from the provider resolved through
            // ServiceLocator.
            dataProvider.GetAllDevices().Where(d => d is IoDevice).ToList().ForEach(d => ioDevices.Add(d as IoDevice));

            IoDevice ioDevice;
            try
            {
                // A device Id that is not numeric matches no module id.
                ioDevice = ioDevices.Find(x => { ushort id; return ushort.TryParse(x.Id, out id) && id == nModuleID; });
            }
            catch (Exception)
            {
                return null;
            }

            if (ioDevice == null)
                return null;

            if (ioDevice.Io == null)
                return null;

            ushort nInBit = 0;
            ushort nOutBit = 0;
            ushort nInByte = 0;
            ushort nOutByte = 0;
            ushort nInDiag = 0;
            ushort nOutDiag = 0;

            foreach (var dataArea in ioDevice.Io.DataStructure.DataArea)
            {
                ushort nBitHandled = 0;
                ushort nByteHandled = 0;

                // Both counters hold bits, BitLength times Multiplicity; only the handling decides
                // which one gets them. A byte area of 8 bits times 4 adds 32 to the byte counter,
                // and a bit area of 1 bit times 8 adds 8 to the bit counter.
                if (dataArea.Handling == DataStructureUnit.Bit)
                    nBitHandled = (ushort)(dataArea.BitLength * dataArea.Multiplicity);
                else
                    nByteHandled = (ushort)(dataArea.BitLength * dataArea.Multiplicity);

                switch (dataArea.Type)
                {
                    case DataAreaTypes.Input:
                        nInByte += nByteHandled;
                        nInBit += nBitHandled;
                        break;
                    case DataAreaTypes.Output:
                        nOutByte += nByteHandled;
                        nOutBit += nBitHandled;
                        break;
                    // Diagnostic areas add only their bit-handled share; a byte-handled diagnostic
                    // area adds 0.
                    case DataAreaTypes.InputDiag:
                        nInDiag += nBitHandled;
                        break;
                    case DataAreaTypes.OutputDiag:
                        nOutDiag += nBitHandled;
                        break;
                }
            }

            // Byte lengths are compared in bits: with 32 + 8 input bits, PEDLength must be at
            // least 5.
            if (ioDevice.Io.IoTiming.PEDLength * 8 < nInByte + nInBit)
                throw new Exception("PED Number mismatch");

            if (ioDevice.Io.IoTiming.PADLength * 8 < nOutByte + nOutBit)
                throw new Exception("PAD Number mismatch");

            if (ioDevice.Io.IoTiming.DEDLength * 8 < nInDiag)
                throw new Exception("DED Number mismatch");

            if (ioDevice.Io.IoTiming.DADLength * 8 < nOutDiag)
                throw new Exception("DAD Number mismatch");

            EALengthDescr lengthDescr;
            // Devices with Id 900 or 901 get diagnostic lengths summed from their data areas and
            // the flag true; all others take DEDLength and DADLength from the timing data and
            // false. Data lengths are bits divided by 8 with the remainder dropped, so 32
            // byte-handled bits give 4 and 12 bit-handled bits give 1.
            if (ioDevice.Id.Equals("900") || ioDevice.Id.Equals("901"))
                lengthDescr = new EALengthDescr((ushort)(nInByte / 8), (ushort)(nInBit / 8), nInDiag, (ushort)(nOutByte / 8), (ushort)(nOutBit / 8), nOutDiag, true);
            else
                lengthDescr = new EALengthDescr((ushort)(nInByte / 8), (ushort)(nInBit / 8), (ushort)ioDevice.Io.IoTiming.DEDLength, (ushort)(nOutByte / 8), (ushort)(nOutBit / 8), (ushort)ioDevice.Io.IoTiming.DADLength, false);

            var module = new EAModule(nModuleID, lengthDescr);

            foreach (var dataArea in ioDevice.Io.DataStructure.DataArea)
            {
                for (var i = 0; i < dataArea.Multiplicity; i++)
                {
                    var itemType = DataAreaType_2_EAItemType(dataArea);
                    // One item per repetition at BitOffset + i * BitLength: offset 16, length 8
                    // and multiplicity 3 give items at 16, 24 and 32, flagged first at 16 and last
                    // at 32. An area with multiplicity 0 adds no item.
                    var item = new EADataItem(module, (ushort)(dataArea.BitOffset + i * dataArea.BitLength), (ushort)dataArea.BitLength, itemType);
                    item.bIsFirstOfGroup = i == 0;
                    item.bIsLastOfGroup = i + 1 == dataArea.Multiplicity;
                    rs.Add(module.Insert(item));
                }
            }

            module.ImagePath = ioDevice.Image;
            module.TypeName = ioDevice.Name;
            module.OrderNumber = ioDevice.OrderNumber;
            module.Category = ioDevice.Category;
            // Any safety level other than None marks the module as an SDT module.
            module.IsSDTModule = ioDevice.SafetyLevel != SiLevel.None;

            // Filter settings are set last, after Category is assigned, since the filter constant
            // list is built from it.
            UpdateIoModuleConfigDataStructure(ioDevice, module);
            return module;
        }

        /// <summary>
        /// Maps an area to an item type; handling other than Byte on input or output counts as bit,
        /// and any other area type throws.
        /// </summary>
        private static EAItemType DataAreaType_2_EAItemType(DataArea da)
        {
            switch (da.Type)
            {
                case DataAreaTypes.Input:
                    return da.Handling == DataStructureUnit.Byte ? EAItemType.InputByte : EAItemType.InputBit;
                case DataAreaTypes.Output:
                    return da.Handling == DataStructureUnit.Byte ? EAItemType.OutputByte : EAItemType.OutputBit;
                case DataAreaTypes.InputDiag:
                    return EAItemType.InputDiag;
                case DataAreaTypes.OutputDiag:
                    return EAItemType.OutputDiag;
                default:
                    throw new Exception("Can't decode AreaType to EAItemType");
            }
        }

        /// <summary>
        /// Sets up the filter titles and the filter constant list of a new module. With config
        /// areas, the module is flagged, gets one title per area and a list built with the flag
        /// false; without them, it gets one title named Filter and a list built with true. sUnit is
        /// null when the device has no config data.
        /// </summary>
        private static void UpdateIoModuleConfigDataStructure(IoDevice ioDevice, EAModule lbus2Device)
        {
            var sUnit = ioDevice.Io.DataStructure.ConfigData?.Unit;

            if (ioDevice.Io.DataStructure.ConfigData != null && ioDevice.Io.DataStructure.ConfigData.ConfigArea.Any())
            {
                lbus2Device.IsExistFilterConfigData = true;
                lbus2Device.FilterConfigAreaCount = ioDevice.Io.DataStructure.ConfigData.ConfigArea.Count;

                foreach (var configArea in ioDevice.Io.DataStructure.ConfigData.ConfigArea)
                {
                    // The item is placed at BitOffset + BitLength, the end of the area, and only
                    // its ItemType is used, to build the title.
                    var configItem = new EAFilterConfigDataItem((ushort)(configArea.BitOffset + configArea.BitLength), (ushort)configArea.BitLength, configArea.Filter);
                    var title = new EAFilterConstantTitle(configItem.ItemType);
                    // This branch stores the title's Ident, while the branch without config areas
                    // stores the Title of its single entry.
                    lbus2Device.FilterConstantTitle.Add(title.Ident);
                }

                lbus2Device.FilterConstantList.AddRange(EAFilterConstantCollection.SetFilterConstantList(lbus2Device.Category, sUnit, false));
                return;
            }

            var filterTitle = new EAFilterConstantTitle("Filter");
            lbus2Device.FilterConstantTitle.Add(filterTitle.Title);
            lbus2Device.FilterConstantList.AddRange(EAFilterConstantCollection.SetFilterConstantList(lbus2Device.Category, sUnit, true));
        }
    }
}
