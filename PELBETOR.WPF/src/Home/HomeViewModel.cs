/*
 * Start page model: it creates its view once, binds the view to itself and exposes whether the
 * manuals panel is shown, a choice kept in the application settings.
 */
using PELBETOR.WPF.Properties;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls.Home
{
    public class HomeViewModel : ViewModelBase, IModelControl
    {
        private HomeView homeView;

        private bool showManuals;

        public HomeViewModel()
        {
            homeView = new HomeView();
            Title = "Početna strana";
            // Going through the setter also writes and saves the setting during construction.
            ShowManuals = Settings.Default.SM8J_QWE3;
            // The view binds ShowManuals and ManualsVisibility.
            homeView.DataContext = this;
        }

        #region Properties

        public string Title { get; set; }
        public string Status { get; set; }
        public bool IsBusy { get; set; }

        public bool ShowManuals
        {
            get => showManuals;
            set
            {
                showManuals = value;
                // Each change is saved at once, so the choice carries over to the next run.
                Settings.Default.SM8J_QWE3 = ShowManuals;
                Settings.Default.Save();
                // The manuals panel follows the check box.
                OnPropertyChanged("ShowManuals");
                OnPropertyChanged("ManualsVisibility");
            }
        }

        /// <summary>
        /// Derived from ShowManuals with no field of its own, so the ShowManuals setter raises its
        /// change notice too.
        /// </summary>
        public string ManualsVisibility
        {
            get => ShowManuals ? "Visible" : "Collapsed";
        }

        #endregion Properties
        public UserControl UserInterface => homeView;

        #region Methods

        public void UpdateView()
        {
        }

        #endregion Methods
    }
}
