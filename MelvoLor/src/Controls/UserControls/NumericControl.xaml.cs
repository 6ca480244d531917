/*
 * Spin box for a double. The up and down buttons step Value by Increment, clamp it to MaxValue or
 * MinValue, then raise ValueChanged. Leaving the text box parses its text into Value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace MelvoLor.Controls.UserControls
{
    /// <summary>
    /// NumericControl.xaml 的交互逻辑
    /// </summary>
    public partial class NumericControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered under the name "Value" with no metadata, so Value starts at 0.0.
        /// </summary>
        public static readonly DependencyProperty MyAnswerShowTypeProperty = DependencyProperty.Register("Value", typeof(double), typeof(NumericControl));

        /// <summary>
        /// Plain CLR properties, not bindable, each defaulting to 0; with none set, both buttons
        /// clamp Value to 0.
        /// </summary>
        public double Increment { get; set; }
        public double MaxValue { get; set; }
        public double MinValue { get; set; }

        public event EventHandler ValueChanged;
        public double Value
        {
            get
            {
                return (double)this.GetValue(MyAnswerShowTypeProperty);
            }
            set
            {
                SetValue(MyAnswerShowTypeProperty, value);
            }
        }

        public NumericControl()
        {
            InitializeComponent();
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // Example: Value 9, Increment 2, MaxValue 10 gives 11, which exceeds 10, so Value
            // becomes 10.
            double nextStep = this.Value + this.Increment;
            if (nextStep > this.MaxValue)
            {
                this.Value = this.MaxValue;
            }
            else
            {
                this.Value = nextStep;
            }
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            // Example: Value 1, Increment 2, MinValue 0 gives -1, which is below 0, so Value
            // becomes 0.
            double nextStep = this.Value - this.Increment;

            if (nextStep < this.MinValue)
            {
                this.Value = this.MinValue;
            }
            else
            {
                this.Value = nextStep;
            }
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }

        private void ValueText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // double.Parse uses the current culture. Unparsable text sets 0 without clamping,
                // and ValueChanged is not raised on this path.
                this.Value = double.Parse(this.ValueText.Text);
            }
            catch (Exception)
            {
                this.Value = 0;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
