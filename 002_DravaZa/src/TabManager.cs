/*
 * Keeps a strip of header Borders and a content area in step by mapping each header to its Tab.
 * Adding a tab only puts its header in the strip. Selecting a tab swaps that tab's content grid
 * into the content area, restyles every header and then runs the selection callback. RemoveTab
 * also takes the removed tab's content out of the content area.
 */
using Extensions;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DravaZa
{
    public class TabManager
    {
        #region Properties

        private readonly StackPanel _tabsBar;
        private readonly Grid _contentWindow;
        private readonly Action _onTabSelected;

        public KeyValuePair<Border, Tab> SelectedTab { get; set; }

        public Dictionary<Border, Tab> TabsByUITab { get; set; }

        #endregion

        #region Ctor

        public TabManager(StackPanel splTabBar, Grid grdTabContentWindow, Action onTabSelected)
        {
            _tabsBar = splTabBar;
            _contentWindow = grdTabContentWindow;
            TabsByUITab = new();
            _onTabSelected = onTabSelected;
        }

        #endregion

        #region Methods

        public void AddTab(Border UITab, Tab tab)
        {
            _tabsBar.Children.Add(UITab);
            // Registering the same Border twice throws here.
            TabsByUITab.Add(UITab, tab);
        }

        public void RemoveTab(Border tab)
        {
            _tabsBar.Children.Remove(tab);
            _contentWindow.Children.Remove(TabsByUITab.GetValue(tab).Content);
            TabsByUITab.Remove(tab);
        }

        public void SelectTab(Border selectedTab)
        {
            foreach (Border UITab in _tabsBar.Children)
            {
                // Every tab's content is removed before re-adding, so only the selected tab's grid
                // is left in the content area. If selectedTab is not in the strip, every header is
                // drawn unselected and no tab content is shown.
                _contentWindow.Children.Remove(TabsByUITab.GetValue(UITab).Content);

                if (UITab.Equals(selectedTab))
                {
                    Tab capturedTab = TabsByUITab.GetValue(UITab);

                    _contentWindow.Children.Add(capturedTab.Content);
                    UITab.BorderThickness = new Thickness(3);
                    UITab.Background = Brushes.WhiteSmoke;
                    SelectedTab = new KeyValuePair<Border, Tab>(UITab, capturedTab);
                }
                else
                {
                    UITab.BorderThickness = new Thickness(1);
                    UITab.Background = Brushes.LightGray;
                }
            }

            _onTabSelected?.Invoke();
        }

        #endregion
    }
}
