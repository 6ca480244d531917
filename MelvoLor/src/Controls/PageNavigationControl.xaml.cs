/*
 * Builds and maintains a row of paging buttons: First and Previous, a window of page numbers with
 * ellipses, then Next and Last. Changing TotalPageNumber or CurrentPageNumber rebuilds every
 * button in MicroLessonPageBtnPanel through InitPageButtons. Each button is registered by name in
 * the panel and wired to PageBtn_Click, which reads the button's Text to pick a new
 * CurrentPageNumber. That assignment rebuilds the row and raises CurrentPageNumberChanged, so
 * clicking a button replaces the button itself. The current page is kept in a plain field, while
 * the total is a dependency property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Teldato.Common.Controls;

namespace MelvoLor.Controls
{
    /// <summary>
    /// PageNavigationControl.xaml 的交互逻辑
    /// </summary>
    public partial class PageNavigationControl : UserControl
    {
        /// <summary>
        /// Raised after every assignment to CurrentPageNumber. This includes clicks on the page
        /// that is already current, where the value does not change and the buttons are not
        /// rebuilt.
        /// </summary>
        public event EventHandler CurrentPageNumberChanged;

        /// <summary>
        /// Identifies the TotalPageNumber dependency property.
        /// </summary>
        public static readonly DependencyProperty TotalPageNumberProperty =
            DependencyProperty.Register("TotalPageNumber", typeof(int),
                typeof(PageNavigationControl),
                new PropertyMetadata(0, OnTotalPageNumberChanged));

        /// <summary>
        /// Plain field rather than a dependency property, so it cannot be bound. It starts at 1 and
        /// is read by OnTotalPageNumberChanged when the total changes.
        /// </summary>
        private int _currentPageNumber = 1;

        public PageNavigationControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the buttons whenever TotalPageNumber changes and keeps the stored current page.
        /// With the default total of 0, or any total up to 1, the panel ends up empty.
        /// </summary>
        private static void OnTotalPageNumberChanged(DependencyObject d,
                                                     DependencyPropertyChangedEventArgs e)
        {
            PageNavigationControl pnc = d as PageNavigationControl;
            if (pnc != null)
            {
                pnc.InitPageButtons(pnc.MicroLessonPageBtnPanel, pnc.CurrentPageNumber,
                    pnc.TotalPageNumber);
            }
        }

        /// <summary>
        /// Setting this fires OnTotalPageNumberChanged, which rebuilds the row.
        /// </summary>
        public int TotalPageNumber
        {
            get { return (int) GetValue(TotalPageNumberProperty); }
            set { SetValue(TotalPageNumberProperty, value); }
        }

        /// <summary>
        /// There is no range check, so any int is stored. For example, with 20 pages a value of 25
        /// shows First, Previous, 1 2 3, an ellipsis and 18 19 20, with no page highlighted and no
        /// Next or Last.
        /// </summary>
        public int CurrentPageNumber
        {
            get { return _currentPageNumber; }
            set
            {
                if (_currentPageNumber != value)
                {
                    // Rebuilds only when the value differs. The new value is passed directly
                    // because the field is not updated until the next line.
                    InitPageButtons(MicroLessonPageBtnPanel, value, TotalPageNumber);
                }
                _currentPageNumber = value;

                if (CurrentPageNumberChanged != null)
                    this.CurrentPageNumberChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Clears the panel and refills it from scratch. With 20 pages and page 10 current the row
        /// is First, Previous, 1 2 3, ..., 7 8 9 [10] 11 12 13, ..., 18 19 20, Next, Last. Pages 1
        /// to 3, the last three pages and up to three pages on either side of the current one are
        /// shown. Every other page collapses into at most one leading and one trailing ellipsis.
        /// </summary>
        private void InitPageButtons(StackPanel pageBtnPanel, int currentPageIndex, int totalPageCount)
        {
            //清除现有Button
            foreach (UIElement element in pageBtnPanel.Children)
            {
                ImageButton imgBtn = element as ImageButton;
                if (imgBtn != null)
                {
                    // Names must be unregistered before clearing, because RegisterName throws on a
                    // name already in the scope and the rebuild below registers the same names
                    // again.
                    pageBtnPanel.UnregisterName(imgBtn.Name);
                }
            }
            pageBtnPanel.Children.Clear();

            // Zero or one page needs no navigation, so the panel is left empty.
            if (totalPageCount <= 1)
                return;
            // First and Previous appear only when there is a page before the current one. They,
            // like the current page, use the green brush instead of the grey default.
            if (currentPageIndex > 1)
            {
                ImageButton firstPageBtn = CreatePageNavigationButton(pageBtnPanel.Name, "FirstPage");
                ImageButton previousPageBtn = CreatePageNavigationButton(pageBtnPanel.Name, "PreviousPage");
                firstPageBtn.Foreground = new SolidColorBrush(Color.FromArgb(255, 22, 186, 92));
                previousPageBtn.Foreground = new SolidColorBrush(Color.FromArgb(255, 22, 186, 92));
                
                pageBtnPanel.Children.Add(firstPageBtn);
                pageBtnPanel.Children.Add(previousPageBtn);
                pageBtnPanel.RegisterName(firstPageBtn.Name, firstPageBtn);
                pageBtnPanel.RegisterName(previousPageBtn.Name, previousPageBtn);
            }

            // Each ellipsis is added at most once per rebuild.
            bool hasFrontOtherPageBtn = false;
            bool hasBehindOtherPageBtn = false;

            for (int pageIndex = 1; pageIndex <= totalPageCount; pageIndex++)
            {
                //Current
                if (pageIndex == currentPageIndex)
                {
                    // The current page is always drawn, in green and 4 larger than the default
                    // font size of 13, even when it lies outside the first or last three pages.
                    ImageButton numberBtn = CreatePageNavigationButton(pageBtnPanel.Name, currentPageIndex);
                    pageBtnPanel.Children.Add(numberBtn);
                    pageBtnPanel.RegisterName(numberBtn.Name, numberBtn);
                    numberBtn.Foreground = new SolidColorBrush(Color.FromArgb(255, 22, 186, 92));
                    numberBtn.FontSize += 4;
                }
                //首页
                else if (pageIndex <= 3)
                {
                    // Pages 1 to 3 always appear, so a window near the start merges with them
                    // without a gap.
                    ImageButton numberBtn = CreatePageNavigationButton(pageBtnPanel.Name, pageIndex);
                    pageBtnPanel.Children.Add(numberBtn);
                    pageBtnPanel.RegisterName(numberBtn.Name, numberBtn);
                }
                else
                {
                    //Other
                    if (currentPageIndex > 7 && !hasFrontOtherPageBtn)
                    {
                        // A gap after page 3 opens only when the current page is above 7. The
                        // first index to reach this branch is then 4, so the ellipsis lands right
                        // after page 3. At current page 7 the window starts at 4 and the row is
                        // contiguous; at current page 8 it starts at 5 and the ellipsis stands for
                        // the single hidden page 4.
                        ImageButton frontOtherPageBtn = CreatePageNavigationButton(pageBtnPanel.Name,
                            "FrontOtherPage");
                        pageBtnPanel.Children.Add(frontOtherPageBtn);
                        pageBtnPanel.RegisterName(frontOtherPageBtn.Name, frontOtherPageBtn);
                        hasFrontOtherPageBtn = true;
                    }

                    // These six branches show up to three pages on each side of the current page.
                    // The current page itself was handled above.
                    if (pageIndex == (currentPageIndex - 3))
                    {
                        ImageButton numberBtn = CreatePageNavigationButton(pageBtnPanel.Name, pageIndex);
                        pageBtnPanel.Children.Add(numberBtn);
                        pageBtnPanel.RegisterName(numberBtn.Name, numberBtn);
                    }
                    else if (pageIndex == (currentPageIndex - 2))
                    {
                        ImageButton numberBtn = CreatePageNavigationButton(pageBtnPanel.Name, pageIndex);
                        pageBtnPanel.Children.Add(numberBtn);
                        pageBtnPanel.RegisterName(numberBtn.Name, numberBtn);
                    }
                    else if (pageIndex == (currentPageIndex - 1))
                    {
                        ImageButton numberBtn = CreatePageNavigationButton(pageBtnPanel.Name, pageIndex);
                        pageBtnPanel.Children.Add(numberBtn);
                        pageBtnPanel.RegisterName(numberBtn.Name, numberBtn);
                    }
                    else if (pageIndex == (currentPageIndex + 1))
                    {
                        ImageButton numberBtn = CreatePageNavigationButton(pageBtnPanel.Name, pageIndex);
                        pageBtnPanel.Children.Add(numberBtn);
                        pageBtnPanel.RegisterName(numberBtn.Name, numberBtn);
                    }
                    else if (pageIndex == (currentPageIndex + 2))
                    {
                        ImageButton numberBtn = CreatePageNavigationButton(pageBtnPanel.Name, pageIndex);
                        pageBtnPanel.Children.Add(numberBtn);
                        pageBtnPanel.RegisterName(numberBtn.Name, numberBtn);
                    }
                    else if (pageIndex == (currentPageIndex + 3))
                    {
                        ImageButton numberBtn = CreatePageNavigationButton(pageBtnPanel.Name, pageIndex);
                        pageBtnPanel.Children.Add(numberBtn);
                        pageBtnPanel.RegisterName(numberBtn.Name, numberBtn);
                    }
                    else
                    {
                        //Other
                        if (totalPageCount - currentPageIndex > 6 && pageIndex > currentPageIndex + 3
                            && !hasBehindOtherPageBtn)
                        {
                            // A trailing ellipsis appears only when more than six pages follow the
                            // current one. With 20 pages and page 13 current, pages 14 to 16 show,
                            // page 17 becomes the ellipsis as the first index past current+3, and
                            // 18 to 20 follow. At page 14 current nothing is skipped, so no
                            // ellipsis is added.
                            ImageButton behindOtherPageBtn = CreatePageNavigationButton(pageBtnPanel.Name,
                                "BehindOtherPage");
                            pageBtnPanel.Children.Add(behindOtherPageBtn);
                            pageBtnPanel.RegisterName(behindOtherPageBtn.Name, behindOtherPageBtn);
                            hasBehindOtherPageBtn = true;
                        }

                        //尾页, 不包含current, current前三，后三
                        if ((pageIndex > totalPageCount - 3))
                        {
                            // The last three pages appear here whenever the window around the
                            // current page does not already cover them.
                            ImageButton numberBtn = CreatePageNavigationButton(pageBtnPanel.Name, pageIndex);
                            pageBtnPanel.Children.Add(numberBtn);
                            pageBtnPanel.RegisterName(numberBtn.Name, numberBtn);
                        }
                    }
                }
            }

                //尾页,currentPageIndex不是最后一页的时候显示尾页
            if (currentPageIndex != totalPageCount && currentPageIndex + 1 <= totalPageCount)
            {
                // Next and Last appear only when a later page exists. The second condition also
                // hides them when the current page is above the total.
                ImageButton nextPageBtn = CreatePageNavigationButton(pageBtnPanel.Name, "NextPage");
                ImageButton lastPageBtn = CreatePageNavigationButton(pageBtnPanel.Name, "LastPage");
                nextPageBtn.Foreground = new SolidColorBrush(Color.FromArgb(255, 22, 186, 92));
                lastPageBtn.Foreground = new SolidColorBrush(Color.FromArgb(255, 22, 186, 92));
               
                pageBtnPanel.Children.Add(nextPageBtn);
                pageBtnPanel.Children.Add(lastPageBtn);
                pageBtnPanel.RegisterName(nextPageBtn.Name, nextPageBtn);
                pageBtnPanel.RegisterName(lastPageBtn.Name, lastPageBtn);
            }
        }

        /// <summary>
        /// Configures a text button by keyword. Only the six keywords below are handled; any other
        /// returns the default button with no Text or Name. The Text set here is exactly what
        /// PageBtn_Click compares against, so the two must change together.
        /// </summary>
        private ImageButton CreatePageNavigationButton(string pageBtnPanelName, string pageName)
        {
            ImageButton returnBtn = InnerCreateImageButton();
            if (pageName == "FirstPage")
            {
                returnBtn.Text = "首页";
                returnBtn.Width = 40;
                returnBtn.IsEnabled = true;
                returnBtn.Name = pageBtnPanelName + "_Page_FirstPageBtn";
            }
            else if (pageName == "PreviousPage")
            {
                returnBtn.Text = "<上一页";
                returnBtn.IsEnabled = true;
                returnBtn.Width = 60;
                returnBtn.Name = pageBtnPanelName + "_Page_PreviousPageBtn";
            }
            else if (pageName == "NextPage")
            {
                returnBtn.Text = "下一页>";
                returnBtn.IsEnabled = true;
                returnBtn.Width = 60;
                returnBtn.Name = pageBtnPanelName + "_Page_NextPageBtn";
            }
            else if (pageName == "LastPage")
            {
                returnBtn.Text = "尾页";
                returnBtn.IsEnabled = true;
                returnBtn.Width = 40;
                returnBtn.Name = pageBtnPanelName + "_Page_LastPageBtn";
            }
            else if (pageName == "FrontOtherPage")
            {
                // Ellipses are disabled so they cannot be clicked, and PageBtn_Click also ignores
                // the text "...".
                returnBtn.Text = "...";
                returnBtn.IsEnabled = false;
                returnBtn.Name = pageBtnPanelName + "_Page_FrontOtherPageBtn";
            }
            else if (pageName == "BehindOtherPage")
            {
                returnBtn.Text = "...";
                returnBtn.IsEnabled = false;
                returnBtn.Name = pageBtnPanelName + "_Page_BehindOtherPageBtn";
            }
            return returnBtn;
        }

        /// <summary>
        /// Builds a numbered button whose Text is the page number, which PageBtn_Click later parses
        /// back. For page 12 in MicroLessonPageBtnPanel the name is
        /// MicroLessonPageBtnPanel_Page_12.
        /// </summary>
        private ImageButton CreatePageNavigationButton(string pageBtnPanelName, int pageIndex)
        {
            ImageButton returnBtn = InnerCreateImageButton();
            returnBtn.Text = pageIndex.ToString();

            returnBtn.Name = pageBtnPanelName + "_Page_" + pageIndex.ToString();
            return returnBtn;
        }

        /// <summary>
        /// Sets the defaults shared by every button: font size 13, a 30 by 40 size, a
        /// semi-transparent grey foreground and the shared Click handler.
        /// </summary>
        private ImageButton InnerCreateImageButton()
        {
            ImageButton imgBtn = new ImageButton();
            imgBtn.FontSize = 13;
            imgBtn.Foreground = new SolidColorBrush(Color.FromArgb(155, 155, 155, 155));
            imgBtn.BorderThickness = new Thickness(1);
            imgBtn.Click += PageBtn_Click;
            imgBtn.Height = 40;
            imgBtn.Width = 30;
            imgBtn.Visibility = Visibility.Visible;
            // This overrides the 1-pixel thickness set above, so buttons render with no border.
            imgBtn.BorderThickness = new Thickness(0);
            imgBtn.BorderBrush = new SolidColorBrush(Colors.Transparent);
            return imgBtn;
        }

        /// <summary>
        /// Maps a button's Text back to an action. The fixed labels are matched first, and any
        /// other text is taken as a page number. Previous and Next stop at 1 and at
        /// TotalPageNumber, while First and Last jump directly.
        /// </summary>
        private void PageBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ImageButton imgBtn = sender as ImageButton;
                if (imgBtn != null)
                {
                    if (imgBtn.Text == "...")
                        return;
                    if (imgBtn.Text == "首页")
                    {
                        CurrentPageNumber = 1;
                    }
                    else if (imgBtn.Text == "<上一页")
                    {
                        if (CurrentPageNumber > 1)
                            CurrentPageNumber--;
                    }
                    else if (imgBtn.Text == "下一页>")
                    {
                        if (CurrentPageNumber < TotalPageNumber)
                            CurrentPageNumber++;
                    }
                    else if (imgBtn.Text == "尾页")
                    {
                        CurrentPageNumber = TotalPageNumber;
                    }
                    else
                    {
                        // A Text that is not an integer throws here and ends up in the catch
                        // block.
                        CurrentPageNumber = int.Parse(imgBtn.Text);
                    }
                }
            }
            catch(Exception ex)
            {
                // Errors are logged rather than rethrown, including ones thrown by
                // CurrentPageNumberChanged handlers, since those run inside the try block.
                GlobalMethods.LogError("Page_BtnClick" + ex.Message, ex, ex);
            }
        }
    }
}
