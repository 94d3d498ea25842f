/*
 * Lets a host show a module's view, title, status and busy state and ask it to refresh.
 */
namespace PELBETOR.WPF.Controls
{
    using System.Windows.Controls;

    public interface IModelControl
    {
        string Title { get; set; }
        string Status { get; set; }
        UserControl UserInterface { get; }
        void UpdateView();
        bool IsBusy { get; set; }
    }
}
