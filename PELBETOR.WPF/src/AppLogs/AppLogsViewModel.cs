/*
 * Loads application log entries that match a set of filters and exposes them for binding. Each
 * filter setter (Username, StartDateTime, EndDateTime, ActionCode) calls UpdateView. UpdateView
 * sets the busy flag and status, then runs LoadLogs through the application dispatcher. LoadLogs
 * queries SolvatorLogger and raises change notification for AppLogs. The constructor assigns every
 * filter before it turns on updateAllowed, so startup runs no queries. It then creates the view
 * once, binds it to this instance and returns it from UserInterface.
 */
using PELBETOR.Core.Modules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.AppLogs
{
    public class AppLogsViewModel : ViewModelBase, IModelControl
    {

        AppLogsView appLogsView;

        public bool IsBusy { get; set; }
        public string Status { get; set; }
        public string Title { get; set; }

        public IEnumerable<LogActionModel> AppLogs { get; set; }

        /// <summary>
        /// Maps action keys to their entries as returned by SolvatorLogger.GetActionDictionary;
        /// ActionCode holds one of these keys.
        /// </summary>
        public Dictionary<string,string> Actions { get; set; }
        
        private string username;

        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                username = value;
                UpdateView();
            }
        }

        
        private DateTime startDateTime;

        public DateTime StartDateTime
        {
            get
            {
                return startDateTime;
            }
            set
            {
                startDateTime = value;
                UpdateView();
            }
        }

        
        private DateTime endDateTime;

        public DateTime EndDateTime
        {
            get
            {
                return endDateTime;
            }
            set
            {
                endDateTime = value;
                UpdateView();
            }
        }

        
        private string actionCode;

        /// <summary>
        /// The selected action key; setting it re-runs the query like the other filters.
        /// </summary>
        public string ActionCode
        {
            get { return actionCode; }
            set
            {
                actionCode = value;
                UpdateView();
            }
        }




        /// <summary>
        /// Stays false until the constructor finishes, so the filter assignments there don't each
        /// start a query.
        /// </summary>
        bool updateAllowed = false;

        public AppLogsViewModel()
        {
            Title = "Aktivnosti korisnika";
            // Example: if today is the 10th, the end is midnight at the start of the 11th and the
            // start is midnight on the 4th, so the range covers seven full days ending with today.
            EndDateTime = DateTime.Now.Date.AddDays(1);
            StartDateTime = EndDateTime.AddDays(-7);
            Actions = SolvatorLogger.GetActionDictionary();
            // On an empty dictionary FirstOrDefault returns a default KeyValuePair whose Key is
            // null, so ActionCode starts as null.
            ActionCode = Actions.FirstOrDefault().Key;

            OnPropertyChanged("Actions");

            appLogsView = new AppLogsView();
            appLogsView.DataContext = this;
            updateAllowed = true;
        }

        public UserControl UserInterface
        {
            get
            {
                return appLogsView;
            }
        }

        public void LoadLogs()
        {
            try
            {
                this.AppLogs = SolvatorLogger.GetActionsByQuery(StartDateTime, EndDateTime, Username, ActionCode);

                OnPropertyChanged("AppLogs");                
            }
            catch
            {
                
            }

            // Reached whether the query succeeded or threw, so the busy flag is always cleared.
            IsBusy = false;
        }

        public void UpdateView()
        {
            if (updateAllowed)
            {
                IsBusy = true;
                Status = "Pretraga aktivnosti";
                // Dispatcher.Invoke runs LoadLogs on the UI thread and returns only after it has
                // finished.
                System.Windows.Application.Current.Dispatcher.Invoke(() => LoadLogs());                
            }
        }

    }
}
