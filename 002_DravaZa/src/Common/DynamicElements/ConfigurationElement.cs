/*
 * Builds a WPF configuration tab with a tree of the configuration's groups beside a grid of
 * (group, item) rows. The grid shows a row number, the description, the value and the limits for
 * each row. Selecting a tree node replaces the rows with the pairs under that node's name path.
 * After a load, a row edit or a tree selection, the realized rows are repainted, and rows matched
 * by the controller's disable entries are greyed. That grey background also serves as the disabled
 * flag that edit handlers check. Per-row template selectors choose a nested value grid, a combo
 * box or a text box, and edits are validated and written straight into the item's ActualValue
 * list.
 */
using DravaZa.Controllers;
using DravaZa.Controllers.Configurations;
using DravaZa.Controllers.Configurations.Groups;
using DravaZa.Controllers.Configurations.Items;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace DravaZa.Common.DynamicElements
{
    /// <summary>
    /// Keeps only the controller as its own state. Everything else a built tab needs is kept on the
    /// controls it creates: the outer grid's DataContext, each grid's ItemsSource and the nested
    /// grids' Tag. One instance can therefore build several tabs.
    /// </summary>
    public class ConfigurationElement
    {
        /// <summary>
        /// Used only to ask for disable entries, in the repaint passes of the load, row-edit and
        /// tree-selection handlers.
        /// </summary>
        private readonly Controller _controller;

        public ConfigurationElement(Controller controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Returns a two-column Grid with the tree in a 250-wide left column and the scrollable
        /// data grid filling the rest. The data grid's DataContext is the configuration. Every
        /// handler and the display template selector read it back through the grid, so it must stay
        /// a Configuration for them to act.
        /// </summary>
        public Grid BuildTabContentConfiguration(Configuration configuration, List<KeyValuePair<Group, Item>> itemByGroupList)
        {
            // Columns are declared by hand below. User row adding is off, so rows come only from
            // the supplied pairs or from a tree selection.
            DataGrid dataGrid = new DataGrid
            {
                ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Star),
                AutoGenerateColumns = false, // Disable auto-generation of columns
                CanUserAddRows = false, // Disable adding new rows by the user
                Margin = new Thickness(10, 0, 0, 0),
                DataContext = configuration
            };

            // The list is copied into a new ObservableCollection. The Loaded and RowEditEnding
            // handlers act only when ItemsSource has exactly this type, and the tree handler keeps
            // that type when it swaps rows.
            var groupItemPairs = new ObservableCollection<KeyValuePair<Group, Item>>(itemByGroupList);
            dataGrid.ItemsSource = groupItemPairs;
            // Together these handlers refuse edits on greyed or nested-value rows, seed combo box
            // editors, commit values, redirect the mouse wheel and repaint rows.
            dataGrid.PreparingCellForEdit += DataGrid_PreparingCellForEdit;
            dataGrid.CellEditEnding += DataGrid_CellEditEnding;
            dataGrid.BeginningEdit += DataGrid_BeginningEdit;
            dataGrid.PreviewMouseWheel += DataGrid_PreviewMouseWheel;
            dataGrid.Loaded += DataGrid_Loaded;
            dataGrid.RowEditEnding += DataGrid_RowEditEnding;

            // Row number column. The converter looks each pair up in a snapshot of this initial
            // list and shows its position plus one, so the first pair shows 1. The snapshot is not
            // rebuilt when a tree selection sets new rows.
            dataGrid.Columns.Add(new DataGridTextColumn
            {
                Header = "#",
                Binding = new Binding(".")
                {
                    Converter = new RowIndexConverter(groupItemPairs.ToList())
                },
                Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
                CanUserSort = true,
                IsReadOnly = true
            });

            // Read-only. The path goes through the pair's Value, so it shows the Item's
            // Description.
            dataGrid.Columns.Add(new DataGridTextColumn
            {
                Header = "Description",
                Binding = new Binding("Value.Description"),
                Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
                IsReadOnly = true
            });

            // Both the display template and the editing template are chosen per row, and both
            // selectors are tied to this configuration. The selector classes below decide which
            // rows get a nested grid, a combo box or a text box.
            dataGrid.Columns.Add(new DataGridTemplateColumn()
            {
                Header = "Value",
                CellTemplateSelector = new DataCellTemplateSelector(configuration),
                CellEditingTemplateSelector = new DataEditTemplateSelector(configuration)
            });

            // Binding to "." hands the converter the whole pair, because it needs the item's
            // enumeration type and value type as well as its limits. The parameter selects which
            // bound is returned.
            Binding mappingMinBinding = new Binding(".")
            {
                Converter = new LimitsConverter(),
                ConverterParameter = "Minimum"
            };

            dataGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "Minimum Value",
                Binding = mappingMinBinding,
                IsReadOnly = true
            });

            // Same converter with the other parameter. Enumerated and STRING items leave both
            // limit cells blank.
            Binding mappingMaxBinding = new Binding(".")
            {
                Converter = new LimitsConverter(),
                ConverterParameter = "Maximum"
            };

            dataGrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "Maximum Value",
                Binding = mappingMaxBinding,
                IsReadOnly = true
            });

            // The lambda captures this data grid so the selection handler can replace its rows.
            // The fixed width keeps long group names from widening the tree column.
            TreeView treeView = BuildTreeView(configuration);
            treeView.SelectedItemChanged += (s, e) => TreeView_SelectedItemChanged(s, e, dataGrid);
            treeView.Width = 250;
            treeView.MaxWidth = 250;
            Grid.SetColumn(treeView, 0);

            // The mouse wheel handler scrolls this viewer directly. Horizontal scrolling is
            // disabled, so the grid gets a finite width and its star-sized columns share it.
            ScrollViewer scrollViewer = new()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Content = dataGrid
            };
            Grid.SetColumn(scrollViewer, 1);

            // Column 0 sizes to the tree and column 1 takes the remaining width for the scrolled
            // data grid.
            Grid grid = new Grid() { Margin = new Thickness(10, 0, 10, 10) };
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.Children.Add(treeView);
            grid.Children.Add(scrollViewer);
            // Places the returned grid in column 0 of whichever Grid the caller adds it to.
            Grid.SetColumn(grid, 0);

            return grid;
        }

        /// <summary>
        /// Adds one expanded top-level node per root group, with the whole subgroup hierarchy built
        /// recursively beneath it.
        /// </summary>
        private TreeView BuildTreeView(Configuration configuration)
        {
            TreeView treeView = new TreeView();

            configuration.GroupsTree.Roots.ForEach(root =>
            {
                var rootNode = CreateTreeViewItem(root);
                treeView.Items.Add(rootNode);
                rootNode.IsExpanded = true;
            });

            return treeView;
        }

        /// <summary>
        /// Recursively mirrors a group and every subgroup under it. Each node's header is the group
        /// Name, and GetFullPath later collects these names into the path used to filter the grid.
        /// Children are expanded as they are added, so the tree opens fully.
        /// </summary>
        private TreeViewItem CreateTreeViewItem(Group treeNode)
        {
            TreeViewItem treeViewItem = new TreeViewItem();
            treeViewItem.Header = treeNode.Name;

            treeNode.Groups.ForEach(group =>
            {
                var child = CreateTreeViewItem(group);
                treeViewItem.Items.Add(child);
                child.IsExpanded = true;
            });

            return treeViewItem;
        }

        /// <summary>
        /// Repaints the realized rows once the grid has loaded, in two passes. The first pass
        /// resets every row, and the rows of any nested value grid inside it, to black on white
        /// while collecting disable entries from the controller. The second pass greys rows whose
        /// group Index and item ID match an entry. Rows with no generated container are neither
        /// reset, nor asked for entries, nor greyed. An exception stops the repaint and shows a
        /// message box.
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DataGrid? dataGrid = sender as DataGrid;
                if (dataGrid != null && dataGrid.ItemsSource is ObservableCollection<KeyValuePair<Group, Item>> groupItemPairs)
                {
                    List<KeyValuePair<int, string>> itemsToDisable = new();
                    foreach (var itemByGroup in groupItemPairs)
                    {
                        // The container is looked up by the pair's position in the collection. A
                        // null result means no row has been generated for that index.
                        DataGridRow? dataGridRow = dataGrid.ItemContainerGenerator.ContainerFromIndex(groupItemPairs.IndexOf(itemByGroup)) as DataGridRow;
                        // Entries are collected only while the DataContext is the configuration,
                        // because GetItemsToDisable needs it.
                        if (dataGridRow != null && dataGrid.DataContext is Configuration configuration)
                        {
                            itemsToDisable.AddRange(_controller.GetItemsToDisable(itemByGroup, configuration));
                            // Resetting first clears grey left by an earlier pass, so a row that
                            // the current values no longer disable returns to normal colours.
                            dataGridRow.Foreground = Brushes.Black;
                            dataGridRow.Background = Brushes.White;

                            // A row showing several values holds a nested grid. Its rows are
                            // recoloured too, because the nested grid's own BeginningEdit checks
                            // their background.
                            DataGrid? nestedDataGrid = UIHelper.FindVisualChild<DataGrid>(dataGridRow);
                            if (nestedDataGrid != null)
                            {
                                var source = nestedDataGrid.ItemsSource as ObservableCollection<string>;
                                if (source != null)
                                {
                                    // The count is read once. The nested source holds one string
                                    // per stored value of the item.
                                    for (int i = 0, count = source.Count; i < count; i++)
                                    {
                                        DataGridRow? nestedRow = nestedDataGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                                        if (nestedRow != null)
                                        {
                                            nestedRow.Foreground = Brushes.Black;
                                            nestedRow.Background = Brushes.White;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Second pass. It runs only after all entries have been gathered.
                    foreach (var itemByGroup in groupItemPairs)
                    {
                        DataGridRow? dataGridRow = dataGrid.ItemContainerGenerator.ContainerFromIndex(groupItemPairs.IndexOf(itemByGroup)) as DataGridRow;
                        if (dataGridRow != null)
                        {
                            // A row is greyed when any disable entry matches its group index
                            // and item ID.
                            // Entries are gathered from every realized row first, so a later row
                            // can disable an earlier one.
                            if (itemsToDisable.Count(kv => kv.Value == itemByGroup.Value.ID && kv.Key == itemByGroup.Key.Index) > 0)
                            {
                                // BeginningEdit and the nested grids test for this exact
                                // Brushes.DarkGray brush to refuse edits, so changing this colour
                                // also changes which rows can be edited.
                                dataGridRow.Foreground = Brushes.LightGray;
                                dataGridRow.Background = Brushes.DarkGray;

                                // Greying the nested rows also makes the nested grid's
                                // BeginningEdit refuse edits on them.
                                DataGrid? childDataGrid = UIHelper.FindVisualChild<DataGrid>(dataGridRow);
                                if (childDataGrid != null)
                                {
                                    var source = childDataGrid.ItemsSource as ObservableCollection<string>;
                                    if (source != null)
                                    {
                                        for (int i = 0, count = source.Count; i < count; i++)
                                        {
                                            DataGridRow? nestedRow = childDataGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                                            if (nestedRow != null)
                                            {
                                                nestedRow.Foreground = Brushes.LightGray;
                                                nestedRow.Background = Brushes.DarkGray;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Rows already painted before the failure keep their new colours.
                MessageBox.Show("An error occurred attempting to load a row", "Row Loading Error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Repeats the load handler's two-pass repaint when a row edit ends. A changed value that
        /// enables or disables other items is therefore shown at once. Cell commits write
        /// ActualValue in CellEditEnding, which fires before this event, so the controller already
        /// sees the new value.
        /// </summary>
        private void DataGrid_RowEditEnding(object? sender, DataGridRowEditEndingEventArgs e)
        {
            try
            {
                DataGrid? dataGrid = sender as DataGrid;
                if (dataGrid != null && dataGrid.ItemsSource is ObservableCollection<KeyValuePair<Group, Item>> groupItemPairs)
                {
                    // Rebuilt on every row edit, so entries from values that have since changed do
                    // not linger.
                    List<KeyValuePair<int, string>> itemsToDisable = new();
                    foreach (var itemByGroup in groupItemPairs)
                    {
                        DataGridRow? dataGridRow = dataGrid.ItemContainerGenerator.ContainerFromIndex(groupItemPairs.IndexOf(itemByGroup)) as DataGridRow;
                        if (dataGridRow != null && dataGrid.DataContext is Configuration configuration)
                        {
                            itemsToDisable.AddRange(_controller.GetItemsToDisable(itemByGroup, configuration));
                            // Same reset as on load: a row disabled before the edit turns normal
                            // again unless an entry still matches it.
                            dataGridRow.Foreground = Brushes.Black;
                            dataGridRow.Background = Brushes.White;

                            DataGrid? nestedDataGrid = UIHelper.FindVisualChild<DataGrid>(dataGridRow);
                            if (nestedDataGrid != null)
                            {
                                var source = nestedDataGrid.ItemsSource as ObservableCollection<string>;
                                if (source != null)
                                {
                                    for (int i = 0, count = source.Count; i < count; i++)
                                    {
                                        DataGridRow? nestedRow = nestedDataGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                                        if (nestedRow != null)
                                        {
                                            nestedRow.Foreground = Brushes.Black;
                                            nestedRow.Background = Brushes.White;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Greys matching rows after all realized rows have contributed their entries.
                    foreach (var itemByGroup in groupItemPairs)
                    {
                        DataGridRow? dataGridRow = dataGrid.ItemContainerGenerator.ContainerFromIndex(groupItemPairs.IndexOf(itemByGroup)) as DataGridRow;
                        if (dataGridRow != null)
                        {
                            // Same match as on load: the entry key is compared with the group
                            // Index and the entry value with the item ID. For example, an entry
                            // (2, "X") greys only the row of item "X" under the group whose Index
                            // is 2.
                            if (itemsToDisable.Count(kv => kv.Value == itemByGroup.Value.ID && kv.Key == itemByGroup.Key.Index) > 0)
                            {
                                dataGridRow.Foreground = Brushes.LightGray;
                                dataGridRow.Background = Brushes.DarkGray;

                                DataGrid? childDataGrid = UIHelper.FindVisualChild<DataGrid>(dataGridRow);
                                if (childDataGrid != null)
                                {
                                    var source = childDataGrid.ItemsSource as ObservableCollection<string>;
                                    if (source != null)
                                    {
                                        for (int i = 0, count = source.Count; i < count; i++)
                                        {
                                            DataGridRow? nestedRow = childDataGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                                            if (nestedRow != null)
                                            {
                                                nestedRow.Foreground = Brushes.LightGray;
                                                nestedRow.Background = Brushes.DarkGray;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Uses the same text as the load handler, since both run the same repaint.
                MessageBox.Show("An error occurred attempting to load a row", "Row Loading Error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Takes over wheel scrolling. The ScrollViewer that UIHelper.FindVisualParent finds above
        /// the grid is moved by a tenth of the wheel delta, in the opposite direction to its sign.
        /// The event is marked handled so the grid does not scroll as well. One notch up (Delta
        /// 120) lowers the offset by 12, and one notch down raises it by 12. If no viewer is found,
        /// the event passes on untouched.
        /// </summary>
        private void DataGrid_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (sender is DataGrid dataGrid)
            {
                ScrollViewer? parentScrollViewer = UIHelper.FindVisualParent<ScrollViewer>(dataGrid);
                if (parentScrollViewer is not null)
                {
                    // Integer division, so a delta below 10 in size moves nothing.
                    parentScrollViewer.ScrollToVerticalOffset(parentScrollViewer.VerticalOffset - (e.Delta / 10));
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Cancels editing a row in three cases. First, the item has more than one value, is not
        /// STRING and belongs to at most one group; these are the rows DataCellTemplateSelector
        /// shows as a nested grid, which are edited inside that grid instead. Second, the item is
        /// flagged ReadOnlyPC. Third, the row has been greyed by a repaint pass.
        /// </summary>
        private void DataGrid_BeginningEdit(object? sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                DataGrid? dataGrid = sender as DataGrid;
                if (e.Row.Item is KeyValuePair<Group, Item> itemByGroup)
                {
                    Item item = itemByGroup.Value;
                    Configuration? configuration = dataGrid?.DataContext as Configuration;
                    var groups = configuration?.GroupsTree.GetGroups(item);
                    // && binds tighter than ||, so ReadOnlyPC cancels the edit by itself, whatever
                    // the other three conditions give.
                    if (item.Count > 1 && item.ValueType != "STRING" && groups.Count() <= 1 || item.SecurityFlags.ReadOnlyPC)
                    {
                        e.Cancel = true;
                    }

                    // Tests for the same brush instance that the repaint passes assign to disabled
                    // rows.
                    if (e.Row.Background == Brushes.DarkGray)
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("An error occurred attempting to edit this row", "Item Edit Error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Filters the grid to the selected tree node. The node's name path from the root is passed
        /// to BuildItemMapRoot, and the returned pairs become a fresh ObservableCollection source.
        /// The data grid is captured when the tree is built, and its DataContext supplies the
        /// configuration. An exception shows a message box and leaves whatever state had been
        /// reached.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object?> e, DataGrid dataGrid)
        {
            try
            {
                TreeView treeView = (TreeView)sender;
                var selectedTreeViewItem = treeView.SelectedItem as TreeViewItem;
                if (selectedTreeViewItem is not null)
                {
                    Configuration? configuration = dataGrid.DataContext as Configuration;
                    if (configuration is not null)
                    {
                        var labels = GetFullPath(selectedTreeViewItem);
                        // Keeps the collection type that the Loaded and RowEditEnding handlers
                        // test for.
                        var groupItemPairs = new ObservableCollection<KeyValuePair<Group, Item>>(configuration.GroupsTree.BuildItemMapRoot(labels));
                        dataGrid.ItemsSource = groupItemPairs;
                        // Forces containers for the new rows to be generated now. Without it
                        // ContainerFromIndex would return null below and no row would be
                        // recoloured.
                        dataGrid.UpdateLayout();

                        // Same two-pass repaint as the load handler, except that nested value
                        // grids are not touched here. Those grids check their parent row's
                        // background when they load.
                        List<KeyValuePair<int, string>> itemsToDisable = [];
                        foreach (var itemByGroup in groupItemPairs)
                        {
                            DataGridRow? newRow = dataGrid.ItemContainerGenerator.ContainerFromIndex(groupItemPairs.IndexOf(itemByGroup)) as DataGridRow;
                            if (newRow != null)
                            {
                                itemsToDisable.AddRange(_controller.GetItemsToDisable(itemByGroup, configuration));
                                newRow.Foreground = Brushes.Black;
                                newRow.Background = Brushes.White;
                            }
                        }

                        foreach (var itemByGroup in groupItemPairs)
                        {
                            DataGridRow? newRow = dataGrid.ItemContainerGenerator.ContainerFromIndex(groupItemPairs.IndexOf(itemByGroup)) as DataGridRow;
                            if (newRow != null)
                            {
                                // A match needs both the group Index and the item ID, as in the
                                // other repaint passes.
                                if (itemsToDisable.Count(kv => kv.Value == itemByGroup.Value.ID && kv.Key == itemByGroup.Key.Index) > 0)
                                {
                                    newRow.Foreground = Brushes.LightGray;
                                    newRow.Background = Brushes.DarkGray;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("An error occurred trying to filter the items", "Item Filter Error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Builds the header path from the tree root down to the given node.
        /// ItemsControlFromItemContainer climbs one level at a time, and the loop stops at the
        /// TreeView itself because it is not a TreeViewItem. For node C under B under root A, the
        /// labels are collected as C, B, A and then reversed to A, B, C.
        /// </summary>
        private List<string> GetFullPath(TreeViewItem child)
        {
            // Headers hold the group names set in CreateTreeViewItem.
            List<string> labels = [child.Header.ToString()];
            ItemsControl? item = ItemsControl.ItemsControlFromItemContainer(child);
            while (item is TreeViewItem treeViewItem)
            {
                labels.Add(treeViewItem.Header.ToString());
                item = ItemsControl.ItemsControlFromItemContainer(item);
            }

            labels.Reverse();
            return labels;
        }

        /// <summary>
        /// Seeds a combo box editor with the stored selection. Enumeration values are stored as the
        /// selected position in text form, so "3" reselects the fourth entry. An empty or
        /// non-numeric stored value leaves nothing selected. Text box editors are left alone here
        /// because their binding fills them.
        /// </summary>
        private void DataGrid_PreparingCellForEdit(object? sender, DataGridPreparingCellForEditEventArgs e)
        {
            try
            {
                if (e.Row.Item is KeyValuePair<Group, Item> itemByGroup)
                {
                    Group key = itemByGroup.Key;
                    Item item = itemByGroup.Value;
                    // Found by searching the editing element's visual tree. It is absent when the
                    // row uses the text box template.
                    ComboBox? editingControl = UIHelper.FindVisualChild<ComboBox>(e.EditingElement);
                    if (editingControl != null)
                    {
                        // The stored value is read at the group's Index, the same slot
                        // CellEditEnding writes.
                        if (!string.IsNullOrEmpty(item.ActualValue[key.Index]))
                        {
                            if (int.TryParse(item.ActualValue[key.Index], out int selectedIndex))
                            {
                                editingControl.SelectedIndex = selectedIndex;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("An error occurred trying to edit this cell", "Item Edit Error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Commits an edited value cell back into the item. A combo box stores its SelectedIndex as
        /// text at the group's Index. On a STRING item, a text box stores the whole text at
        /// position 0 if it is no longer than item.Count; otherwise it restores the old text and
        /// warns. Other text is checked against the limits and the allowed number of decimal
        /// places. Rejected input is restored in the editor and explained in a message box.
        /// </summary>
        private void DataGrid_CellEditEnding(object? sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                if (e.Row.Item is KeyValuePair<Group, Item> itemByGroup)
                {
                    Group key = itemByGroup.Key;
                    Item item = itemByGroup.Value;
                    ComboBox? editingControl = UIHelper.FindVisualChild<ComboBox>(e.EditingElement);
                    if (editingControl != null)
                    {
                        // With no entry selected nothing is stored, and the previous index stays.
                        if (editingControl.SelectedValue != null)
                        {
                            // Stored as the position in the enumeration list.
                            // EditibleToTextBlockConverter reads it back with ElementAt.
                            item.ActualValue[key.Index] = editingControl.SelectedIndex.ToString();
                        }
                    }

                    TextBox? dataCell = UIHelper.FindVisualChild<TextBox>(e.EditingElement);
                    if (dataCell != null)
                    {
                        if (item.ValueType == "STRING")
                        {
                            // For STRING items, Count is compared with the text length. With Count
                            // 8, an eight-character text is stored and a ninth character is
                            // rejected.
                            if (dataCell.Text.Length <= item.Count)
                            {
                                item.ActualValue[0] = dataCell.Text;
                            }
                            else
                            {
                                // Only the editor text is reset, because the item was never
                                // changed.
                                dataCell.Text = item.ActualValue[0];
                                MessageBox.Show($"Please make sure that the character length does not exceed {item.Count} characters", "Naming Error", MessageBoxButton.OK);
                            }
                        }
                        else
                        {
                            // Limits are checked on the raw text before parsing; text that passes
                            // the limits but is not plain digits with at most one decimal separator
                            // is neither stored nor reported, so the old value stays.
                            if (item.Limits.IsWithinLimits(dataCell.Text))
                            {
                                // Parsing uses the current culture, the same culture whose decimal
                                // separator is checked next.
                                if (double.TryParse(dataCell.Text, out double val))
                                {
                                    if (dataCell.Text.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                                    {
                                        // Both sides of the separator must be digits only, which
                                        // rejects signs and group separators inside the number.
                                        var valueParts = dataCell.Text.Split(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                                        if (valueParts[0].All(character => char.IsDigit(character)) && valueParts[1].All(character => char.IsDigit(character)))
                                        {
                                            // With DecimalPoint 2, "2.50" has two decimals and is
                                            // accepted, while "2.505" has three and is rejected.
                                            if (item.DecimalPoint.Value >= valueParts[1].Length)
                                            {
                                                // The parsed number is stored instead of the typed
                                                // text, so "2.50" is kept as "2.5".
                                                item.ActualValue[key.Index] = val.ToString();
                                            }
                                            else
                                            {
                                                dataCell.Text = item.ActualValue[key.Index];
                                                MessageBox.Show($"This item supports {item.DecimalPoint.Value} decimal places.", "Precision Error", MessageBoxButton.OK);
                                            }
                                        }
                                    }
                                    else if (dataCell.Text.All(character => char.IsDigit(character)))
                                    {
                                        // Also stored in parsed form, so "007" becomes "7".
                                        item.ActualValue[key.Index] = val.ToString();
                                    }
                                }
                            }
                            else
                            {
                                // The item still holds its previous value, so only the editor
                                // needs restoring.
                                dataCell.Text = item.ActualValue[key.Index];
                                MessageBox.Show("Please make sure that the value is between the limits.", "Limits Error", MessageBoxButton.OK);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("An error occurred trying to save this configuration item", "Item Save Error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Numbers rows by their position in the list captured at construction, starting from 1. A
        /// value that is not a pair gives null, which shows an empty cell. A pair missing from the
        /// list gives IndexOf's -1 plus one, which is 0.
        /// </summary>
        public class RowIndexConverter : IValueConverter
        {
            private readonly List<KeyValuePair<Group, Item>> _itemByGroupList;

            public RowIndexConverter(List<KeyValuePair<Group, Item>> itemByGroupList)
            {
                _itemByGroupList = itemByGroupList;
            }

            public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is KeyValuePair<Group, Item> itemByGroup)
                {
                    return _itemByGroupList.IndexOf(itemByGroup) + 1;
                }

                return null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Supplies the limit cells. Only items with no enumeration type and a non-STRING value
        /// type get limits. Other items, and any parameter other than "Minimum" or "Maximum", give
        /// null. A bound ending in "MIN" or "MAX" is treated as a named constant and replaced by
        /// Limits.GetLimitFromConstant's result when that result is not null.
        /// </summary>
        public class LimitsConverter : IValueConverter
        {
            public LimitsConverter()
            {

            }

            public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is KeyValuePair<Group, Item> itemByGroup)
                {
                    Item item = itemByGroup.Value;
                    if (string.IsNullOrEmpty(item.EnumType) && item.ValueType != "STRING")
                    {
                        if (parameter is string limitIdentification)
                        {
                            if (limitIdentification == "Minimum")
                            {
                                // Only the Minimum bound is checked for the "MIN" suffix, and only
                                // the Maximum bound for "MAX".
                                if (item.Limits.Minimum.EndsWith("MIN"))
                                {
                                    // Evaluate the definition and return the limit value instead
                                    var definition = Limits.GetLimitFromConstant(item.Limits.Minimum);
                                    if (definition != null)
                                    {
                                        return definition;
                                    }

                                    // The constant could not be resolved, so its stored text is
                                    // shown as is.
                                    return item.Limits.Minimum;
                                }

                                return item.Limits.Minimum;
                            }
                            else if (limitIdentification == "Maximum")
                            {
                                if (item.Limits.Maximum.EndsWith("MAX"))
                                {
                                    // Evaluate the definition and return the limit value instead
                                    var definition = Limits.GetLimitFromConstant(item.Limits.Maximum);
                                    if (definition != null)
                                    {
                                        return definition;
                                    }

                                    return item.Limits.Maximum;
                                }

                                return item.Limits.Maximum;
                            }
                        }
                    }
                }

                return null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Produces the text shown in a value cell from a multi-binding of the row's data and the
        /// nearest ancestor DataGrid. In "Nested" mode, values[0] is one string of a nested value
        /// grid and values[1] is that nested grid, whose DataContext is the outer row's pair.
        /// Otherwise values[0] is the outer pair and values[1] is not read. An enumerated item
        /// turns its stored position into the entry's Value, so a stored "2" shows the third entry.
        /// A non-numeric position shows nothing. An out-of-range position throws, shows a message
        /// box and also leaves the cell empty.
        /// </summary>
        public class EditibleToTextBlockConverter : IMultiValueConverter
        {
            private readonly Configuration? _configuration;

            public EditibleToTextBlockConverter(Configuration configuration)
            {
                _configuration = configuration;
            }

            public object? Convert(object[] values, Type targetType, object? parameter, CultureInfo culture)
            {
                try
                {
                    if (parameter?.ToString() == "Nested")
                    {
                        // The nested grid is the first DataGrid above a nested cell, so its
                        // DataContext is the outer row's pair.
                        if (values[0] is string value && values[1] is DataGrid parentDataGrid)
                        {
                            if (parentDataGrid.DataContext is KeyValuePair<Group, Item> itemByGroup)
                            {
                                Item item = itemByGroup.Value;

                                // Non-enumerated nested values are shown exactly as stored.
                                if (!string.IsNullOrEmpty(item.EnumType))
                                {
                                    if (int.TryParse(value, out int result))
                                    {
                                        // Standard enumeration
                                        return _configuration?.GetEnumeration(item).ToList().ElementAt(result).Value;
                                    }
                                }
                                else
                                {
                                    return value;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (values[0] is KeyValuePair<Group, Item> itemByGroup)
                        {
                            Group key = itemByGroup.Key;
                            Item item = itemByGroup.Value;

                            // The enumeration check comes first, so an enumerated item is shown by
                            // name whatever its value type.
                            if (!string.IsNullOrEmpty(item.EnumType))
                            {
                                if (int.TryParse(item.ActualValue.ElementAt(key.Index), out int result))
                                {
                                    // Standard enumeration
                                    return _configuration?.GetEnumeration(item).ToList().ElementAt(result).Value;
                                }
                            }
                            else if (item.ValueType == "STRING")
                            {
                                // A STRING item keeps its whole text at position 0, whatever the
                                // group.
                                return item.ActualValue.ElementAt(0);
                            }
                            else
                            {
                                // Every other item keeps one value per group, at that group's
                                // Index.
                                return item.ActualValue.ElementAt(key.Index);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Error occurred trying to edit this item", "Item Error", MessageBoxButton.OK);
                }

                return null;
            }

            public object[] ConvertBack(object? value, Type[] targetType, object? parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gives a text box editor its starting text. In "Nested" mode the bound value is the
        /// nested row's own string. Otherwise it is the pair's stored value: position 0 for STRING
        /// items and the group's Index for all others.
        /// </summary>
        public class ValueToTextBoxConverter : IValueConverter
        {
            private readonly Configuration? _configuration;

            public ValueToTextBoxConverter(Configuration configuration)
            {
                _configuration = configuration;
            }

            public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
            {
                try
                {
                    if (parameter?.ToString() == "Nested")
                    {
                        return value.ToString();
                    }
                    else if (value is KeyValuePair<Group, Item> itemByGroup)
                    {
                        Group key = itemByGroup.Key;
                        Item item = itemByGroup.Value;
                        if (item.ValueType == "STRING")
                        {
                            return item.ActualValue.ElementAt(0);
                        }
                        else
                        {
                            return item.ActualValue.ElementAt(key.Index);
                        }
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Error occurred trying to edit this item", "Item Error", MessageBoxButton.OK);
                }

                return null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Copies a List&lt;string&gt; into a new ObservableCollection. Any other value gives null.
        /// </summary>
        public class ValueToDataGridConverter : IValueConverter
        {
            private readonly Configuration? _configuration;

            public ValueToDataGridConverter(Configuration configuration)
            {
                _configuration = configuration;
            }

            public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                try
                {
                    if (value is List<string> values)
                    {
                        return new ObservableCollection<string>(values);
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Error occurred trying to edit this item", "Item Error", MessageBoxButton.OK);
                }

                return null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns the item's enumeration as a list for a combo box's ItemsSource. In "Nested" mode
        /// the binding has no path, so the value is the ancestor DataGrid itself and the item comes
        /// from that grid's DataContext pair. Otherwise the value is the pair. Positions in this
        /// list are the indices that the edit handlers store in ActualValue.
        /// </summary>
        public class EnumerationToComboBoxConverter : IValueConverter
        {
            private readonly Configuration? _configuration;

            public EnumerationToComboBoxConverter(Configuration configuration)
            {
                _configuration = configuration;
            }

            public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
            {
                try
                {
                    if (parameter?.ToString() == "Nested")
                    {
                        if (value is DataGrid parentDataGrid)
                        {
                            if (parentDataGrid.DataContext is KeyValuePair<Group, Item> itemByGroup)
                            {
                                Item item = itemByGroup.Value;
                                return _configuration.GetEnumeration(item).ToList();
                            }
                        }
                    }
                    else if (value is KeyValuePair<Group, Item> itemByGroup)
                    {
                        Item item = itemByGroup.Value;
                        return _configuration.GetEnumeration(item).ToList();
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Error occurred trying to edit this item", "Item Error", MessageBoxButton.OK);
                }

                return null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Chooses the editor for the outer grid's value column. Items with an EnumType get a combo
        /// box, every other pair gets a text box, and a non-pair gets null.
        /// </summary>
        public class DataEditTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Each instance builds its own templates, bound to the configuration it was given.
            /// </summary>
            private DataTemplate? _comboBoxTemplate;
            private DataTemplate? _textBoxTemplate;

            public DataEditTemplateSelector(Configuration configuration)
            {
                _comboBoxTemplate = new DataTemplate();
                FrameworkElementFactory factoryComboBox = new(typeof(ComboBox));
                // OneTime binding: the list is read once, when the editor is created. The initial
                // selection is set by PreparingCellForEdit and the chosen entry is stored by
                // CellEditEnding, not through the binding.
                Binding enumerationBinding = new(".")
                {
                    Converter = new EnumerationToComboBoxConverter(configuration),
                    Mode = BindingMode.OneTime
                };
                factoryComboBox.SetBinding(ItemsControl.ItemsSourceProperty, enumerationBinding);
                // Both the display and the selected value use the entries' Value member. Only
                // SelectedIndex is ever stored.
                factoryComboBox.SetValue(ItemsControl.DisplayMemberPathProperty, "Value");
                factoryComboBox.SetValue(ComboBox.SelectedValuePathProperty, "Value");
                _comboBoxTemplate.VisualTree = factoryComboBox;

                _textBoxTemplate = new DataTemplate();
                FrameworkElementFactory factoryTextBox = new(typeof(TextBox));
                // OneTime text taken from the stored value. Edits reach the item only through
                // CellEditEnding, which reads this TextBox.
                Binding currentValueBinding = new(".")
                {
                    Converter = new ValueToTextBoxConverter(configuration),
                    Mode = BindingMode.OneTime
                };
                factoryTextBox.SetBinding(TextBox.TextProperty, currentValueBinding);
                _textBoxTemplate.VisualTree = factoryTextBox;
            }

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (item is KeyValuePair<Group, Item> itemByGroup)
                {
                    Item value = itemByGroup.Value;

                    if (!string.IsNullOrEmpty(value?.EnumType))
                    {
                        return _comboBoxTemplate;
                    }
                    else
                    {
                        return _textBoxTemplate;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Chooses the display template for the outer value column. Items with more than one value
        /// that are not STRING and belong to at most one group get a nested DataGrid listing every
        /// value, with each value editable on its own. All other items get a TextBlock. The same
        /// condition makes the outer BeginningEdit cancel, so these items are edited only inside
        /// their nested grid.
        /// </summary>
        public class DataCellTemplateSelector : DataTemplateSelector
        {
            private DataTemplate? _textBlockTemplate;
            private DataTemplate? _dataGridTemplate;

            public DataCellTemplateSelector(Configuration configuration)
            {
                _textBlockTemplate = new DataTemplate();
                FrameworkElementFactory factoryTextBlock = new(typeof(TextBlock));

                // Feeds the converter the row's pair and the nearest ancestor DataGrid. In this
                // non-nested use the converter reads only the pair.
                MultiBinding textBlockBinding = new()
                {
                    Converter = new EditibleToTextBlockConverter(configuration)
                };

                Binding valueBinding = new(".");
                textBlockBinding.Bindings.Add(valueBinding);

                // With no path, the bound value is the DataGrid element itself.
                Binding dataGridBinding = new()
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1)
                };
                textBlockBinding.Bindings.Add(dataGridBinding);

                factoryTextBlock.SetBinding(TextBlock.TextProperty, textBlockBinding);
                _textBlockTemplate.VisualTree = factoryTextBlock;

                _dataGridTemplate = new DataTemplate();
                FrameworkElementFactory factoryDataGrid = new(typeof(DataGrid));
                // Replaced on Loaded by a list of the item's values, which the nested handlers
                // index into.
                Binding dataGridSource = new(".") { Mode = BindingMode.OneTime };
                factoryDataGrid.SetBinding(ItemsControl.ItemsSourceProperty, dataGridSource);
                factoryDataGrid.SetValue(DataGrid.AutoGenerateColumnsProperty, false);
                factoryDataGrid.SetValue(DataGrid.HeadersVisibilityProperty, DataGridHeadersVisibility.None);
                factoryDataGrid.SetValue(DataGrid.CanUserAddRowsProperty, false);
                // Runs each time a nested grid loads. It sets the rows to a copy of ActualValue,
                // adds a single template column, and greys the rows when the parent row is greyed.
                // The edit, focus and unload handlers are attached on the first load only.
                factoryDataGrid.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler((sender, e) =>
                {
                    if (sender is DataGrid dataGrid)
                    {
                        if (dataGrid.DataContext is KeyValuePair<Group, Item> itemByGroup)
                        {
                            Group key = itemByGroup.Key;
                            Item value = itemByGroup.Value;

                            // Row i of the nested grid mirrors ActualValue[i]. The commit handler
                            // writes to both this copy and the item so the two stay in step.
                            dataGrid.ItemsSource = new ObservableCollection<string>(value?.ActualValue);
                            var nestedSource = dataGrid.ItemsSource as ObservableCollection<string>;
                            if (nestedSource != null)
                            {
                                DataTemplate template = new DataTemplate();
                                FrameworkElementFactory factoryNestedTextBlock = new(typeof(TextBlock));
                                DataGridTemplateColumn templateColumn;

                                // Nested cell text comes through the converter in "Nested" mode.
                                // From a nested cell, the nearest ancestor DataGrid is the nested
                                // grid.
                                MultiBinding multiBinding = new()
                                {
                                    Converter = new EditibleToTextBlockConverter(configuration),
                                    ConverterParameter = "Nested",
                                    Mode = BindingMode.OneTime
                                };

                                Binding elementBinding = new(".")
                                {
                                    Mode = BindingMode.OneTime
                                };
                                multiBinding.Bindings.Add(elementBinding);

                                Binding parentDataGridBinding = new()
                                {
                                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                                    Mode = BindingMode.OneTime
                                };
                                multiBinding.Bindings.Add(parentDataGridBinding);

                                factoryNestedTextBlock.SetBinding(TextBlock.TextProperty, multiBinding);
                                template.VisualTree = factoryNestedTextBlock;

                                // Create a template column for the nested DataGrid
                                templateColumn = new DataGridTemplateColumn()
                                {
                                    Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                                    CellTemplate = template,
                                    CellEditingTemplateSelector = new NestedDataEditTemplateSelector(configuration)
                                };

                                // Generates the nested row containers now so they can be greyed
                                // right away.
                                dataGrid.UpdateLayout();
                                DataGridRow? parentRow = UIHelper.FindVisualParent<DataGridRow>(dataGrid);
                                if (parentRow != null)
                                {
                                    // Grey spreads down from the parent row's background, which
                                    // the outer repaint passes set.
                                    if (parentRow.Background == Brushes.DarkGray)
                                    {
                                        for (int i = 0; i < nestedSource.Count; i++)
                                        {
                                            DataGridRow? nestedRow = dataGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                                            if (nestedRow != null)
                                            {
                                                nestedRow.Foreground = Brushes.LightGray;
                                                nestedRow.Background = Brushes.DarkGray;
                                            }
                                        }
                                    }
                                }
                                // Unloaded clears the columns, so each load adds exactly one
                                // column.
                                dataGrid.Columns.Add(templateColumn);

                                // The handlers below stay on the grid when it unloads, so they are
                                // added on its first load only.
                                if (dataGrid.Tag is not null)
                                {
                                    return;
                                }
                                // Marks that the handlers below have been attached.
                                dataGrid.Tag = true;

                                // Refuses edits on nested rows greyed here or by the outer repaint
                                // passes.
                                dataGrid.BeginningEdit += (s, e) =>
                                {
                                    if (e.Row.Background == Brushes.DarkGray)
                                    {
                                        e.Cancel = true;
                                    }
                                };

                                // Commits a nested cell, using the nested row index as the
                                // position in ActualValue. A combo box selection is stored as its
                                // index. Text goes through the same limit and decimal checks as
                                // the outer grid. Rejected text restores both the editor and the
                                // source entry from ActualValue.
                                dataGrid.CellEditEnding += (s, e) =>
                                {
                                    try
                                    {
                                        var rowIndex = e.Row.GetIndex();
                                        if (dataGrid.ItemsSource is ObservableCollection<string> source)
                                        {
                                            ComboBox? editingControl = UIHelper.FindVisualChild<ComboBox>(e.EditingElement);
                                            if (editingControl != null)
                                            {
                                                if (editingControl.SelectedValue != null)
                                                {
                                                    value.ActualValue[rowIndex] = editingControl.SelectedIndex.ToString();
                                                    // Replacing the collection entry refreshes the
                                                    // nested row's displayed text.
                                                    source[rowIndex] = editingControl.SelectedIndex.ToString();
                                                }
                                            }
                                            else
                                            {
                                                TextBox? dataCell = UIHelper.FindVisualChild<TextBox>(e.EditingElement);
                                                if (dataCell != null)
                                                {
                                                    if (dataGrid.DataContext is KeyValuePair<Group, Item> itemByGroupLambda)
                                                    {
                                                        Item item = itemByGroupLambda.Value;
                                                        // Limits are checked on the raw text before parsing,
                                                        // as in the outer commit handler.
                                                        if (item.Limits.IsWithinLimits(dataCell.Text))
                                                        {
                                                            if (double.TryParse(dataCell.Text, out double val))
                                                            {
                                                                if (dataCell.Text.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                                                                {
                                                                    var valueParts = dataCell.Text.Split(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                                                                    if (valueParts[0].All(character => char.IsDigit(character)) && valueParts[1].All(character => char.IsDigit(character)))
                                                                    {
                                                                        if (item.DecimalPoint.Value >= valueParts[1].Length)
                                                                        {
                                                                            // Stores the parsed number, so trailing zeros are
                                                                            // dropped here as well.
                                                                            item.ActualValue[rowIndex] = val.ToString();
                                                                            source[rowIndex] = val.ToString();
                                                                        }
                                                                        else
                                                                        {
                                                                            dataCell.Text = item.ActualValue[rowIndex];
                                                                            // The source entry is reset too, because the cell
                                                                            // text was already edited.
                                                                            source[rowIndex] = item.ActualValue[rowIndex];
                                                                            MessageBox.Show($"This item supports {item.DecimalPoint.Value} decimal places.", "Precision Error", MessageBoxButton.OK);
                                                                        }
                                                                    }
                                                                }
                                                                else if (dataCell.Text.All(character => char.IsDigit(character)))
                                                                {
                                                                    item.ActualValue[rowIndex] = val.ToString();
                                                                    source[rowIndex] = val.ToString();
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            dataCell.Text = item.ActualValue[rowIndex];
                                                            source[rowIndex] = item.ActualValue[rowIndex];
                                                            MessageBox.Show("Please make sure that the value is between the limits.", "Limits Error", MessageBoxButton.OK);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        MessageBox.Show("An error occurred trying to save this configuration item", "Item Save Error", MessageBoxButton.OK);
                                    }
                                };

                                // Preselects the stored enumeration position in a nested combo
                                // box, like the outer PreparingCellForEdit but indexed by the
                                // nested row.
                                dataGrid.PreparingCellForEdit += (s, e) =>
                                {
                                    try
                                    {
                                        DataGrid? dataGrid = s as DataGrid;
                                        if (dataGrid?.DataContext is KeyValuePair<Group, Item> itemByGroup)
                                        {
                                            var item = itemByGroup.Value;
                                            var rowIndex = e.Row.GetIndex();
                                            ComboBox? editingControl = UIHelper.FindVisualChild<ComboBox>(e.EditingElement);
                                            if (editingControl != null)
                                            {
                                                if (!string.IsNullOrEmpty(item.ActualValue[rowIndex]))
                                                {
                                                    if (int.TryParse(item.ActualValue[rowIndex], out int selectedIndex))
                                                    {
                                                        editingControl.SelectedIndex = selectedIndex;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        MessageBox.Show("An error occurred trying to edit this cell", "Item Edit Error", MessageBoxButton.OK);
                                    }
                                };

                                // Clearing the columns lets the next Loaded add its single column
                                // again without duplicates.
                                dataGrid.Unloaded += (s, e) =>
                                {
                                    DataGrid? dataGrid = s as DataGrid;
                                    dataGrid?.Columns.Clear();
                                };

                                // When the nested grid loses focus under a greyed parent row, all
                                // its realized rows are deselected.
                                dataGrid.LostFocus += (s, e) =>
                                {
                                    DataGrid? dataGrid = s as DataGrid;
                                    if (dataGrid != null)
                                    {
                                        DataGridRow? parentRow = UIHelper.FindVisualParent<DataGridRow>(dataGrid);
                                        if (parentRow != null)
                                        {
                                            if (parentRow.Background == Brushes.DarkGray)
                                            {
                                                for (int i = 0; i < nestedSource.Count; i++)
                                                {
                                                    DataGridRow? nestedRow = dataGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                                                    if (nestedRow != null)
                                                    {
                                                        nestedRow.IsSelected = false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                };
                            }
                        }
                    }
                }));

                _dataGridTemplate.VisualTree = factoryDataGrid;
            }

            /// <summary>
            /// Reads the configuration from the outer DataGrid's DataContext, which
            /// BuildTabContentConfiguration sets.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (item is KeyValuePair<Group, Item> itemByGroup)
                {
                    Configuration? configuration = UIHelper.FindVisualParent<DataGrid>(container)?.DataContext as Configuration;
                    Item value = itemByGroup.Value;
                    // The same three-part test as the outer BeginningEdit, without the ReadOnlyPC
                    // flag, so read-only items still get their nested grid.
                    var groups = configuration.GroupsTree.GetGroups(value);
                    if (value.Count > 1 && value.ValueType != "STRING" && groups.Count() <= 1)
                    {
                        return _dataGridTemplate;
                    }
                    else
                    {
                        return _textBlockTemplate;
                    }
                }

                return null;
            }

            /// <summary>
            /// Chooses the editor for nested value cells. A nested cell's item is just a string, so
            /// the pair is read from the nearest ancestor DataGrid's DataContext. Enumerated items
            /// get a combo box and all others a text box, and null is returned when no pair is
            /// found.
            /// </summary>
            private class NestedDataEditTemplateSelector : DataTemplateSelector
            {
                /// <summary>
                /// Per instance like the outer selector, bound to the configuration it was given.
                /// </summary>
                private DataTemplate? _comboBoxTemplate;
                private DataTemplate? _textBoxTemplate;

                public NestedDataEditTemplateSelector(Configuration configuration)
                {
                    _comboBoxTemplate = new DataTemplate();
                    FrameworkElementFactory factoryComboBox = new(typeof(ComboBox));
                    // No path and a FindAncestor source, so the converter receives the nested
                    // DataGrid and takes the item from its DataContext.
                    Binding enumerationBinding = new()
                    {
                        Converter = new EnumerationToComboBoxConverter(configuration),
                        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGrid), 1),
                        ConverterParameter = "Nested",
                        Mode = BindingMode.OneTime
                    };
                    factoryComboBox.SetBinding(ItemsControl.ItemsSourceProperty, enumerationBinding);
                    factoryComboBox.SetValue(ItemsControl.DisplayMemberPathProperty, "Value");
                    factoryComboBox.SetValue(ComboBox.SelectedValuePathProperty, "Value");
                    _comboBoxTemplate.VisualTree = factoryComboBox;

                    _textBoxTemplate = new DataTemplate();
                    FrameworkElementFactory factoryTextBox = new(typeof(TextBox));
                    // In "Nested" mode the converter returns the nested row's own string as the
                    // starting text.
                    Binding currentValueBinding = new(".")
                    {
                        Converter = new ValueToTextBoxConverter(configuration),
                        ConverterParameter = "Nested",
                        Mode = BindingMode.OneTime
                    };
                    factoryTextBox.SetBinding(TextBox.TextProperty, currentValueBinding);
                    _textBoxTemplate.VisualTree = factoryTextBox;
                }

                public override DataTemplate SelectTemplate(object item, DependencyObject container)
                {
                    var parentDataGrid = UIHelper.FindVisualParent<DataGrid>(container);
                    if (parentDataGrid?.DataContext is KeyValuePair<Group, Item> itemByGroup)
                    {
                        Item value = itemByGroup.Value;
                        if (!string.IsNullOrEmpty(value?.EnumType))
                        {
                            return _comboBoxTemplate;
                        }
                        else
                        {
                            return _textBoxTemplate;
                        }
                    }

                    return null;
                }
            }
        }
    }
}
