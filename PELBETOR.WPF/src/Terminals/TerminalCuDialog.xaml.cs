/*
 * Creates a new terminal record or edits an existing one, including which absence type each of the
 * function keys F2 to F6 is mapped to. The constructor fills the type and function-key combo boxes
 * and, in edit mode, copies the terminal's fields into the controls. Picking a type switches
 * function-key availability, the credential panels and the default port. On accept, ValidateInputs
 * checks the fields in a fixed order, the controls are written back into the same model, and the
 * model goes to AddTerminal or UpdateTerminal depending on whether its Id is empty. The model
 * returned by the service then replaces the stored one.
 */
using TerminalTypeCode = TerminalDevice.Interface.Constants.TerminalTypeCode;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Terminals;
using PELBETOR.Core.Modules.Workdays;
using PELBETOR.WPF.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PELBETOR.WPF.Controls.Terminals
{
    /// <summary>
    /// Interaction logic for TerminalCuDialog.xaml
    /// </summary>
    public partial class TerminalCuDialog : Window
    {
        ITerminalServices terminalServices;
        IWorkdayServices workdayServices;
        /// <summary>
        /// Model being edited: a fresh TerminalModel when the dialog was opened with null, and
        /// replaced by the service's result after saving.
        /// </summary>
        TerminalModel terminalCu;

        public TerminalCuDialog(TerminalModel terminal)
        {
            InitializeComponent();
            this.terminalCu = terminal != null ? terminal : new TerminalModel();

            string olapQl = Settings.Default.OLAP_QL;
            string ranxLkp = Settings.Default.RANX_LKP;
            terminalServices = new TerminalServices(olapQl, ranxLkp, false);
            workdayServices = new WorkdayServices();

            List<LookupItem> terminalTypes = GetTerminalTypes();
            // One list instance is shared by all five function-key combo boxes. Its first entry,
            // with an empty Guid, stands for an unused key, and btnAccept_Click skips any key
            // whose selection has that Id.
            List<LookupItem> absencesAllowed = new List<LookupItem>();
            absencesAllowed.Add(new LookupItem() { Id = Guid.Empty, Name = "- NE KORISTI SE -" });
            foreach (var el in workdayServices.GetWorkdayAbsenceTypes(false).ToList())
            {
                absencesAllowed.Add(el);
            }

            cmbTerminalType.ItemsSource = terminalTypes;
            cmbF2Key.ItemsSource = absencesAllowed;
            cmbF3Key.ItemsSource = absencesAllowed;
            cmbF4Key.ItemsSource = absencesAllowed;
            cmbF5Key.ItemsSource = absencesAllowed;
            cmbF6Key.ItemsSource = absencesAllowed;

            // A new terminal starts with the Dahua default port in txtPort, although no type is
            // selected in the combo box.
            if (terminal == null)
            {
                this.Title = "Dodavanje novog terminala";
                this.ReloadCommPort(TerminalTypeCode.Dahua);
            }
            else
            {
                this.Title = "Izmjena terminala";
                txtTerminalName.Text = terminal.Name;
                txtIpAddress.Text = terminal.IpAddress;
                txtUsername.Text = terminal.Username;
                txtPassword.Text = terminal.Password;

                // Types are matched by Code because GetTerminalTypes creates new Guids on every
                // call, so their Ids cannot match anything stored on the terminal.
                LookupItem terminalType = terminalTypes.FirstOrDefault(q => q.Code == terminal.TerminalTypeCode);
                if (terminalType != null)
                {
                    cmbTerminalType.SelectedValue = terminalType;
                }
                // Set after the type, whose SelectionChanged handler writes the type's default port.
                txtPort.Text = terminal.Port.ToString();

                // Keys F2 to F6 each follow the same pattern: the stored mapping's absence type is
                // looked up by Id in absencesAllowed, and a key with no mapping shows the unused
                // entry. If the stored absence type is not in the list, the selection becomes
                // null, and saving then drops that key.
                TerminalFuncKeyModel f2 = terminal.FuncKeys.Where(q => q.FuncKey == 2).FirstOrDefault();
                if (f2 != null)
                {
                    cmbF2Key.SelectedValue = absencesAllowed.Where(q => q.Id == f2.AbsenceType.Id).FirstOrDefault();
                }
                else
                {
                    cmbF2Key.SelectedValue = absencesAllowed.FirstOrDefault();
                }

                TerminalFuncKeyModel f3 = terminal.FuncKeys.Where(q => q.FuncKey == 3).FirstOrDefault();
                if (f3 != null)
                {
                    cmbF3Key.SelectedValue = absencesAllowed.Where(q => q.Id == f3.AbsenceType.Id).FirstOrDefault();
                }
                else
                {
                    cmbF3Key.SelectedValue = absencesAllowed.FirstOrDefault();
                }

                TerminalFuncKeyModel f4 = terminal.FuncKeys.Where(q => q.FuncKey == 4).FirstOrDefault();
                if (f4 != null)
                {
                    cmbF4Key.SelectedValue = absencesAllowed.Where(q => q.Id == f4.AbsenceType.Id).FirstOrDefault();
                }
                else
                {
                    cmbF4Key.SelectedValue = absencesAllowed.FirstOrDefault();
                }

                TerminalFuncKeyModel f5 = terminal.FuncKeys.Where(q => q.FuncKey == 5).FirstOrDefault();
                if (f5 != null)
                {
                    cmbF5Key.SelectedValue = absencesAllowed.Where(q => q.Id == f5.AbsenceType.Id).FirstOrDefault();
                }
                else
                {
                    cmbF5Key.SelectedValue = absencesAllowed.FirstOrDefault();
                }

                TerminalFuncKeyModel f6 = terminal.FuncKeys.Where(q => q.FuncKey == 6).FirstOrDefault();
                if (f6 != null)
                {
                    cmbF6Key.SelectedValue = absencesAllowed.Where(q => q.Id == f6.AbsenceType.Id).FirstOrDefault();
                }
                else
                {
                    cmbF6Key.SelectedValue = absencesAllowed.FirstOrDefault();
                }

                // Called explicitly because the SelectionChanged handler runs only when a matching
                // type was found and selected above; without this call, an unmatched type would
                // leave the function keys and credential panels in their prior state.
                this.ReloadRelatedTerminalComponents(terminal.TerminalTypeCode);
            }
        }

        /// <summary>
        /// Checks the fields in order and stops at the first failure, writing its message to
        /// lblFinalValidation. Returns true only when every check passes and no other terminal has
        /// the same address. The label is cleared first so an old message does not remain.
        /// </summary>
        private bool ValidateInputs()
        {
            lblFinalValidation.Content = "";

            int port = 0;

            if(txtTerminalName.Text.Trim() == "")
            {
                lblFinalValidation.Content = "Morate unijeti naziv terminala";
            }
            else if(txtIpAddress.Text.Trim() == "")
            {
                lblFinalValidation.Content = "Morate unijeti IP adresu terminala";
            }
            else if(!IPAddress.TryParse(txtIpAddress.Text.Trim(), out _))
            {
                lblFinalValidation.Content = "Format IP adrese nije ispravan";
            }
            else if (txtPort.Text.Trim() == "")
            {
                lblFinalValidation.Content = "Morate unijeti port";
            }
            else if(!Int32.TryParse(txtPort.Text.Trim(), out port))
            {
                lblFinalValidation.Content = "Format porta nije ispravan";
            }
            else if(port < 100 || port > 63000)
            {
                lblFinalValidation.Content = "Port mora biti između 100 i 60000";
            }
            else if (cmbTerminalType.SelectedValue == null)
            {
                lblFinalValidation.Content = "Morate izabrati tip terminala";
            }
            else
            {
                // Compares the parsed address's ToString form, which is the same form
                // btnAccept_Click stores, against each stored IpAddress. Only the first match is
                // examined.
                TerminalModel existing = terminalServices.GetAllTerminals().Where(q => q.IpAddress == IPAddress.Parse(txtIpAddress.Text.Trim()).ToString()).FirstOrDefault();
                // A match that carries the edited terminal's own Id is allowed, so saving an
                // unchanged address is not treated as a duplicate.
                if (existing == null || existing.Id == terminalCu.Id)
                {
                    return true;
                }

                lblFinalValidation.Content = "Terminal sa unijetom IP adresom već postoji";
            }

            return false;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            if (!this.ValidateInputs())
            {
                return;
            }
            else
            {
                // Parsing succeeds here because ValidateInputs has already accepted the same
                // trimmed text.
                IPAddress ipAddr = IPAddress.Parse(txtIpAddress.Text.Trim());

                terminalCu.Name = txtTerminalName.Text.Trim();
                terminalCu.IpAddress = ipAddr.ToString();
                terminalCu.Port = Int32.Parse(txtPort.Text.Trim());
                terminalCu.Username = txtUsername.Text.Trim();
                terminalCu.Password = txtPassword.Text.Trim();
                // ValidateInputs has already required a type, so the cast result is not null.
                terminalCu.TerminalTypeCode = ((LookupItem)cmbTerminalType.SelectedValue).Code;
                // The function-key list is rebuilt from scratch, so mappings that are not
                // reselected are removed. Each non-null selection whose Id is not the unused
                // entry's empty Guid becomes one mapping with its key number.
                terminalCu.FuncKeys = new List<TerminalFuncKeyModel>();

                if (cmbF2Key.SelectedValue != null && ((LookupItem)cmbF2Key.SelectedValue).Id != Guid.Empty)
                {
                    ((List<TerminalFuncKeyModel>)terminalCu.FuncKeys).Add(new TerminalFuncKeyModel() { FuncKey = 2, AbsenceType = (LookupItem)cmbF2Key.SelectedValue });
                }
                if (cmbF3Key.SelectedValue != null && ((LookupItem)cmbF3Key.SelectedValue).Id != Guid.Empty)
                {
                    ((List<TerminalFuncKeyModel>)terminalCu.FuncKeys).Add(new TerminalFuncKeyModel() { FuncKey = 3, AbsenceType = (LookupItem)cmbF3Key.SelectedValue });
                }
                if (cmbF4Key.SelectedValue != null && ((LookupItem)cmbF4Key.SelectedValue).Id != Guid.Empty)
                {
                    ((List<TerminalFuncKeyModel>)terminalCu.FuncKeys).Add(new TerminalFuncKeyModel() { FuncKey = 4, AbsenceType = (LookupItem)cmbF4Key.SelectedValue });
                }
                if (cmbF5Key.SelectedValue != null && ((LookupItem)cmbF5Key.SelectedValue).Id != Guid.Empty)
                {
                    ((List<TerminalFuncKeyModel>)terminalCu.FuncKeys).Add(new TerminalFuncKeyModel() { FuncKey = 5, AbsenceType = (LookupItem)cmbF5Key.SelectedValue });
                }
                if (cmbF6Key.SelectedValue != null && ((LookupItem)cmbF6Key.SelectedValue).Id != Guid.Empty)
                {
                    ((List<TerminalFuncKeyModel>)terminalCu.FuncKeys).Add(new TerminalFuncKeyModel() { FuncKey = 6, AbsenceType = (LookupItem)cmbF6Key.SelectedValue });
                }

                // An empty Id routes the model to AddTerminal and any other Id to UpdateTerminal.
                if (terminalCu.Id == Guid.Empty)
                {
                    terminalCu = terminalServices.AddTerminal(terminalCu);
                }
                else
                {
                    terminalCu = terminalServices.UpdateTerminal(terminalCu);
                }

                // Setting DialogResult closes the dialog and makes ShowDialog return true to the
                // caller.
                DialogResult = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Any key outside the top-row digits D0 to D9 and the numpad digits NumPad0 to NumPad9 is
        /// marked handled.
        /// </summary>
        private void txtInteger_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Cancels every paste attempt on the control this handler is attached to, so pasted text
        /// never reaches it.
        /// </summary>
        private void txt_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            e.CancelCommand();
        }

        /// <summary>
        /// Same digit filter as txtInteger_KeyDown, plus the main-keyboard period (OemPeriod). The
        /// numpad Decimal key is not in the allowed set.
        /// </summary>
        private void txtIpAddress_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) && e.Key != Key.OemPeriod)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Unlike the constructor's call, this handler also resets txtPort to the chosen type's
        /// default, replacing any port typed before the change.
        /// </summary>
        private void cmbTerminalType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string newTerminalTypeCode = ((LookupItem)cmbTerminalType.SelectedValue).Code;

            this.ReloadRelatedTerminalComponents(newTerminalTypeCode);

            //Only in this scenario reload ports
            this.ReloadCommPort(newTerminalTypeCode);
        }

        private void cmbFuncKey_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// ZKTecoBW disables all five function-key combo boxes, and every other code enables them.
        /// The credential panels are Visible only for Dahua; otherwise they are Hidden, which keeps
        /// their layout space.
        /// </summary>
        private void ReloadRelatedTerminalComponents(string terminalTypeCode)
        {
            //Funcionality related to func keys
            if(terminalTypeCode == TerminalTypeCode.ZKTecoBW)
            {
                cmbF2Key.IsEnabled = false;
                cmbF3Key.IsEnabled = false;
                cmbF4Key.IsEnabled = false;
                cmbF5Key.IsEnabled = false;
                cmbF6Key.IsEnabled = false;
            }
            else
            {
                cmbF2Key.IsEnabled = true;
                cmbF3Key.IsEnabled = true;
                cmbF4Key.IsEnabled = true;
                cmbF5Key.IsEnabled = true;
                cmbF6Key.IsEnabled = true;
            }

            //Functionality related to dahua username & password
            Visibility visibility = terminalTypeCode == TerminalTypeCode.Dahua ? Visibility.Visible : Visibility.Hidden;
            panelUsername.Visibility = visibility;
            panelPassword.Visibility = visibility;
        }

        /// <summary>
        /// Overwrites whatever port is currently in txtPort.
        /// </summary>
        private void ReloadCommPort(string terminalTypeCode)
        {
            txtPort.Text = terminalTypeCode == TerminalTypeCode.Dahua ? "37777" : "4370";
        }

        /// <summary>
        /// Returns a new list on each call. Code is the value saved to the terminal's
        /// TerminalTypeCode.
        /// </summary>
        private List<LookupItem> GetTerminalTypes()
        {
            return new List<LookupItem>()
            {
                new LookupItem() {Id = Guid.NewGuid(), Code = TerminalTypeCode.Dahua, Name = "Dahua"},
                new LookupItem() {Id = Guid.NewGuid(), Code = TerminalTypeCode.ZKTecoTFT, Name = "ZKTeco TFT"},
                new LookupItem() {Id = Guid.NewGuid(), Code = TerminalTypeCode.ZKTecoBW, Name = "ZKTeco BW (SC203)"},
            };
        }
    }
}
