/*
 * Modal dialog that collects a department, an export format and a target folder. The folder button
 * and the accept button both run ValidatePath, which accepts only an existing folder with no files
 * in it. Accept fills the public properties first, then checks them in order, and sets
 * DialogResult to true only when every check passes.
 */
namespace PELBETOR.WPF.Controls.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using System.Windows.Shapes;
    using PELBETOR.Core.Modules;
    using System.IO;

    /// <summary>
    /// Interaction logic for ExportDepartmentReportsDialog.xaml
    /// </summary>
    public partial class ExportDepartmentReportsDialog : Window
    {
        /// <summary>
        /// These are set before validation, so they keep the last attempted values even if the
        /// dialog is later cancelled.
        /// </summary>
        public LookupItem SelectedDepartment { get; set; }
        public string Format { get; set; }
        public string Path { get; set; }

        public ExportDepartmentReportsDialog(IEnumerable<LookupItem> departments)
        {
            InitializeComponent();
            cmbDepartments.ItemsSource = departments;
            // With an empty list this is null, and accepting then reports that no department is
            // chosen.
            cmbDepartments.SelectedValue = departments.FirstOrDefault();

            // Keys are file extensions and values are readable names.
            cmbFormats.ItemsSource = new Dictionary<string, string>()
            {
                { "xlsx", "Excel"},    { "pdf", "PDF"}, 
                { "xps", "XPS"}, { "csv", "CSV"}, { "txt", "Tekstualni fajl"}
            };

        }

        private void btnChoosePath_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            DialogResult result = folderDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(folderDialog.SelectedPath))
            {
                txtPath.Text = folderDialog.SelectedPath;
                // Validates at once so problems show as soon as a folder is picked.
                ValidatePath();
            }

        }

        private bool ValidatePath()
        {
            lblValidation.Content = "";
            try
            {
                // prazan
                if (string.IsNullOrEmpty(txtPath.Text))
                {
                    lblValidation.Content = "Izaberite putanju direktorijuma";
                    return false;
                }

                // Only top-level files count, so a folder holding just subdirectories passes. A
                // missing or malformed path, including one of only spaces, throws and lands in the
                // catch below.
                if (Directory.GetFiles(txtPath.Text).Count() > 0)
                {
                    lblValidation.Content = "Direktorijum mora biti prazan";
                    return false;
                }
            }
            catch
            {

                lblValidation.Content = "Došlo je do greške. Provjerite putanju direktorijuma.";
                return false;
            }
            return true;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            SelectedDepartment = cmbDepartments.SelectedValue as LookupItem;
            Format = cmbFormats.SelectedValue as string;
            Path = txtPath.Text;
            lblValidation.Content = "";
            // The checks stop at the first failure, so only one message is shown at a time.
            if (SelectedDepartment == null)
            {
                lblValidation.Content = "Izaberite odjel";
                return;
            }
            if ( string.IsNullOrEmpty(Format) )
            {
                lblValidation.Content = "Izaberite format";
                return;
            }
            
            if (! ValidatePath()  )
            {
                return;
            }
            // Setting DialogResult closes a window opened with ShowDialog and hands this value
            // back to the caller.
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
