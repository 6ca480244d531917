/*
 * Shows a lesson's price as plain text or, while the bound VipLessonDetailInfoWrapper is being
 * edited, as a numeric input, and writes edits back to the wrapper. When the DataContext becomes a
 * wrapper, the control subscribes to its PropertyChanged and refreshes at once. Later changes to
 * Price or IsEditing refresh it again, and each numeric ValueChanged copies the value into Price.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MelvoLor.ViewModel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// VipEditingPrice.xaml 的交互逻辑
    /// </summary>
    public partial class VipEditingPrice
    {
        public VipEditingPrice()
        {
            InitializeComponent();
            DataContextChanged += VipEditingPrice_DataContextChanged;
            PriceNumeric.ValueChanged += DateTimePickerValueChanged;
            //将TextBox设为只读
            PriceNumeric.ValueText.IsReadOnly = true;
        }

        private void VipEditingPrice_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The `as` cast yields null for any other DataContext, including null, so such
            // contexts are ignored.
            var vipLessonDetailInfoWrapper = DataContext as VipLessonDetailInfoWrapper;
            if (vipLessonDetailInfoWrapper != null)
            {
                vipLessonDetailInfoWrapper.PropertyChanged += VipEditingPriceData_PropertyChanged;
                UpdateWhenPriceOrIsEditingChanged(vipLessonDetailInfoWrapper);
            }
        }

        /// <summary>
        /// 当价格或正在编辑状态发生变化时进行的操作
        /// </summary>
        /// <param name="vipLessonDetailInfoWrapper"></param>
        private void UpdateWhenPriceOrIsEditingChanged(VipLessonDetailInfoWrapper vipLessonDetailInfoWrapper)
        {
            // Both views get the same Price, so switching IsEditing never shows a stale value.
            PriceText.Text = vipLessonDetailInfoWrapper.Price.ToString();
            PriceNumeric.Value = vipLessonDetailInfoWrapper.Price;
            if (vipLessonDetailInfoWrapper.IsEditing)
            {
                PriceNumeric.Visibility = Visibility.Visible;
                // Hidden rather than Collapsed keeps the layout space, so the row does not resize
                // when the views swap.
                PriceText.Visibility = Visibility.Hidden;
            }
            else
            {
                PriceNumeric.Visibility = Visibility.Hidden;
                PriceText.Visibility= Visibility.Visible;
            }
        }

        private void VipEditingPriceData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The wrapper's other property notifications are ignored.
            if (e.PropertyName == "IsEditing" || e.PropertyName == "Price")
            {
                var vipLessonDetailInfoWrapper = DataContext as VipLessonDetailInfoWrapper;
                if (vipLessonDetailInfoWrapper != null)
                {
                    UpdateWhenPriceOrIsEditingChanged(vipLessonDetailInfoWrapper);
                }
            }
        }

        private void DateTimePickerValueChanged(object sender, EventArgs e)
        {
            var vipLessonDetailInfoWrapper = DataContext as VipLessonDetailInfoWrapper;
            if (vipLessonDetailInfoWrapper != null)
            {
                // The cast to int drops any fraction, e.g. 120.0 becomes Price 120.
                vipLessonDetailInfoWrapper.Price = (int)PriceNumeric.Value;
            }
        }
    }
}
