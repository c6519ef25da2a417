/*
 * Design-time view model that keeps Id, QOS, TTL, Retries and HeaderIdent in plain fields for the
 * designer, with no validation, commands or working copy. Each setter raises its change
 * notification only when the value actually changes.
 */
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    using Milatix.LionFramework.Infrastructure;

    /// <summary>
    /// TrdpComParameter view model for design view
    /// </summary>
    public class DesignTimeComParameterViewModel : DesignTimeTabViewModel, IComParameterViewModel
    {
        #region private members

        /// <summary>
        /// The backing fields start at 0, and the header at null, until the designer or XAML sets
        /// them.
        /// </summary>
        private uint _id;

        private uint _qos;

        private uint _ttl;

        private uint _retries;

        private string _headerIdent;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignTimeComParameterViewModel"/> class.
        /// </summary>
        public DesignTimeComParameterViewModel() : base()
        {
        }

        /// <summary>
        /// Gets or sets the TrdpComParameter Id
        /// </summary>
        public uint Id
        {
            get
            {
                return this._id;
            }

            set
            {
                // Unlike the runtime Id setter, this one does not lock editing for low Ids and
                // raises no change when the value is the same.
                if (value != this._id)
                {
                    this._id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// Gets or sets TrdpComParameter QualityOfService
        /// </summary>
        public uint QOS
        {
            get
            {
                return this._qos;
            }

            set
            {
                if (value != this._qos)
                {
                    this._qos = value;
                    this.OnPropertyChanged("QOS");
                }
            }
        }

        /// <summary>
        /// Gets or sets TrdpComParameter TimeToLive
        /// </summary>
        public uint TTL
        {
            get
            {
                return this._ttl;
            }

            set
            {
                if (value != this._ttl)
                {
                    this._ttl = value;
                    this.OnPropertyChanged("TTL");
                }
            }
        }

        /// <summary>
        /// Gets or sets TrdpComParameter Retries
        /// </summary>
        public uint Retries
        {
            get
            {
                return this._retries;
            }

            set
            {
                if (value != this._retries)
                {
                    this._retries = value;
                    this.OnPropertyChanged("Retries");
                }
            }
        }
        /// <summary>
        /// Here HeaderIdent is plain settable text, whereas the runtime view model derives it from
        /// the current selection.
        /// </summary>
        public string HeaderIdent
        {
            get { return this._headerIdent; }
            set
            {
                if (value != this._headerIdent)
                {
                    this._headerIdent = value;
                    this.OnPropertyChanged("HeaderIdent");
                }
            }
        }
    }
}
