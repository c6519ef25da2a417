/*
 * Abstract base for the configurator's tab pages. It gives each instance a fresh Guid, which also
 * serves as its default Ident, and holds a navigation menu entry and an error counter with an
 * overridable update hook. Its Inform methods feed a result presenter that is created once and
 * kept for the instance's lifetime.
 */
using Milatix.LionFramework.Infrastructure;
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    public abstract class TdbBaseViewModel : TabViewModel
    {
        #region Fields
        private int _errorCounter;
        private Guid _guid;
        private TdbNavItemVM _menuEntry;
        /// <summary>
        /// Created with the instance and never replaced; Clear, Cleanup and the Inform methods all
        /// act on this same object.
        /// </summary>
        private Container.ResultPresenterVM _Results = new Container.ResultPresenterVM();
        private Container.ResultSet _ResultSet;
        #endregion

        public abstract string MenuEntryName
        {
            get;
        }

        #region Constructors

        public TdbBaseViewModel()
        {
            // A new Guid per instance, so two pages of the same type still have different Ident
            // values.
            this._guid = Guid.NewGuid();
        }

        #endregion

        #region Properties

        public int ErrorCounter
        {
            get
            {
                return this._errorCounter;
            }

            // The hook runs only when the value actually changes; no PropertyChanged is raised for
            // ErrorCounter.
            set
            {
                if (value != this._errorCounter)
                {
                    this._errorCounter = value;
                    this.OnErrorCounterUpdate(value);
                }
            }
        }

        protected virtual void OnErrorCounterUpdate(int value)
        {
        }

        public Guid Guid
        {
            get
            {
                return this._guid;
            }
        }

        public virtual string Ident
        {
            get
            {
                return this._guid.ToString();
            }
        }

        public TdbNavItemVM MenuEntry
        {
            get
            {
                return this._menuEntry;
            }

            set
            {
                if (value != this._menuEntry)
                {
                    this._menuEntry = value;

                    this.OnPropertyChanged();
                }
            }
        }

        public Container.ResultSet ResultSet
        {
            get
            {
                return _ResultSet;
            }

            // No equality check: each assignment clears the presenter and adds the set again.
            set
            {
                _ResultSet = value;
                RefreshInfoList();
            }
        }

        public Container.ResultPresenterVM Results
        {
            get
            {
                return this._Results;
            }
        }

        #endregion

        protected void RefreshInfoList()
        {
            _Results.Clear();
            Inform(ResultSet);
        }

        protected void Inform_Cleanup()
        {
            _Results.Cleanup();
        }

        protected void Inform(Container.ResultSet rs)
        {
            _Results.Add(rs);
        }

        /// <summary>
        /// bClearFirst calls Cleanup, which is a different call from the Clear used by
        /// RefreshInfoList.
        /// </summary>
        protected void Inform(Container.ResultCondition cond, string sWhat, bool bClearFirst = false)
        {
            Console.WriteLine("Inform: " + sWhat);

            if (bClearFirst)
            {
                _Results.Cleanup();
            }
            _Results.Add(new Container.ResultText(cond, sWhat));
        }

        /// <summary>
        /// Shows sWhat in a modal error box and adds nothing to Results.
        /// </summary>
        protected void InformCritical(Container.ResultCondition cond, string sWhat, bool bClearFirst = false)
        {
            MessageBox.Show(sWhat, "Command Error", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
