/*
 * A WPF view-model for one clickable cell holds its text, tooltip, colours, border thickness and
 * selected and invalid flags, and each setter raises a change notification so bound controls
 * refresh. The two commands made in the constructor pass clicks on to optional callbacks with the
 * item's integer ID. That lets an owner of many items tell which one was clicked.
 */
using System.Windows.Media;
using System.Windows.Input;
using Milatix.LionFramework.Infrastructure;
using System.Windows;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator{
    /// <summary>
    /// Receives the ID of the clicked item rather than the item itself.
    /// </summary>
    public delegate void CBMouseClick(int ID);
    public class DataPieceItem : BaseViewModel{
        /// <summary>
        /// Its value is also what ToString returns.
        /// </summary>
        public string       Text { 
             get {
                  return _Text;
             } set {
                  _Text = value;
                  base.OnPropertyChanged("Text");
             }
        }
        private string      _Text;
        public string       ToolTip {
             get {
                  return _ToolTip;
             } set {
                  _ToolTip = value;
                  base.OnPropertyChanged("ToolTip");;
             }
        }
        private string      _ToolTip;

        private Brush       bg;
        public Brush        Background { 
             get { 
                  return bg;
             } set { 
                  bg = value;
                  base.OnPropertyChanged("Background");
             } 
        }

        private Thickness   _BorderThickness;
        public Thickness    BorderThickness { 
             get { 
                  return _BorderThickness;
             } set { 
                  _BorderThickness = value;
                  base.OnPropertyChanged("BorderThickness");
             } 
        }

        private Brush       fg;
        public Brush        Foreground { 
             get { 
                  return fg;
             } set { 
                  fg = value;
                  base.OnPropertyChanged("Foreground");
             } 
        }

        /// <summary>
        /// Only stored and announced here; anything it changes on screen comes from bindings.
        /// </summary>
        private bool        _bIsSelected;
        public bool         IsSelected { 
             get {
                return _bIsSelected;
             } set { 
                  _bIsSelected = value;
                  base.OnPropertyChanged("IsSelected");
             }
        }

        private bool        _bIsInvalid;
        public bool         IsInvalid {
             get {
                return _bIsInvalid;
             } set {
                  _bIsInvalid = value;
                  base.OnPropertyChanged("IsInvalid");
             }
        }


        /// <summary>
        /// The id is fixed here, since nothing else in the class writes ID; Text starts empty, with
        /// white background, black text and a one-pixel border on all sides.
        /// </summary>
        public DataPieceItem(int id){
            ID                  = id;
            Text                = "";
            Background          = Brushes.White;
            Foreground          = Brushes.Black;
            BorderThickness     = new Thickness(1,1,1,1);
            // Each command wraps a Do method below, whose object parameter is ignored.
            MouseClickCmd       = new RelayCommand(DoMouseClickCmd);
            MouseDblClickRightCmd = new RelayCommand(DoMouseDblClickRightCmd);
        }

        public ICommand MouseClickCmd { get; internal set; }
        public ICommand MouseDblClickRightCmd { get; internal set; }

        public ICommand MouseSimpleClickCmd { get; internal set; }

        /// <summary>
        /// Without an assigned callback the click is silently dropped.
        /// </summary>
        public void DoMouseClickCmd(object obj) {
             if(cbMouseClick!=null){
                  cbMouseClick(ID);
             }
        }

        public void DoMouseDblClickRightCmd(object obj){
             if(cbMouseDblClickRight!=null){
                  cbMouseDblClickRight(ID);
             }
        }

        private int ID;
        /// <summary>
        /// Public fields the owner assigns after construction; plain assignment replaces any
        /// earlier handler.
        /// </summary>
        public CBMouseClick cbMouseClick = null;
        public CBMouseClick cbMouseDblClickRight = null;


        /// <summary>
        /// Lets controls that show an item without a template display its Text.
        /// </summary>
        public override string ToString() {
             return Text;
        }
    }
}
