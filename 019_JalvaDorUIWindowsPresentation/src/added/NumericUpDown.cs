using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// A text box for a number between Minimum and Maximum, with buttons (and the Up/Down keys) that step it by Increment.
    /// </summary>
    [TemplatePart(Name = TextBoxPartName, Type = typeof(TextBox))]
    [TemplatePart(Name = UpButtonPartName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = DownButtonPartName, Type = typeof(ButtonBase))]
    public class NumericUpDown : Control
    {
        public const string TextBoxPartName = "PART_TextBox";
        public const string UpButtonPartName = "PART_UpButton";
        public const string DownButtonPartName = "PART_DownButton";

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(decimal), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(decimal), typeof(NumericUpDown), new FrameworkPropertyMetadata(0m, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(decimal), typeof(NumericUpDown), new FrameworkPropertyMetadata(100m, OnRangeChanged));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            "Increment", typeof(decimal), typeof(NumericUpDown), new FrameworkPropertyMetadata(1m));

        public static readonly DependencyProperty DecimalPlacesProperty = DependencyProperty.Register(
            "DecimalPlaces", typeof(int), typeof(NumericUpDown), new FrameworkPropertyMetadata(0, OnRangeChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<decimal>), typeof(NumericUpDown));

        private TextBox textBox;

        static NumericUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
        }

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public decimal Minimum
        {
            get { return (decimal)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public decimal Maximum
        {
            get { return (decimal)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public decimal Increment
        {
            get { return (decimal)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public int DecimalPlaces
        {
            get { return (int)GetValue(DecimalPlacesProperty); }
            set { SetValue(DecimalPlacesProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<decimal> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (textBox != null)
            {
                textBox.LostKeyboardFocus -= OnTextBoxLostKeyboardFocus;
                textBox.PreviewKeyDown -= OnTextBoxPreviewKeyDown;
            }
            textBox = GetTemplateChild(TextBoxPartName) as TextBox;
            if (textBox != null)
            {
                textBox.LostKeyboardFocus += OnTextBoxLostKeyboardFocus;
                textBox.PreviewKeyDown += OnTextBoxPreviewKeyDown;
            }
            if (GetTemplateChild(UpButtonPartName) is ButtonBase upButton)
            {
                upButton.Click += (sender, e) => Step(1);
            }
            if (GetTemplateChild(DownButtonPartName) is ButtonBase downButton)
            {
                downButton.Click += (sender, e) => Step(-1);
            }
            UpdateText();
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var control = (NumericUpDown)d;
            decimal value = Math.Round((decimal)baseValue, Math.Max(0, Math.Min(28, control.DecimalPlaces)));
            return Math.Max(control.Minimum, Math.Min(control.Maximum, value));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
            ((NumericUpDown)d).UpdateText();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (NumericUpDown)d;
            control.UpdateText();
            control.RaiseEvent(new RoutedPropertyChangedEventArgs<decimal>((decimal)e.OldValue, (decimal)e.NewValue, ValueChangedEvent));
        }

        private void Step(int direction)
        {
            CommitText();
            Value += direction * Increment;
        }

        private void UpdateText()
        {
            if (textBox != null)
            {
                textBox.Text = Value.ToString("F" + DecimalPlaces, CultureInfo.CurrentCulture);
            }
        }

        private void CommitText()
        {
            if (textBox == null)
            {
                return;
            }
            decimal value;
            if (decimal.TryParse(textBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
            {
                Value = value;
            }
            UpdateText();
        }

        private void OnTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CommitText();
        }

        private void OnTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    CommitText();
                    e.Handled = true;
                    break;
                case Key.Up:
                    Step(1);
                    e.Handled = true;
                    break;
                case Key.Down:
                    Step(-1);
                    e.Handled = true;
                    break;
            }
        }
    }
}
