using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static MoreLinq.Extensions.DistinctByExtension;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public class QuotationRequestViewModel : BaseViewModel,
                                             IQuotationRequestViewModel,
                                             IDataErrorInfo
    {
        private IodbContainer _iodb;
        public IodbContainer Iodb
        {
            get { return _iodb; }
            set
            {
                if(value != _iodb)
                {
                    _iodb = value;
                    OnPropertyChanged("Iodb");
                    // Setting Iodb adds lines without clearing any existing ones, so giving it a
                    // second IODB appends to the list already there.
                    CreateQuotationRequestForIodb();
                }
            }
        }

        public object View{get; set;}

        private string _projectName;
        public string ProjectName
        { 
            get { return _projectName; }
            set
            {
                if(value != _projectName)
                {
                    _projectName = value;
                    OnPropertyChanged("ProjectName");
                }
            }
        }

        private string _userName;
        public string UserName
        {
        	get { return _userName; }
        	set
        	{
                if(value != _userName)
                {
                    _userName = value;
                    OnPropertyChanged("UserName");
                }
        	}
        }

        private string _userPosition;
        public string UserPosition
        {
        	get { return _userPosition; }
        	set
        	{
                if(value != _userPosition)
                {
                    _userPosition = value;
                    OnPropertyChanged("UserPosition");
                }
        	}
        }

        private string _userCompany;
        public string UserCompany
        {
        	get { return _userCompany; }
        	set
        	{
                if(value != _userCompany)
                {
                    _userCompany = value;
                    OnPropertyChanged("UserCompany");
                }
        	}
        }

        private string _userAddress;
        public string UserAddress
        {
        	get { return _userAddress; }
        	set
        	{
                if(value != _userAddress)
                {
                    _userAddress = value;
                    OnPropertyChanged("UserAddress");
                }
        	}
        }

        private ObservableCollection<string> _userSalutations = new ObservableCollection<string>();
        public ObservableCollection<string> UserSalutations
        {
        	get { return _userSalutations; }
        	set
        	{
                if(value != _userSalutations)
                {
                    _userSalutations = value;
                    OnPropertyChanged("UserSalutations");
                }
        	}
        }

        private int _numberStations = 1;
        public int NumberStations
        {
            get { return _numberStations; }
            set
            {
                if (value != _numberStations)
                {
                    _numberStations = value;
                    OnPropertyChanged("NumberStations");
                }
            }
        }

        private ObservableCollection<EmailIodbInfoContainer> _emailIodbInfo;
        public ObservableCollection<EmailIodbInfoContainer> EmailIodbInfo
        {
            get { return _emailIodbInfo; }
            set
            {
                if(value != _emailIodbInfo)
                {
                    _emailIodbInfo = value;
                    OnPropertyChanged("EmailIodbInfo");
                }
            }
        }

        /// <summary>
        /// Filled once by the constructor; there is no setter and no change notification.
        /// </summary>
        private List<AccessoryContainer> _allAccessories = new List<AccessoryContainer>();
        public List<AccessoryContainer> AllAccessories
        {
            get{ return _allAccessories; }
        }

        private ObservableCollection<AccessorySelection> _accessorySelections;
        public ObservableCollection<AccessorySelection> AccessorySelections
        {
            get { return _accessorySelections; }
            set
            {
                if(value != _accessorySelections)
                {
                    _accessorySelections = value;
                    OnPropertyChanged("AccessorySelections");
                }
            }
        }

        private bool _result;
        public bool Result
        {
            get { return _result; }
            set
            {
                if(value != _result)
                {
                    _result = value;
                    OnPropertyChanged("Result");
                }
            }
        }

        public event Action CloseWindow;

        public ICommand ApplyCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand CalculatingOrderQuantityCommand { get; set; }

        public QuotationRequestViewModel()
        {
            _emailIodbInfo = new ObservableCollection<EmailIodbInfoContainer>();

            ApplyCommand = new RelayCommand(OnApply, OnCanApply);
            CancelCommand = new RelayCommand(OnCancel);
            CalculatingOrderQuantityCommand = new RelayCommand(OnCalculatingOrderQuantity);

            AccessoryDataHelper.LoadData(AllAccessories);

            // Set a default value so that the accessory section can be displayed in the window
            AccessorySelections = new ObservableCollection<AccessorySelection>()
            {
                new AccessorySelection()
            };
        }

        ~QuotationRequestViewModel()
        {
            Trace.WriteLine(">>>>>>QuotationRequest ViewModel terminated.");
        }

        private void OnApply(object obj)
        {
            Result = true;
            
            if(CloseWindow != null)
            {
                CloseWindow();
            }
        }

        private bool OnCanApply(object arg)
        {
            // Apply stays disabled while the project name is empty or only whitespace.
            return (string.IsNullOrWhiteSpace(ProjectName) ? false : true);
        }

        private void OnCancel(object obj)
        {
            Result = false;
            if (CloseWindow != null)
            {
                CloseWindow();
            }
        }

        /// <summary>
        /// call the logic inside of the setter in OrderQuantity
        /// </summary>
        /// <param name="obj"></param>
        public void OnCalculatingOrderQuantity(object obj)
        {
            // OrderQuantity is left unchanged when NumberStations is 0 or less; with Quantity 3
            // and 4 stations it becomes 12, and going back to 1 station gives 3 again.
            foreach (var newContainer in EmailIodbInfo)
            {
                if (NumberStations > 0)
                {
                    newContainer.OrderQuantity = newContainer.Quantity * NumberStations;
                }
            }
        }

        public void CreateQuotationRequestForIodb()
        {
            int id = 1;

            // One line per order number, with the count of devices that carry it.
            foreach (var device in Iodb.DeviceList.DistinctBy(d => d.Device.OrderNumber))
            {
                int quantity = Iodb.DeviceList.Where(d => d.Device.OrderNumber == device.Device.OrderNumber).Count();
                
                EmailIodbInfo.Add
                (
                    new EmailIodbInfoContainer
                    {
                        Id = id,
                        PosNumber = $"Pos. {(id * 10).ToString()}",
                        PartNumber = device.Device.OrderNumber,
                        Quantity = quantity,
                        OrderQuantity = quantity,
                    }
                );

                id += 1;
            }
        }
        #region Validation
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                switch(columnName)
                {
                    case "ProjectName":
                        if (string.IsNullOrWhiteSpace(ProjectName))
                        {
                            result = "The project name must not be empty.";
                        }
                        break;
                    case "NumberStations":
                        if(NumberStations <= 0) 
                        {
                            result = "The number of stations must be greater than 0.";
                        }
                        break;
                }

                return result;
            }
        }

        public string Error
        {
            get { return string.Empty; }
        }
        #endregion
    }
}
