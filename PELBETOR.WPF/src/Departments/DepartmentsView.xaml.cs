using System.Windows;

namespace PELBETOR.WPF.Controls.Departments
{
    /// <summary>
    /// Логика взаимодействия для DepartmentsView.xaml
    /// </summary>
    public partial class DepartmentsView
    {
        public DepartmentsView()
        {
            // Builds the tree declared in XAML, including dataGrid, so it must run first.
            InitializeComponent();
        }
    }
}
