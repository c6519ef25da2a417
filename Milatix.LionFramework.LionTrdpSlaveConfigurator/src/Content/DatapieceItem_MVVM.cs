/*
 * View models for a grid of clickable data pieces. Each DataPieceItem holds display state whose
 * setters raise change notifications for binding. It also exposes three commands that report its
 * ID to callbacks set by the owner. DataPieceItemLine groups items into one observable row, so a
 * grid is a collection of these lines.
 */
#region USING

using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.ObjectModel;

using Microsoft.Win32;

using Milatix.LionFramework.Infrastructure;

#endregion // USING

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
	public class DataPieceItem : BaseViewModel
	{
		private string _Text;
		private string _ToolTip;

		private Brush bg;
		private Thickness _BorderThickness;
		private Brush fg;

		private bool _bIsSelected;
		private bool _bIsInvalid;

		/// <summary>
		/// Set once in the constructor and passed to each callback, so the owner can tell which
		/// piece was clicked without holding a reference to it.
		/// </summary>
		private int ID;


		/// <summary>
		/// Assigned from outside after construction; while a callback is null, the matching command
		/// does nothing.
		/// </summary>
		public CBMouseClick cbMouseClick = null;
		public CBMouseClick cbMouseSimpleClick = null;
		public CBMouseClick cbMouseDblClick = null;

		public string Text
		{
			set
			{
				this._Text = value;
				OnPropertyChanged ("Text");
			}
			get
			{
				return this._Text;
			}
		}

		public string ToolTip
		{
			set
			{
				this._ToolTip = value;
				OnPropertyChanged ("ToolTip");
			}
			get
			{
				return _ToolTip;
			}
		}
		
		public Brush Background
		{
			set
			{
				this.bg = value;
				OnPropertyChanged ("Background");
			}
			get
			{
				return this.bg;
			}
		}
		
		public Thickness BorderThickness
		{
			set
			{
				this._BorderThickness = value;
				OnPropertyChanged ("BorderThickness");
			}
			get
			{
				return this._BorderThickness;
			}
		}

		public Brush Foreground
		{
			set
			{
				this.fg = value;
				OnPropertyChanged ("Foreground");
			}
			get
			{
				return this.fg;
			}
		}

		public bool IsSelected
		{
			set
			{
				this._bIsSelected = value;
				OnPropertyChanged ("IsSelected");
			}
			get
			{
				return this._bIsSelected;
			}
		}

		public bool IsInvalid
		{
			set
			{
				this._bIsInvalid = value;
				OnPropertyChanged ("IsInvalid");
			}
			get 
			{
				return _bIsInvalid; 
			}
		}

		/// <summary>
		/// Starts as an empty white cell with black text and a one-unit border on every side; the
		/// setters already raise change notifications here.
		/// </summary>
		public DataPieceItem(int id)
		{
			ID = id;
			Text = "";
			Background = Brushes.White;
			Foreground = Brushes.Black;
			BorderThickness = new Thickness(1.0,1.0,1.0,1.0);

			// Each command ignores its parameter and calls the callback for its own kind of click.
			MouseClickCmd		= new RelayCommand(DoMouseClickCmd);
			MouseSimpleClickCmd	= new RelayCommand(DoMouseSimpleClickCmd);
			MouseDblClickCmd	= new RelayCommand(DoMouseDblClickCmd);
		}

		public ICommand MouseClickCmd { get; internal set; }
		public ICommand MouseSimpleClickCmd { get; internal set; }
		public ICommand MouseDblClickCmd { get; internal set; }


		public void DoMouseClickCmd(object obj)
		{
			if (cbMouseClick != null)
				cbMouseClick(ID);
		}

		public void DoMouseSimpleClickCmd(object obj)
		{
			if (cbMouseSimpleClick != null)
				cbMouseSimpleClick(ID);
		}

		public void DoMouseDblClickCmd(object obj)
		{
			if (cbMouseDblClick != null)
				cbMouseDblClick(ID);
		}

		/// <summary>
		/// Returns Text, so a new item shows as an empty string.
		/// </summary>
		public override string ToString()
		{
			return Text;
		}

	}


	public class DataPieceItemLine : BaseViewModel
	{
		private ObservableCollection<DataPieceItem> _DataLine;

		public ObservableCollection<DataPieceItem> DataLine
		{
			set
			{
				this._DataLine = value;
				OnPropertyChanged ("DataLine");
			}
			get 
			{
				return this._DataLine;
			}
		}

		public DataPieceItemLine()
		{
			DataLine = new ObservableCollection<DataPieceItem> ();
		}

	}

}
