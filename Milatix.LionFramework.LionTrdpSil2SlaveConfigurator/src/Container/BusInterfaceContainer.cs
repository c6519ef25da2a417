/*
 * Wraps a BusInterface entity as an editable, change-notifying model. OnReadFromEntity copies the
 * scalar fields, three parameter containers and the telegrams in, and OnWriteToEntity copies them
 * back. Telegrams are kept as TelegramContainer items in an observable list. The Add, Update and
 * Remove methods subscribe a telegram's IsDirtyChanged event to OnIsDirtyChanged while it is in
 * the list and unsubscribe it when it leaves, so an edit inside any listed telegram marks this
 * container dirty. Property setters only raise PropertyChanged; the telegram and Update methods
 * are the ones that call SetDirtyFlag.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// Contains the BusInterface.
    /// </summary>
    public class BusInterfaceContainer : EntityContainerBase<BusInterface>
    {
        /// <summary>
        /// Backing fields start empty; OnReadFromEntity fills them, and it gives the three
        /// container fields non-null values even when the entity lacks those parts.
        /// </summary>
        private byte _networkId = 0;
        private string _name = null;
        private string _hostIP = null;
        private string _leaderIP = null;

        private TrdpProcessContainer _trdpProcess = null;
        private MDComParameterContainer _mdComParameter = null;
        private PDComParameterContainer _pdComParameter = null;

        public BusInterfaceContainer(BusInterface busInterface) : base(busInterface)
        {
            // The list is created before Init, so AddTelegram has a collection to add to if the
            // entity is read during Init.
            Telegrams = new ObservableCollection<TelegramContainer>();
            Init();
        }

        #region Properties

        #region NetworkId
        /// <summary>
        /// Gets/sets the networkId property.
        /// </summary>
        public byte NetworkId
        {
            get
            {
                return _networkId;
            }
            set
            {
                // Only a different value is stored and announced. No setter calls SetDirtyFlag, so
                // setting properties directly does not mark the container dirty.
                if (value != _networkId)
                {
                    _networkId = value;
                    OnPropertyChanged("NetworkId");
                }
            }
        }
        #endregion

        #region Name
        /// <summary>
        /// Gets/sets the name property.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        #endregion

        #region HostIP
        /// <summary>
        /// Gets/sets the hostIP property.
        /// </summary>
        public string HostIP
        {
            get
            {
                return _hostIP;
            }
            set
            {
                if (value != _hostIP)
                {
                    _hostIP = value;
                    OnPropertyChanged("HostIP");
                }
            }
        }
        #endregion

        #region LeaderIP
        /// <summary>
        /// Gets/sets the leaderIP property.
        /// </summary>
        public string LeaderIP
        {
            get
            {
                return _leaderIP;
            }
            set
            {
                if (value != _leaderIP)
                {
                    _leaderIP = value;
                    OnPropertyChanged("LeaderIP");
                }
            }
        }
        #endregion

        #region TrdpProcess
        /// <summary>
        /// Gets/sets the trdpProcess property.
        /// </summary>
        public TrdpProcessContainer TrdpProcess
        {
            get
            {
                return _trdpProcess;
            }
            set
            {
                if (value != _trdpProcess)
                {
                    _trdpProcess = value;
                    OnPropertyChanged("TrdpProcess");
                }
            }
        }
        #endregion

        #region MdComParameter
        /// <summary>
        /// Gets/sets the mdComParameter property.
        /// </summary>
        public MDComParameterContainer MDComParameter
        {
            get
            {
                return _mdComParameter;
            }
            set
            {
                if (value != _mdComParameter)
                {
                    _mdComParameter = value;
                    OnPropertyChanged("MDComParameter");
                }
            }
        }
        #endregion

        #region PDComParameter
        /// <summary>
        /// Gets/sets the pdComParameter property.
        /// </summary>
        public PDComParameterContainer PDComParameter
        {
            get
            {
                return _pdComParameter;
            }
            set
            {
                if (value != _pdComParameter)
                {
                    _pdComParameter = value;
                    OnPropertyChanged("PDComParameter");
                }
            }
        }
        #endregion

        #region Telegrams
        /// <summary>
        /// Gets the telegrams.
        /// </summary>
        public ObservableCollection<TelegramContainer> Telegrams { get; private set; }
        #endregion
        #endregion

        #region EntityContainerBase
        protected override void OnReadFromEntity()
        {
            NetworkId = this.Entity.NetworkId;
            Name = this.Entity.Name;
            HostIP = this.Entity.HostIP;
            LeaderIP = this.Entity.LeaderIP;
            // A missing TrdpProcess, MDComParameter or PDComParameter is replaced with a new empty
            // entity, so all three container properties are non-null after a read; OnWriteToEntity
            // relies on that when it reads their Entity.
            TrdpProcess = new TrdpProcessContainer(this.Entity.TrdpProcess ?? new TrdpProcess());
            MDComParameter = new MDComParameterContainer(this.Entity.MDComParameter ?? new MDComParameter());
            PDComParameter = new PDComParameterContainer(this.Entity.PDComParameter ?? new PDComParameter());

            if (this.Entity.Telegrams != null)
            {
                // Each telegram goes through AddTelegram rather than Telegrams.Add, so it is
                // subscribed for dirty propagation, and SetDirtyFlag runs once per telegram. The
                // list is not cleared first, so telegrams already present stay in it.
                this.Entity.Telegrams.ToList().ForEach(t => { AddTelegram(new TelegramContainer(t)); });
            }
        }

        protected override void OnWriteToEntity()
        {
            this.Entity.NetworkId = NetworkId;
            this.Entity.Name = Name;
            this.Entity.HostIP = HostIP;
            this.Entity.LeaderIP = LeaderIP;
            // The entity is given the containers' own Entity objects, so it refers to whichever
            // container instances are current, including ones swapped in by the Update methods.
            this.Entity.TrdpProcess = TrdpProcess.Entity;
            this.Entity.MDComParameter = MDComParameter.Entity;
            this.Entity.PDComParameter = PDComParameter.Entity;

            // A new array is built in list order on every write; an empty list gives an empty
            // array, not null.
            this.Entity.Telegrams = Telegrams.Select(t => t.Entity).ToArray<Telegram>();
        }
        #endregion

        #region public methods
        /// <summary>
        /// Adds a new telegram to the list of telegrams.
        /// </summary>
        /// <param name="telegram">New telegram</param>
        public void AddTelegram(TelegramContainer telegram)
        {
            // Subscribing first means the telegram's later dirty changes reach OnIsDirtyChanged;
            // adding it also marks this container dirty.
            telegram.IsDirtyChanged += OnIsDirtyChanged;
            Telegrams.Add(telegram);
            SetDirtyFlag();
        }

        /// <summary>
        /// Updates an existing telegram
        /// </summary>
        /// <param name="oldTelegram">Telegram to update</param>
        /// <param name="newTelegram">Updated telegram</param>
        public void UpdateTelegram(TelegramContainer oldTelegram, TelegramContainer newTelegram)
        {
            // IndexOf finds the old telegram by equality. If it is not in the list the index is
            // -1, and nothing changes, not even the dirty flag.
            int telegramIndex = (int)Telegrams.IndexOf(oldTelegram);

            if (telegramIndex >= 0)
            {
                // The old telegram is unsubscribed before it is replaced, so edits to the detached
                // instance no longer mark this container dirty; the new one takes the same index.
                Telegrams[telegramIndex].IsDirtyChanged -= OnIsDirtyChanged;
                newTelegram.IsDirtyChanged += OnIsDirtyChanged;
                Telegrams[telegramIndex] = newTelegram;

                SetDirtyFlag();
            }
        }

        /// <summary>
        /// Removes the specified telegram
        /// </summary>
        /// <param name="telegram">Telegram to remove</param>
        public void RemoveTelegram(TelegramContainer telegram)
        {
            // Unsubscribing and SetDirtyFlag both happen even when the telegram is not in the
            // list, because the result of Remove is not checked.
            telegram.IsDirtyChanged -= OnIsDirtyChanged;
            Telegrams.Remove(telegram);
            SetDirtyFlag();
        }

        /// <summary>
        /// Removes all telegrams.
        /// </summary>
        public void RemoveAllTelegrams()
        {
            // Handlers are detached from every telegram before Clear, because Clear drops the
            // items without touching their events.
            foreach (TelegramContainer telegram in Telegrams)
            {
                telegram.IsDirtyChanged -= OnIsDirtyChanged;
            }

            Telegrams.Clear();
            SetDirtyFlag();
        }


        /// <summary>
        /// Updates the mdComParamter.
        /// </summary>
        public void UpdateMdComParameter(MDComParameterContainer mdCom)
        {
            // A null argument is ignored and leaves the dirty flag unchanged. A non-null one
            // replaces the container and marks this one dirty, even when it is the same instance
            // and the setter raises nothing.
            if (mdCom != null)
            {
                MDComParameter = mdCom;
                SetDirtyFlag();
            }
        }

        /// <summary>
        /// Updates the pdComParamter.
        /// </summary>
        public void UpdatePdComParameter(PDComParameterContainer pdCom)
        {
            if (pdCom != null)
            {
                PDComParameter = pdCom;
                SetDirtyFlag();
            }
        }

        /// <summary>
        /// Updates the trdpProcess.
        /// </summary>
        public void UpdateTrdpProcess(TrdpProcessContainer process)
        {
            if (process != null)
            {
                TrdpProcess = process;
                SetDirtyFlag();
            }
        }

        /// <summary>
        /// Updates the busInterface.
        /// </summary>
        public void UpdateBusInterfaceData(BusInterfaceContainer busInterfaceContainer)
        {
            // Only Name, HostIP and LeaderIP are copied from the other container; NetworkId, the
            // parameter containers and the telegrams stay as they are.
            if(busInterfaceContainer != null)
            {
                Name = busInterfaceContainer.Name;
                HostIP = busInterfaceContainer.HostIP;
                LeaderIP = busInterfaceContainer.LeaderIP;
                SetDirtyFlag();
            }
        }
        #endregion

        /// <summary>
        /// Is called when IsDirty changed.
        /// </summary>
        private void OnIsDirtyChanged(bool dirtyChanged)
        {
            // Only a change to dirty is passed up; a child becoming clean does not clear this
            // container's flag.
            if (dirtyChanged)
            {
                SetDirtyFlag();
            }
        }
    }
}
