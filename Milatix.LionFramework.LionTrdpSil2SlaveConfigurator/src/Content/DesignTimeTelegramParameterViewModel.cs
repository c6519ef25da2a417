/*
 * Holds telegram parameters in memory for design-time use: source and destination ids, names and
 * URIs, message-data settings, process-data settings and a section of further numeric values. Each
 * value is a private field behind a property whose setter stores the value and calls
 * OnPropertyChanged with the property name. Most numeric values come as a pair: a string property
 * for text input, and the numeric property it parses into. A string setter writes the number
 * through the numeric property and keeps the text only when parsing succeeds. Nothing is validated
 * beyond each number's type range, and nothing here reads one value to compute another.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using System;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// Design-time implementation of ITelegramParameterViewModel with plain stored values;
    /// OnPropertyChanged is not declared here and comes from DesignTimeTabViewModel.
    /// </summary>
    public class DesignTimeTelegramParameterViewModel : DesignTimeTabViewModel, ITelegramParameterViewModel
    {
        /// <summary>
        /// No initialisation happens here, so until something sets them, numbers are 0, strings are
        /// null and the remaining fields hold their type's default.
        /// </summary>
        public DesignTimeTelegramParameterViewModel() : base()
        {
        }

        #region TelegramsComParIds

        private UInt32 _sourceId;
        public UInt32 SourceId
        {
            get { return _sourceId; }
            set
            {
                // The equality guard means writing the current id again stores nothing and sends
                // no notification.
                if (value != _sourceId)
                {
                    _sourceId = value;
                    OnPropertyChanged(nameof(SourceId));
                }
            }
        }

        private string _sourceName;
        public string SourceName
        {
            get { return _sourceName; }
            set
            {
                // String != compares by value and ordinal, so "Cab" and "cab" count as different,
                // and null differs from the empty string.
                if (value != _sourceName)
                {
                    _sourceName = value;
                    OnPropertyChanged(nameof(SourceName));
                }
            }
        }

        /// <summary>
        /// SourceUri1 and SourceUri2 are separate fields; setting one never changes the other.
        /// </summary>
        private string _sourceUri1;
        public string SourceUri1
        {
            get { return _sourceUri1; }
            set
            {
                if (value != _sourceUri1)
                {
                    _sourceUri1 = value;
                    OnPropertyChanged(nameof(SourceUri1));
                }
            }
        }

        private string _sourceUri2;
        public string SourceUri2
        {
            get { return _sourceUri2; }
            set
            {
                if (value != _sourceUri2)
                {
                    _sourceUri2 = value;
                    OnPropertyChanged(nameof(SourceUri2));
                }
            }
        }

        private UInt32 _destinationId;
        public UInt32 DestinationId
        {
            get { return _destinationId; }
            set
            {
                if (value != _destinationId)
                {
                    _destinationId = value;
                    OnPropertyChanged(nameof(DestinationId));
                }
            }
        }

        private string _destinationName;
        public string DestinationName
        {
            get { return _destinationName; }
            set
            {
                if (value != _destinationName)
                {
                    _destinationName = value;
                    OnPropertyChanged(nameof(DestinationName));
                }
            }
        }

        private string _destinationUri;
        public string DestinationUri
        {
            get { return _destinationUri; }
            set
            {
                if (value != _destinationUri)
                {
                    _destinationUri = value;
                    OnPropertyChanged(nameof(DestinationUri));
                }
            }
        }
        #endregion

        #region TelegramsMdPar

        #region MdConfirmTimeout
        /// <summary>
        /// Holds the last text that parsed as an unsigned 32-bit value; it is written only after a
        /// successful parse, so it stays null until the first one.
        /// </summary>
        private string _MdConfirmTimeoutString;
        public string MdConfirmTimeoutString
        {
            get
            {
                return _MdConfirmTimeoutString;
            }
            set
            {
                // The comparison is against the last accepted text, not the number. After "42",
                // setting "042" counts as a change: both parse to 42, so the number stays put, but
                // the new text is stored and both notifications go out.
                if (value != _MdConfirmTimeoutString)
                {
                    UInt32 newMdConfirmTimeout = 0;
                    // TryParse uses the default integer style and the current culture. "1500"
                    // gives 1500, and " 1500 " also parses and is kept with its spaces. "-5",
                    // "1.5", "abc", "" and null fail, and so does "4294967296", one above the
                    // UInt32 maximum.
                    if (UInt32.TryParse(value, out newMdConfirmTimeout))
                    {
                        // The number is assigned before the text field, so any notification the
                        // numeric setter sends goes out while MdConfirmTimeoutString still returns
                        // the old text.
                        MdConfirmTimeout = newMdConfirmTimeout;
                        _MdConfirmTimeoutString = value;
                    }
                    // These calls run whether or not parsing succeeded. On failure the field still
                    // holds the previous accepted text, so a view that rereads the property gets
                    // that text back instead of the rejected input.
                    OnPropertyChanged(nameof(MdConfirmTimeoutString));
                    // This sends the number's notification again, even when the numeric setter
                    // already sent one or found no change.
                    OnPropertyChanged(nameof(MdConfirmTimeout));
                }
            }
        }

        private UInt32 _mdConfirmTimeout;
        /// <summary>
        /// Setting the number directly leaves MdConfirmTimeoutString as it was, so text and number
        /// can disagree until the text is set again.
        /// </summary>
        public UInt32 MdConfirmTimeout
        {
            get { return _mdConfirmTimeout; }
            set
            {
                if (value != _mdConfirmTimeout)
                {
                    _mdConfirmTimeout = value;
                    OnPropertyChanged(nameof(MdConfirmTimeout));
                }
            }
        }
        #endregion

        #region MdReplyTimeout
        private string _MdReplyTimeoutString;
        public string MdReplyTimeoutString
        {
            get
            {
                return _MdReplyTimeoutString;
            }
            set
            {
                // Same parse-then-store steps as MdConfirmTimeoutString: "250" stores 250 and the
                // text "250", while "25o" leaves both MdReplyTimeout and the text unchanged and
                // only the notifications fire.
                if (value != _MdReplyTimeoutString)
                {
                    UInt32 newMdReplyTimeout = 0;
                    if (UInt32.TryParse(value, out newMdReplyTimeout))
                    {
                        MdReplyTimeout = newMdReplyTimeout;
                        _MdReplyTimeoutString = value;
                    }
                    OnPropertyChanged(nameof(MdReplyTimeoutString));
                    OnPropertyChanged(nameof(MdReplyTimeout));
                }
            }
        }

        private UInt32 _mdreplyTimeout;
        public UInt32 MdReplyTimeout
        {
            get { return _mdreplyTimeout; }
            set
            {
                if (value != _mdreplyTimeout)
                {
                    _mdreplyTimeout = value;
                    OnPropertyChanged(nameof(MdReplyTimeout));
                }
            }
        }
        #endregion

        /// <summary>
        /// MdMarshall has no text counterpart; its setter stores and notifies only when value !=
        /// the current field.
        /// </summary>
        private Switch _mdMarshall;
        public Switch MdMarshall
        {
            get { return _mdMarshall; }
            set
            {
                if (value != _mdMarshall)
                {
                    _mdMarshall = value;
                    OnPropertyChanged(nameof(MdMarshall));
                }
            }
        }

        private Switch _mdCallback;
        public Switch MdCallback
        {
            get { return _mdCallback; }
            set
            {
                // Only the store is guarded here. Unlike most setters in this class,
                // OnPropertyChanged for MdCallback runs on every assignment, including one that
                // repeats the current value.
                if (value != _mdCallback)
                {
                    _mdCallback = value;
                }
                OnPropertyChanged(nameof(MdCallback));
            }
        }

        private Protocol _mdProtocol;
        public Protocol MdProtocol
        {
            get { return _mdProtocol; }
            set
            {
                if (value != _mdProtocol)
                {
                    _mdProtocol = value;
                    OnPropertyChanged(nameof(MdProtocol));
                }
            }
        }
        #endregion

        #region TelegramsPdPar

        #region PdTimeout
        private string _PdTimeoutString;
        public string PdTimeoutString
        {
            get
            {
                return _PdTimeoutString;
            }
            set
            {
                // The same UInt32 parse as the message-data timeouts: "3000" sets PdTimeout to
                // 3000, and a failed parse keeps both the old text and the old number.
                if (value != _PdTimeoutString)
                {
                    UInt32 newPdTimeout = 0;
                    if (UInt32.TryParse(value, out newPdTimeout))
                    {
                        PdTimeout = newPdTimeout;
                        _PdTimeoutString = value;
                    }
                    OnPropertyChanged(nameof(PdTimeoutString));
                    OnPropertyChanged(nameof(PdTimeout));
                }
            }
        }

        /// <summary>
        /// Direct writes here bypass PdTimeoutString, so the shown text can lag behind the number.
        /// </summary>
        private UInt32 _pdTimeout;
        public UInt32 PdTimeout
        {
            get { return _pdTimeout; }
            set
            {
                if (value != _pdTimeout)
                {
                    _pdTimeout = value;
                    OnPropertyChanged(nameof(PdTimeout));
                }
            }
        }
        #endregion

        #region PdCycle
        private string _PdCycleString;
        public string PdCycleString
        {
            get
            {
                return _PdCycleString;
            }
            set
            {
                if (value != _PdCycleString)
                {
                    // For example, "100" becomes PdCycle = 100. An empty string fails to parse, so
                    // clearing the field in a view does not reset the cycle to 0.
                    UInt32 newPdCycle = 0;
                    if (UInt32.TryParse(value, out newPdCycle))
                    {
                        PdCycle = newPdCycle;
                        _PdCycleString = value;
                    }
                    OnPropertyChanged(nameof(PdCycleString));
                    OnPropertyChanged(nameof(PdCycle));
                }
            }
        }

        /// <summary>
        /// PdCycle holds whatever number was last set. No lower bound is applied, so 0 is accepted
        /// like any other UInt32.
        /// </summary>
        private UInt32 _pdCycle;
        public UInt32 PdCycle
        {
            get { return _pdCycle; }
            set
            {
                if (value != _pdCycle)
                {
                    _pdCycle = value;
                    OnPropertyChanged(nameof(PdCycle));
                }
            }
        }
        #endregion

        private Switch _pdMarshall;
        public Switch PdMarshall
        {
            get { return _pdMarshall; }
            set
            {
                if (value != _pdMarshall)
                {
                    _pdMarshall = value;
                    OnPropertyChanged(nameof(PdMarshall));
                }
            }
        }

        private SwitchTriState _pdCallback;
        public SwitchTriState PdCallback
        {
            get { return _pdCallback; }
            set
            {
                // As with MdCallback, the store is guarded but the notification on the next line
                // runs on every assignment.
                if (value != _pdCallback)
                {
                    _pdCallback = value;
                }
                OnPropertyChanged(nameof(PdCallback));
            }
        }

        /// <summary>
        /// With no access modifier, C# makes this field private, matching the other backing fields.
        /// </summary>
        ValidityBehavior _pdValidityBehaviour;
        public ValidityBehavior PdValidityBehaviour
        {
            get { return _pdValidityBehaviour; }
            set
            {
                if (value != _pdValidityBehaviour)
                {
                    _pdValidityBehaviour = value;
                    OnPropertyChanged(nameof(PdValidityBehaviour));
                }
            }
        }

        /// <summary>
        /// PdRedundant has no string counterpart, so it can only be set as a number and never goes
        /// through parsing.
        /// </summary>
        private UInt32 _pdRedundant;
        public UInt32 PdRedundant
        {
            get { return _pdRedundant; }
            set
            {
                if (value != _pdRedundant)
                {
                    _pdRedundant = value;
                    OnPropertyChanged(nameof(PdRedundant));
                }
            }
        }

        #endregion

        #region TelegramsPdParSection

        #region Smi
        private string _SmiString;
        public string SmiString
        {
            get
            {
                return _SmiString;
            }
            set
            {
                if (value != _SmiString)
                {
                    // Parses into UInt32 like the timeouts: "7" stores Smi = 7, and "7a" or a
                    // value above 4294967295 leaves the previous text and number.
                    UInt32 newSmi = 0;
                    if (UInt32.TryParse(value, out newSmi))
                    {
                        Smi = newSmi;
                        _SmiString = value;
                    }
                    OnPropertyChanged(nameof(SmiString));
                    OnPropertyChanged(nameof(Smi));
                }
            }
        }

        private UInt32 _smi;
        public UInt32 Smi
        {
            get { return _smi; }
            set
            {
                if (value != _smi)
                {
                    _smi = value;
                    OnPropertyChanged(nameof(Smi));
                }
            }
        }
        #endregion

        /// <summary>
        /// Unlike Smi, Smi2 has no text property, so SmiString never affects it and it must be set
        /// numerically.
        /// </summary>
        private UInt32 _smi2;
        public UInt32 Smi2
        {
            get { return _smi2; }
            set
            {
                if (value != _smi2)
                {
                    _smi2 = value;
                    OnPropertyChanged(nameof(Smi2));
                }
            }
        }

        #region Udv
        private string _UdvString;
        public string UdvString
        {
            get
            {
                return _UdvString;
            }
            set
            {
                if (value != _UdvString)
                {
                    // Udv is a UInt16, so only 0 to 65535 parse. "65535" is stored, while "65536"
                    // overflows, fails and leaves the previous text and value.
                    UInt16 newUdv = 0;
                    if (UInt16.TryParse(value, out newUdv))
                    {
                        Udv = newUdv;
                        _UdvString = value;
                    }
                    OnPropertyChanged(nameof(UdvString));
                    OnPropertyChanged(nameof(Udv));
                }
            }
        }

        private UInt16 _udv;
        public UInt16 Udv
        {
            get { return _udv; }
            set
            {
                if (value != _udv)
                {
                    _udv = value;
                    OnPropertyChanged(nameof(Udv));
                }
            }
        }
        #endregion

        #region RxPeriod
        private string _RxPeriodString;
        public string RxPeriodString
        {
            get
            {
                return _RxPeriodString;
            }
            set
            {
                if (value != _RxPeriodString)
                {
                    // Same UInt16 range as Udv: "500" sets RxPeriod to 500, and "70000" is
                    // rejected without changing anything but the notifications.
                    UInt16 newRxPeriod = 0;
                    if (UInt16.TryParse(value, out newRxPeriod))
                    {
                        RxPeriod = newRxPeriod;
                        _RxPeriodString = value;
                    }
                    OnPropertyChanged(nameof(RxPeriodString));
                    OnPropertyChanged(nameof(RxPeriod));
                }
            }
        }

        /// <summary>
        /// Setting RxPeriod directly does not refresh RxPeriodString.
        /// </summary>
        private UInt16 _rxPeriod;
        public UInt16 RxPeriod
        {
            get { return _rxPeriod; }
            set
            {
                if (value != _rxPeriod)
                {
                    _rxPeriod = value;
                    OnPropertyChanged(nameof(RxPeriod));
                }
            }
        }
        #endregion

        #region TxPeriod
        private string _TxPeriodString;
        public string TxPeriodString
        {
            get
            {
                return _TxPeriodString;
            }
            set
            {
                if (value != _TxPeriodString)
                {
                    // TxPeriod parses independently of RxPeriod. No rule here ties the two periods
                    // together, so any pair of values in range is accepted.
                    UInt16 newTxPeriod = 0;
                    if (UInt16.TryParse(value, out newTxPeriod))
                    {
                        TxPeriod = newTxPeriod;
                        _TxPeriodString = value;
                    }
                    OnPropertyChanged(nameof(TxPeriodString));
                    OnPropertyChanged(nameof(TxPeriod));
                }
            }
        }

        private UInt16 _txPeriod;
        public UInt16 TxPeriod
        {
            get { return _txPeriod; }
            set
            {
                if (value != _txPeriod)
                {
                    _txPeriod = value;
                    OnPropertyChanged(nameof(TxPeriod));
                }
            }
        }
        #endregion

        #region NrxSafe
        private string _NrxSafeString;
        public string NrxSafeString
        {
            get
            {
                return _NrxSafeString;
            }
            set
            {
                if (value != _NrxSafeString)
                {
                    // NrxSafe is a byte, the narrowest pair in this class: "255" is stored, while
                    // "256" or "-1" fails and the old text stays.
                    byte newNrxSafe = 0;
                    if (byte.TryParse(value, out newNrxSafe))
                    {
                        NrxSafe = newNrxSafe;
                        _NrxSafeString = value;
                    }
                    OnPropertyChanged(nameof(NrxSafeString));
                    OnPropertyChanged(nameof(NrxSafe));
                }
            }
        }

        /// <summary>
        /// Changes made here are not mirrored into NrxSafeString.
        /// </summary>
        private byte _nrxSafe;
        public byte NrxSafe
        {
            get { return _nrxSafe; }
            set
            {
                if (value != _nrxSafe)
                {
                    _nrxSafe = value;
                    OnPropertyChanged(nameof(NrxSafe));
                }
            }
        }
        #endregion

        #region Nguard
        private string _NguardString;
        public string NguardString
        {
            get
            {
                return _NguardString;
            }
            set
            {
                if (value != _NguardString)
                {
                    // Same UInt16 parse as Udv and the periods: "12" gives Nguard = 12, and "1e3"
                    // fails because exponent notation is outside the default integer style.
                    UInt16 newNguard = 0;
                    if (UInt16.TryParse(value, out newNguard))
                    {
                        Nguard = newNguard;
                        _NguardString = value;
                    }
                    OnPropertyChanged(nameof(NguardString));
                    OnPropertyChanged(nameof(Nguard));
                }
            }
        }

        private UInt16 _nguard;
        public UInt16 Nguard
        {
            get { return _nguard; }
            set
            {
                if (value != _nguard)
                {
                    _nguard = value;
                    OnPropertyChanged(nameof(Nguard));
                }
            }
        }
        #endregion

        #region RxCmThr
        /// <summary>
        /// The text half of CmThr. The pair follows the same rules as the other string properties
        /// but accepts the full UInt32 range, 0 to 4294967295.
        /// </summary>
        private string _CmThrString;
        public string CmThrString
        {
            get
            {
                return _CmThrString;
            }
            set
            {
                if (value != _CmThrString)
                {
                    UInt32 newCmThr = 0;
                    if (UInt32.TryParse(value, out newCmThr))
                    {
                        CmThr = newCmThr;
                        _CmThrString = value;
                    }
                    OnPropertyChanged(nameof(CmThrString));
                    OnPropertyChanged(nameof(CmThr));
                }
            }
        }

        /// <summary>
        /// CmThr notifies only on a real change, so setting it to its current value, for instance 0
        /// on a fresh instance, sends nothing.
        /// </summary>
        private UInt32 _cmThr;
        public UInt32 CmThr
        {
            get { return _cmThr; }
            set
            {
                if (value != _cmThr)
                {
                    _cmThr = value;
                    OnPropertyChanged(nameof(CmThr));
                }
            }
        }
        #endregion

        #endregion
    }
}
