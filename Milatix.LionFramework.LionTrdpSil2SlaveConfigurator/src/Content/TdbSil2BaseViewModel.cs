/*
 * Base for tab view models that each carry a Guid identity, an optional navigation entry, an error
 * count and one ResultPresenterVM of messages. The ResultSet property and the Inform helpers all
 * feed that single presenter. Setting ResultSet clears it and adds the new set, the Inform
 * overloads add result sets or text lines, and InformCritical shows a message box instead.
 * Subclasses supply MenuEntryName and can react to error count changes through
 * OnErrorCounterUpdate.
 */
using System;

using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    public abstract class TdbSil2BaseViewModel : TabViewModel
    {
        #region Mebers

        private int _errorCounter;
        private Guid _guid;
        private TdbNavItemVM _menuEntry;
        /// <summary>
        /// Created with the instance and never replaced. Results exposes this same object, so
        /// anything bound to it sees every Clear, Cleanup and Add made below.
        /// </summary>
        private ResultPresenterVM _Results = new ResultPresenterVM();
        public abstract string MenuEntryName { get; } 
        private ResultSet _ResultSet;

        #endregion

        #region Constructor

        public TdbSil2BaseViewModel()
        {
            // Each instance gets a new Guid here, fixed for its lifetime, and Ident defaults to
            // its string form.
            _guid = Guid.NewGuid();
        }

        #endregion

        #region Properties

        public int ErrorCounter
        {
            get
            {
                return _errorCounter;
            }
            set
            {
                // Unlike MenuEntry, a change raises no PropertyChanged. Subclasses learn of it
                // only through OnErrorCounterUpdate, which runs after the field is stored, and an
                // equal value calls nothing.
                if (value != _errorCounter)
                {
                    _errorCounter = value;
                    OnErrorCounterUpdate(value);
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
                return _guid;
            }
        }

        public virtual string Ident
        {
            get
            {
                // Guid.ToString gives the standard form of 32 hex digits grouped 8-4-4-4-12 with
                // hyphens; subclasses can override this.
                return _guid.ToString();
            }
        }

        public TdbNavItemVM MenuEntry
        {
            get
            {
                return _menuEntry;
            }
            set
            {
                if (value != _menuEntry)
                {
                    _menuEntry = value;
                    OnPropertyChanged("MenuEntry");
                }
            }
        }

        public ResultSet ResultSet
        {
            get
            {
                return _ResultSet;
            }
            set
            {
                // Unlike the other setters there is no equality check, so assigning the same
                // ResultSet again still rebuilds the list.
                _ResultSet = value;

                RefreshInfoList();
            }
        }

        public ResultPresenterVM Results { get { return _Results; } }

        #endregion

        #region Protected
        protected void RefreshInfoList()
        {
            // Clear comes before the add, so afterwards Results holds only the current ResultSet.
            // With a null ResultSet, Add is called with null.
            _Results.Clear();

            Inform(ResultSet);
            
        }

        protected void Inform_Cleanup()
        {
            _Results.Cleanup();
        }

        protected void Inform(ResultSet rs)
        {
            _Results.Add(rs);
        }

        protected void Inform(ResultCondition cond, string sWhat, bool bClearFirst = false)
        {
            // Each text message is also echoed to the console before it reaches the presenter.
            Console.WriteLine("Inform: " + sWhat);

            if (bClearFirst) {
                // bClearFirst calls Cleanup, not the Clear that RefreshInfoList uses, before the
                // text is appended.
                _Results.Cleanup();
            };
            _Results.Add(new ResultText(cond, sWhat));
        }

        /// <summary>
        /// Shows a modal box titled "Command Error" with an OK button and the Hand icon, which
        /// blocks until closed. Nothing is added to Results.
        /// </summary>
        protected void InformCritical(ResultCondition cond, string sWhat, bool bClearFirst = false)
        {
            // Used as replacement of the MultiMessageBox which is not able to display a long text.
            System.Windows.MessageBox.Show(sWhat, "Command Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
        }

        #endregion
    }
}
