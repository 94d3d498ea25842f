using Telerik.Windows.Controls;

namespace PELBETOR.WPF.Controls
{
    /// <summary>
    /// Gives the texts the Telerik controls show by themselves in the program's language; the main
    /// view sets it as LocalizationManager.Manager. Keys it does not know keep Telerik's text.
    /// </summary>
    public class TelerikLocalizationManager : LocalizationManager
    {
        public override string GetStringOverride(string key)
        {
            switch (key)
            {
                case "Alert":
                    return "Upozorenje";
                default:
                    return base.GetStringOverride(key);
            }
        }
    }
}
