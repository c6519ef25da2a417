/*
 * Wraps one Device of type T for editing views, adding selection, validation, error-code and
 * timing state around it and raising PropertyChanged for each real change. Setting Device also
 * updates IsEmpty, and IsSelected reads true only while a device is present. Changing IsSelected
 * raises SelectionChanged, which LineContainer forwards upward to IodbContainer. Errors holds
 * distinct codes added through AddError and emptied by ClearErrors, and Clone gives a copy with
 * its own empty error list.
 */
#region "using"

using System;
using Milatix.LionFramework.Data.Model;
using System.Collections.ObjectModel;
using Milatix.LionFramework.Infrastructure;

#endregion // using

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public class DeviceContainer<T> : BaseViewModel, ICloneable where T : Device, new()
    {
        /// <summary>
        /// Raised after the PropertyChanged for IsSelected, and only when the stored flag actually
        /// changes; it carries no arguments.
        /// </summary>
        public event Action SelectionChanged;

        private T _device;
        public T Device
        {
            get { return _device; }
            set
            {
                if (value != _device)
                {
                    _device = value;

                    OnPropertyChanged("Device");
                    // IsEmpty follows Device on each real change. It starts true, so a constructor
                    // given a device sets it to false, while a constructor given null changes
                    // nothing because null equals the initial null.
                    this.IsEmpty = (_device == null);
                }
            }
        }

        private bool _isValid = true;
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                if (value != _isValid)
                {
                    _isValid = value;

                    OnPropertyChanged("IsValid");
                }
            }
        }

        private bool _isEmpty = true;
        public bool IsEmpty
        {
            get { return _isEmpty; }
            set
            {
                if (value != _isEmpty)
                {
                    _isEmpty = value;

                    OnPropertyChanged("IsEmpty");
                }
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            // The getter combines the stored flag with the presence of a device: after IsSelected
            // = true on a container whose Device is null, it still reads false, but it reads true
            // once a device is set.
            get { return (_isSelected == true) && (Device != null); }
            set
            {
                // The comparison uses the stored flag, not the getter, so the event fires even
                // when the visible value stays the same. For example, going from true to false
                // while Device is null reads false both before and after.
                if (value != _isSelected)
                {
                    _isSelected = value;

                    OnPropertyChanged("IsSelected");

                    if(SelectionChanged != null)
                    {
                        SelectionChanged();
                    }
                }
            }
        }

        private ObservableCollection<ValidationErrors.ErrorCodes> _errors = new ObservableCollection<ValidationErrors.ErrorCodes>();
        public ObservableCollection<ValidationErrors.ErrorCodes> Errors
        {
            get { return _errors; }
            set
            {
                if (value != _errors)
                {
                    _errors = value;

                    OnPropertyChanged("Errors");
                }
            }
        }

        private bool _isInputTimingAvailable;
        public bool IsInputTimingAvailable
        {
            get { return _isInputTimingAvailable; }
            set
            {
                if (value != _isInputTimingAvailable)
                {
                    _isInputTimingAvailable = value;

                    OnPropertyChanged("IsInputTimingAvailable");
                }
            }
        }

        private bool _isOutputTimingAvailable;
        public bool IsOutputTimingAvailable
        {
            get { return _isOutputTimingAvailable; }
            set
            {
                if (value != _isOutputTimingAvailable)
                {
                    _isOutputTimingAvailable = value;

                    OnPropertyChanged("IsOutputTimingAvailable");
                }
            }
        }

        private double _inputTiming;
        public double InputTiming
        {
            get { return _inputTiming; }
            set
            {
                // Doubles compare exactly, so assigning NaN always counts as a change, since NaN
                // never equals itself.
                if (value != _inputTiming)
                {
                    _inputTiming = value;

                    OnPropertyChanged("InputTiming");
                }
            }
        }

        private double _outputTiming;
        public double OutputTiming
        {
            get { return _outputTiming; }
            set
            {
                if (value != _outputTiming)
                {
                    _outputTiming = value;

                    OnPropertyChanged("OutputTiming");
                }
            }
        }

        private int _deviceCount = 0;
        public int DeviceCount
        {
            get { return _deviceCount; }
            set
            {
                if (value != _deviceCount)
                {
                    _deviceCount = value;
                    OnPropertyChanged("DeviceCount");
                }
            }
        }

        public DeviceContainer(T device)
        {
            this.Device = device;
            _errors = new ObservableCollection<ValidationErrors.ErrorCodes>();
        }

        public object Clone()
        {
            // MemberwiseClone copies every field, so the clone refers to the same Device and
            // shares the current SelectionChanged subscribers; only the error list is replaced
            // afterwards.
            DeviceContainer<Device> d = base.MemberwiseClone() as DeviceContainer<Device>;
            d.Errors = new ObservableCollection<ValidationErrors.ErrorCodes>();
            return d;
        }

        public void AddError(ValidationErrors.ErrorCodes code)
        {
            // Duplicates are ignored, so each code appears at most once and repeated validation
            // passes do not grow the list.
            if (!Errors.Contains(code))
            {
                Errors.Add(code);
            }
        }

        public void ClearErrors()
        {
            // Clears the existing collection in place rather than replacing it, so anything bound
            // to Errors keeps its reference and receives a Reset notification.
            Errors.Clear();
        }
    }
}
