using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// A class for additions to model the Telegram entity
    /// </summary>
    public class TelegramContainer : EntityContainerBase<Telegram>
    {
        #region M E M B E R S

        /// <summary>
        /// Editable copy of a Telegram with its MD or PD parameters and child source and
        /// destination containers.
        /// </summary>
        MDParameterContainer _mdParameter;
        PDParameterContainer _pdParameter;

        string _name;
        uint _comId;
        uint _dataSetId;
        uint _comParameterId;
        Parameters _parameter;
        Directions _direction;
        uint _diagPortType;
        #endregion
        #region C T O R S

        public TelegramContainer(Telegram telegram)
            : base(telegram)
        {
            // Collections must exist before Init, because OnReadFromEntity adds children into
            // them.
            Sources = new ObservableCollection<SourceContainer>();
            Destinations = new ObservableCollection<DestinationContainer>();
            Init();
        }

        #endregion
        #region P R O P E R T I E S

        /// <summary>
        /// Gets the list of sources.
        /// </summary>
        /// <remarks>The observable collections items are model view source object</remarks>
        public ObservableCollection<SourceContainer> Sources { get; private set; }

        /// <summary>
        /// Gets the list of destinations.
        /// </summary>
        /// <remarks>The observable collections items are model view destination object</remarks>
        public ObservableCollection<DestinationContainer> Destinations { get; private set; }
        /// <summary>
        /// Gets/Sets MDParameter entity
        /// </summary>
        public MDParameterContainer MDParameter
        {
            get { return _mdParameter; }
            set
            {
                if (value != _mdParameter)
                {
                    _mdParameter = value;
                    OnPropertyChanged("MDParameter");
                }
            }
        }

        /// <summary>
        /// Gets/Sets PDParameter entity
        /// </summary>
        public PDParameterContainer PDParameter
        {
            get { return _pdParameter; }
            set
            {
                if (value != _pdParameter)
                {
                    _pdParameter = value;
                    OnPropertyChanged("PDParameter");
                }
            }
        }
        /// <summary>
        /// Gets/Sets the name of the telegram
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets/Sets the com id of the telegram
        /// </summary>
        public uint ComId
        {
            get { return _comId; }
            set
            {
                if (value != _comId)
                {
                    _comId = value;
                    OnPropertyChanged("ComId");
                }
            }
        }

        /// <summary>
        /// Gets/Sets the dataset id of the telegram
        /// </summary>
        public uint DataSetId
        {
            get { return _dataSetId; }
            set
            {
                if (value != _dataSetId)
                {
                    _dataSetId = value;
                    OnPropertyChanged("DataSetId");
                }
            }
        }

        public uint ComParameterId
        {
            get { return _comParameterId; }
            set
            {
                if (value != _comParameterId)
                {
                    _comParameterId = value;
                    OnPropertyChanged("ComParameterId");
                }
            }
        }

        public bool IsSafeTelegram
        {
            get
            {
                // A telegram counts as safe if any source or destination has SDT selected; with no
                // children it is not safe.
                var source = Sources.FirstOrDefault(sc => sc.IsSdtSelected);
                var destination = Destinations.FirstOrDefault(dc => dc.IsSdtSelected);
                return source != null || destination != null;
            }
        }

        public string ParameterString
        {
            get
            {
                // Every value other than Message, including Process, is shown as process data.
                switch (Parameter)
                {
                    case Parameters.Message:
                        return "Message Data";
                    default:
                        return "Process Data";
                }
            }
        }
        /// <summary>
        /// Gets/Sets the parameter type of the telegram
        /// </summary>
        public Parameters Parameter
        {
            get { return _parameter; }
            set
            {
                if (value != _parameter)
                {
                    _parameter = value;
                    OnPropertyChanged("Parameter");
                }
            }
        }
        /// <summary>
        /// Gets/Sets the direction
        /// </summary>
        public Directions Direction
        {
            get { return _direction; }
            set
            {
                if (value != _direction)
                {
                    _direction = value;
                    OnPropertyChanged("Direction");
                }
            }
        }

        public uint DiagPortType
        {
            get { return _diagPortType; }
            set
            {
                if (value != _diagPortType)
                {
                    _diagPortType = value;
                    OnPropertyChanged("DiagPortType");
                }
            }
        }

        #endregion
        #region C O R E

        /// <summary>
        /// Gets the next source id, which corresponds to max. id of all sources.
        /// The next source id is needed when a new source is created
        /// e.g. at AddSourceCommand.
        /// </summary>
        public uint NEXT_SOURCE_ID
        {
            get
            {
                // One past the highest id, not the count: ids 1, 2 and 5 give 6, so gaps are never
                // reused; an empty list gives 1.
                return Sources.Count <= 0 ? 1 : Sources.Max(s => s.Id) + 1;
            }
        }

        /// <summary>
        /// Gets the next destination id, which corresponds to max. id of all destinations.
        /// The next destination id is needed when a new destination is created
        /// e.g. at AddDestinationCommand.
        /// </summary>
        public uint NEXT_DEST_ID
        {
            get
            {
                return Destinations.Count <= 0 ? 1 : Destinations.Max(d => d.Id) + 1;
            }
        }

        /// <summary>
        /// Inverted naming: Sink direction means this telegram holds sources, Source direction
        /// means destinations.
        /// </summary>
        public bool IsSource
        {
            get { return Direction == Directions.Sink; }
        }

        public bool IsDestination
        {
            get { return Direction == Directions.Source; }
        }

        /// <summary>
        /// Invoked by Container.Init() at construction of the container.
        /// Reads the telegram attribute from entity Telegram.
        /// </summary>
        protected override void OnReadFromEntity()
        {
            Name = Entity.Name;
            ComId = Entity.ComId;
            DataSetId = Entity.DataSetId;
            ComParameterId = Entity.ComParameterId;
            DiagPortType = Entity.DiagPortType;

            // If both MD and PD records exist, the PD check runs later and Parameter ends up as
            // Process.
            if (Entity.MDParameter != null)
            {
                MDParameter = new MDParameterContainer(Entity.MDParameter);
                Parameter = Parameters.Message;
            }

            if (Entity.PDParameter != null)
            {
                PDParameter = new PDParameterContainer(Entity.PDParameter);
                Parameter = Parameters.Process;
            }

            // wenn Telegram. beide null sind wird setzt bei model view null ein MDParameter
            if (Entity.MDParameter == null && Entity.PDParameter == null)
            {
                MDParameter = new MDParameterContainer(new MDParameter());
                Parameter = Parameters.Message;
                SetDirtyFlag();
            }


            // Reset reads the children again, so the lists are emptied first.
            Sources.Clear();
            Destinations.Clear();

            // Each AddSource call also sets the dirty flag, so loading stored children marks the
            // telegram dirty.
            if (Entity.Sources != null && Entity.Sources.Length != 0)
            {
                Entity.Sources.ToList().ForEach(s =>
                {
                    AddSource(new SourceContainer(s));
                });
                Direction = Directions.Sink;
            }
            if (Entity.Destinations != null && Entity.Destinations.Length != 0)
            {
                Entity.Destinations.ToList().ForEach(d =>
                {
                    AddDestination(new DestinationContainer(d));
                });
                Direction = Directions.Source;
            }

            // Wenn Entity.Sources und Entity.Destinations nicht null sind, bestimmt der PortTyp die Richtung.
            if (Entity.Sources != null && Entity.Destinations != null)
            {
                
                if(Entity.Type == PortType.Source)
                    Direction = Directions.Sink;
                else
                    Direction = Directions.Source;
            }

            // An empty but non-null array gets one blank child; a null array gets none.
            if(Entity.Type == PortType.Source)
            { 
                if (Entity.Sources != null && Entity.Sources.Length == 0)
                    AddSource(new SourceContainer(new Source()));
                if (Entity.Destinations != null && Entity.Destinations.Length == 0)
                    AddDestination(new DestinationContainer(new Destination()));
            }
            else
            {
                if (Entity.Destinations != null && Entity.Destinations.Length == 0)
                    AddDestination(new DestinationContainer(new Destination()));
            }
        }

        /// <summary>
        /// Invoked by TrdpNetInterfaceContainer.OnSaveCommand() at root ( network interfaces ) level.
        /// Writes model view telegram back to linq entity.
        /// </summary>
        protected override void OnWriteToEntity()
        {
            
            Entity.Name = Name;
            Entity.ComId = ComId;
            Entity.DataSetId = DataSetId;
            Entity.ComParameterId = ComParameterId;
            // Sink is saved as PortType.Source and Source as PortType.Destination, matching the
            // read mapping.
            Entity.Type = Direction == Directions.Sink ? PortType.Source : PortType.Destination;
            Entity.DiagPortType = DiagPortType;

            // A null MD or PD container leaves the entity's existing record untouched rather than
            // clearing it.
            if (MDParameter != null)
                Entity.MDParameter = MDParameter.Entity;

            if (PDParameter != null)
                Entity.PDParameter = PDParameter.Entity;


            // Children are written as their entity objects; their own OnWriteToEntity has to run
            // first for edits to appear.
            Entity.Sources = Sources.Select(s => s.Entity).ToArray();
            Entity.Destinations = Destinations.Select(d => d.Entity).ToArray();
            
        }


        

        /// <summary>
        /// Invoked by AddSourceCommand()
        /// </summary>
        /// <param name="source"></param>
        public void AddSource(SourceContainer source)
        {
            Sources.Add(source);
            SetDirtyFlag();
        }

        /// <summary>
        /// Invoked by DeleteSourceCommand(object dg)
        /// </summary>
        /// <param name="source"></param>
        public void RemoveSource(SourceContainer source)
        {
            Sources.Remove(source);
            SetDirtyFlag();
        }
        /// <summary>
        /// Invoked by telegram editor's selcted handler in case direction was changed.
        /// </summary>
        public void RemoveAllSources()
        {
            Sources.Clear();
            SetDirtyFlag();
        }

        /// <summary>
        /// Invoked by AddDestinationCommand()
        /// </summary>
        /// <param name="dest"></param>
        public void AddDestination(DestinationContainer dest)
        {
            Destinations.Add(dest);
            SetDirtyFlag();
        }


        /// <summary>
        /// Invoked by DeleteDestinationCommand(object dg).
        /// </summary>
        /// <param name="dest"></param>
        public void RemoveDestination(DestinationContainer dest)
        {
            Destinations.Remove(dest);
            SetDirtyFlag();
        }
        /// <summary>
        /// Invoked by telegram editor's SelectionChanged() handler in case direction was changed. 
        /// </summary>
        public void RemoveAllDestinations()
        {
            Destinations.Clear();
            SetDirtyFlag();
        }

        /// <summary>
        /// Update MDParameter
        /// </summary>
        /// <param name="md"></param>
        public void UpdateMdParameter(MDParameterContainer md)
        {
            // A null argument is ignored and leaves the telegram clean.
            if (md != null)
            {
                MDParameter = md;
                SetDirtyFlag();
            }
        }
        /// <summary>
        /// Update PDParameter
        /// </summary>
        /// <param name="pd"></param>
        public void UpdatePdParameter(PDParameterContainer pd)
        {
            if (pd != null)
            {
                PDParameter = pd;
                SetDirtyFlag();
            }
        }
        #endregion
    }
}
