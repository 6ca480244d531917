using System;
using System.Windows.Data;
using System.Windows; 

namespace MelvoLor.Helper
{
    /// <summary>
    /// Maps true to Visible, and false to Collapsed or Hidden depending on CollapseWhenInvisible. A
    /// null value counts as visible in both directions.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    /// <summary>
    /// 布尔类型转换为可见值转换器
    /// </summary>
    public class BoolToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        //无参数的构造器
        public BoolToVisibilityConverter() : this(true) { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="collapsewhenInvisible"></param>
        public BoolToVisibilityConverter(bool collapsewhenInvisible)
        {
            // The parameterless constructor passes true, so instances created from XAML collapse
            // by default.
            CollapseWhenInvisible = collapsewhenInvisible;
        }

        /// <summary>
        /// true -> collapsed;
        /// false -> hidden;
        /// </summary> 
        public bool CollapseWhenInvisible
        { get; set; }

        /// <summary>
        /// 隐藏的标志
        /// </summary>
        public Visibility FalseVisible
        {
            // Collapsed frees the element's layout space, while Hidden keeps it.
            get
            { return CollapseWhenInvisible ? Visibility.Collapsed : Visibility.Hidden; }
        } 

        /// <summary>
        /// 转换实现
        /// </summary>
        /// <param name="value">待转换的值</param>
        /// <param name="targetType">转换的目标类型</param>
        /// <param name="parameter">转换参数</param>
        /// <param name="culture">当前文化</param>
        /// <returns>转换后的可见性</returns>
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            //如果为空值，则可见
            if (value == null)
            {
                // A non-null value must be a bool. Any other type throws InvalidCastException at
                // the cast below.
                return Visibility.Visible;
            }
            //如果不为空，才与布尔进行比较
            return ((bool)value) ? Visibility.Visible : FalseVisible;
        }

        /// <summary>
        ///  反向转换实现
        /// </summary>
        /// <param name="value">待转换的值</param>
        /// <param name="targetType">转换的目标类型</param>
        /// <param name="parameter">转换参数</param>
        /// <param name="culture">当前文化</param>
        /// <returns>转换后的布尔值</returns>
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            //反向转换的实现
            if (value == null)
            {
                return true;
            }
            // Hidden and Collapsed both give false, so the CollapseWhenInvisible choice cannot be
            // recovered here.
            return ((Visibility)value) == Visibility.Visible;
        }

    }
}
