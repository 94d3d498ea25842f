// Stand-in for Telerik UI for WPF (the Telerik.Windows.Controls assemblies and their XAML namespace
// http://schemas.telerik.com/2008/xaml/presentation), which is not served here. It is not Telerik's
// code: it carries only the types and members that PELBETOR.WPF uses, each
// written from those callers on the nearest standard WPF control, so that the program compiles here
// and runs on Windows:
//   RadDatePicker, RadDateTimePicker  -> DatePicker (SelectedValue, SelectionChanged, Culture)
//   RadTimeSpanPicker                 -> TextBox holding a TimeSpan? Value, shown and typed as H:mm
//   RadAutoCompleteBox                -> editable ComboBox (SearchText, TextSearchPath, SelectionMode)
//   RadWatermarkTextBox               -> TextBox (WatermarkContent is kept, not drawn)
//   RadRichTextBoxRibbonUI            -> ContentControl (empty)
//   RadWindow.Alert                   -> MessageBox with one OK button
//   ViewModelBase                     -> INotifyPropertyChanged; DelegateCommand -> ICommand
//   LocalizationManager               -> the strings this stand-in shows, overridable by key
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Telerik.Windows.Controls.TimeSpanPicker;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsPrefix("http://schemas.telerik.com/2008/xaml/presentation", "telerik")]

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for the name it is given.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A command that always can execute and runs its action with the command parameter.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;

        public DelegateCommand(Action<object> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        // CanExecute never changes, so nothing is ever raised.
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }

    /// <summary>
    /// The strings the stand-in shows by itself. A program sets its own manager with Manager and
    /// overrides GetStringOverride to translate them; keys it does not answer keep the default.
    /// Keys used: "Alert" (caption of RadWindow.Alert when no Header is given).
    /// </summary>
    public class LocalizationManager
    {
        private static readonly Dictionary<string, string> defaultStrings = new Dictionary<string, string>
        {
            { "Alert", "Alert" },
        };

        private static LocalizationManager manager = new LocalizationManager();

        public static LocalizationManager Manager
        {
            get { return manager; }
            set { manager = value ?? new LocalizationManager(); }
        }

        public virtual string GetStringOverride(string key)
        {
            return null;
        }

        public string GetString(string key)
        {
            string value = GetStringOverride(key);
            if (value != null)
            {
                return value;
            }
            return defaultStrings.TryGetValue(key, out value) ? value : key;
        }
    }

    /// <summary>
    /// What RadWindow.Alert shows: Header is the caption, Content the text. OkButtonContent is kept
    /// but not shown (a message box's button has the system's own text).
    /// </summary>
    public class DialogParameters
    {
        public object Header { get; set; }
        public object Content { get; set; }
        public object OkButtonContent { get; set; }
    }

    /// <summary>
    /// A window; its static Alert shows a message box with one OK button and returns when it is
    /// closed.
    /// </summary>
    public class RadWindow : Window
    {
        public static void Alert(object content)
        {
            Alert(new DialogParameters { Content = content });
        }

        public static void Alert(DialogParameters dialogParameters)
        {
            if (dialogParameters == null)
            {
                throw new ArgumentNullException(nameof(dialogParameters));
            }

            string caption = dialogParameters.Header != null
                ? dialogParameters.Header.ToString()
                : LocalizationManager.Manager.GetString("Alert");
            MessageBox.Show(Convert.ToString(dialogParameters.Content, CultureInfo.CurrentCulture), caption,
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// A DatePicker whose value is SelectedValue (date and time of day). Picking a day in the
    /// calendar keeps the time of day of the previous value. SelectionChanged is raised on every
    /// change of SelectedValue, also when it is set in code or cleared (then with no added item).
    /// </summary>
    public class RadDateTimePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(
            nameof(SelectedValue), typeof(DateTime?), typeof(RadDateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedValueChanged));

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(SelectionChanged), RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadDateTimePicker));

        private CultureInfo culture;
        private bool synchronizing;

        public DateTime? SelectedValue
        {
            get { return (DateTime?)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        /// <summary>
        /// The culture the dates are shown in; it becomes the control's Language, so a standard
        /// DatePicker shows that language's date pattern (changes made to the culture object's own
        /// patterns are not applied).
        /// </summary>
        public CultureInfo Culture
        {
            get { return culture; }
            set
            {
                culture = value;
                if (value == null)
                {
                    ClearValue(LanguageProperty);
                }
                else
                {
                    Language = XmlLanguage.GetLanguage(value.IetfLanguageTag);
                }
            }
        }

        /// <summary>
        /// True when a day picked in the calendar keeps the time of day of the previous value.
        /// </summary>
        protected virtual bool KeepsTimeOfDay
        {
            get { return true; }
        }

        private static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadDateTimePicker picker = (RadDateTimePicker)d;
            DateTime? oldValue = (DateTime?)e.OldValue;
            DateTime? newValue = (DateTime?)e.NewValue;

            if (!picker.synchronizing)
            {
                picker.synchronizing = true;
                try
                {
                    picker.SelectedDate = newValue;
                }
                finally
                {
                    picker.synchronizing = false;
                }
            }

            object[] removedItems = oldValue.HasValue ? new object[] { oldValue.Value } : new object[0];
            object[] addedItems = newValue.HasValue ? new object[] { newValue.Value } : new object[0];
            picker.RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removedItems, addedItems));
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);

            if (synchronizing)
            {
                return;
            }

            DateTime? date = SelectedDate;
            DateTime? previous = SelectedValue;
            if (date.HasValue && KeepsTimeOfDay && previous.HasValue && date.Value.TimeOfDay == TimeSpan.Zero)
            {
                date = date.Value.Date + previous.Value.TimeOfDay;
            }

            synchronizing = true;
            try
            {
                SelectedValue = date;
            }
            finally
            {
                synchronizing = false;
            }
        }
    }

    /// <summary>
    /// A DatePicker for dates only: SelectedValue and SelectedDate are the same day.
    /// </summary>
    public class RadDatePicker : RadDateTimePicker
    {
        protected override bool KeepsTimeOfDay
        {
            get { return false; }
        }
    }

    /// <summary>
    /// The parts a RadTimeSpanPicker is set up with in XAML. The stand-in always shows hours and
    /// minutes (and seconds when the value has them), so the parts are kept, not used.
    /// </summary>
    public abstract class TimeSpanComponentBase
    {
    }

    public class HourTimeSpanComponent : TimeSpanComponentBase
    {
    }

    public class MinuteTimeSpanComponent : TimeSpanComponentBase
    {
    }

    public class TimeSpanComponentCollection : Collection<TimeSpanComponentBase>
    {
    }

    /// <summary>
    /// A TextBox holding a TimeSpan? Value, shown as H:mm (H:mm:ss when the value has seconds).
    /// Typed text ("8", "8:30", "8:30:15") sets Value as soon as it can be read; empty text clears
    /// it; text that cannot be read leaves Value as it was and is replaced by it when the box loses
    /// focus. ValueChanged is raised on every change of Value, also when it is set in code.
    /// </summary>
    public class RadTimeSpanPicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(TimeSpan?), typeof(RadTimeSpanPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private readonly TimeSpanComponentCollection timeSpanComponents = new TimeSpanComponentCollection();
        private bool typing;
        private bool showingValue;

        public TimeSpan? Value
        {
            get { return (TimeSpan?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public TimeSpanComponentCollection TimeSpanComponents
        {
            get { return timeSpanComponents; }
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadTimeSpanPicker picker = (RadTimeSpanPicker)d;
            if (!picker.typing)
            {
                picker.ShowValue();
            }
            picker.ValueChanged?.Invoke(picker, new ValueChangedEventArgs((TimeSpan?)e.OldValue, (TimeSpan?)e.NewValue));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            if (showingValue)
            {
                return;
            }

            TimeSpan? value;
            if (TryParse(Text, out value) && value != Value)
            {
                typing = true;
                try
                {
                    Value = value;
                }
                finally
                {
                    typing = false;
                }
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            ShowValue();
        }

        private void ShowValue()
        {
            string text = Format(Value);
            if (Text == text)
            {
                return;
            }

            showingValue = true;
            try
            {
                Text = text;
            }
            finally
            {
                showingValue = false;
            }
        }

        private static string Format(TimeSpan? value)
        {
            if (!value.HasValue)
            {
                return string.Empty;
            }

            TimeSpan time = value.Value.Duration();
            string text = ((long)time.TotalHours).ToString(CultureInfo.InvariantCulture) + ":" + time.Minutes.ToString("00", CultureInfo.InvariantCulture);
            if (time.Seconds != 0)
            {
                text += ":" + time.Seconds.ToString("00", CultureInfo.InvariantCulture);
            }
            return value.Value < TimeSpan.Zero ? "-" + text : text;
        }

        private static bool TryParse(string text, out TimeSpan? value)
        {
            value = null;
            text = (text ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return true;
            }

            string[] parts = text.Split(':');
            if (parts.Length > 3)
            {
                return false;
            }

            int[] numbers = new int[3];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!int.TryParse(parts[i].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i]))
                {
                    return false;
                }
                if (i > 0 && numbers[i] > 59)
                {
                    return false;
                }
            }

            value = new TimeSpan(numbers[0], numbers[1], numbers[2]);
            return true;
        }
    }

    public enum AutoCompleteSelectionMode
    {
        Single,
    }

    /// <summary>
    /// An editable ComboBox: typing completes to the first item whose TextSearchPath value starts
    /// with the text and selects it (SelectionChanged); DisplayMemberPath is what the list shows.
    /// SearchText sets the text without selecting anything. WatermarkContent is kept, not drawn.
    /// </summary>
    public class RadAutoCompleteBox : ComboBox
    {
        public static readonly DependencyProperty WatermarkContentProperty = DependencyProperty.Register(
            nameof(WatermarkContent), typeof(object), typeof(RadAutoCompleteBox), new FrameworkPropertyMetadata(null));

        public RadAutoCompleteBox()
        {
            IsEditable = true;
        }

        public AutoCompleteSelectionMode SelectionMode { get; set; }

        public string TextSearchPath
        {
            get { return TextSearch.GetTextPath(this); }
            set { TextSearch.SetTextPath(this, value); }
        }

        public object WatermarkContent
        {
            get { return GetValue(WatermarkContentProperty); }
            set { SetValue(WatermarkContentProperty, value); }
        }

        public string SearchText
        {
            get { return Text; }
            set
            {
                // With text search off, the ComboBox takes the text without looking for an item.
                bool textSearchEnabled = IsTextSearchEnabled;
                IsTextSearchEnabled = false;
                try
                {
                    Text = value;
                }
                finally
                {
                    IsTextSearchEnabled = textSearchEnabled;
                }
            }
        }
    }

    /// <summary>
    /// A TextBox with a WatermarkContent property (kept, not drawn).
    /// </summary>
    public class RadWatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkContentProperty = DependencyProperty.Register(
            nameof(WatermarkContent), typeof(object), typeof(RadWatermarkTextBox), new FrameworkPropertyMetadata(null));

        public object WatermarkContent
        {
            get { return GetValue(WatermarkContentProperty); }
            set { SetValue(WatermarkContentProperty, value); }
        }
    }

    /// <summary>
    /// Placeholder for the rich-text ribbon: an empty ContentControl.
    /// </summary>
    public class RadRichTextBoxRibbonUI : ContentControl
    {
    }
}

namespace Telerik.Windows.Controls.TimeSpanPicker
{
    /// <summary>
    /// Arguments of RadTimeSpanPicker.ValueChanged: the value before and after the change.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(TimeSpan? oldValue, TimeSpan? newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public TimeSpan? OldValue { get; }
        public TimeSpan? NewValue { get; }
    }
}
