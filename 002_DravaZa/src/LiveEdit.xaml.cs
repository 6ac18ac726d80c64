/*
 * Shows a device configuration in a data grid and keeps it in step with the device while the
 * window is open. The constructor takes a copy of the configuration that matches the connection's
 * firmware model and item map version. InitializeAsync reads the device values into it, builds the
 * grid, starts UpdateLoop, shows the window modally and then waits until UpdateLoop reports that
 * it has stopped. UpdateLoop writes back the rows the user edited and polls the device one item
 * per pass. The edit handlers fill _changedItems and set _isInEditMode, and the Closing handler
 * sets _closeSignaled, which ends the loop.
 */
using DravaZa.Common;
using DravaZa.Controllers;
using DravaZa.Controllers.Configurations;
using DravaZa.Controllers.Configurations.Groups;
using DravaZa.Controllers.Configurations.Items;
using Extensions;
using Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DravaZa
{
    public partial class LiveEdit : Window
    {
        /// <summary>
        /// Set only by the Closing handler; UpdateLoop checks it at each pass to decide whether to
        /// stop.
        /// </summary>
        private bool _closeSignaled = false;
        /// <summary>
        /// Set only by UpdateLoop once it has stopped; InitializeAsync polls it before returning.
        /// </summary>
        private bool _okToClose = false;
        private readonly Controller _controller;
        private Configuration _configuration;

        /// <summary>
        /// True from a cell's BeginningEdit until its CellEditEnding; grid refreshes wait while it
        /// is set, because WPF does not allow Items.Refresh during an edit.
        /// </summary>
        private bool _isInEditMode = false;

        /// <summary>
        /// Pairs whose cell edit has ended, added by DataGrid_CellEditEnding and drained by
        /// UpdateLoop on its next pass.
        /// </summary>
        private readonly List<KeyValuePair<Group, Item>> _changedItems;
        /// <summary>
        /// Queue of visible pairs still to poll; it is refilled when empty, and each pass removes
        /// one pair from it.
        /// </summary>
        private List<KeyValuePair<Group, Item>> _itemsToRead;

        public LiveEdit(Controller controller)
        {
            InitializeComponent();

            _controller = controller;

            _changedItems = [];
            _itemsToRead = [];

            // A clone is used, so values read and edited here stay separate from the entry held by
            // FileHandler.
            _configuration = FileHandler.ConfigurationsByModelID.GetValue(_controller.Connection.FirmwareModelID).ConfigurationsByItemMapVersion.GetValue(_controller.Connection.ItemMapVersion).Clone();

            Closing += LiveEdit_Closing;
        }

        public async Task InitializeAsync(ProgressReporter progressReporter)
        {
            // The configuration returned with device values replaces the clone.
            _configuration = await _controller.ReadConfiguration(_configuration, progressReporter);

            // Flattens every root group's item map; an item that sits in several groups appears
            // once per group.
            List<KeyValuePair<Group, Item>> itemByGroupList = [.. _configuration.GroupsTree.Roots.SelectMany((Group root) => _configuration.GroupsTree.BuildItemMapRoot([root.Name]))];

            grdLiveEditWindow.Children.Add(DynamicUIElements.BuildTabContentConfiguration(_controller, _configuration, itemByGroupList));

            // Not awaited, because UpdateLoop is async void; its continuations keep running during
            // ShowDialog's nested message loop.
            UpdateLoop();

            progressReporter?.Complete();

            ShowDialog();

            // The loop exits only when UpdateLoop sets _okToClose after seeing _closeSignaled.
            do
            {
                await Task.Delay(500);
            } while (!_okToClose);
        }

        public async void UpdateLoop()
        {
            // The grid is built in the visual tree only once the window is shown, so the method
            // waits for visibility or for the window to close.
            do
            {
                await Task.Delay(500);
            } while (!IsVisible && !_closeSignaled);

            // A window closed before it was seen visible lets InitializeAsync return.
            if (_closeSignaled)
            {
                _okToClose = true;
                return;
            }

            DataGrid dataGridLiveEdit = UIHelper.FindVisualChild<DataGrid>(grdLiveEditWindow);
            dataGridLiveEdit.CellEditEnding += DataGrid_CellEditEnding;
            dataGridLiveEdit.BeginningEdit += DataGrid_BeginningEdit;

            // Only nested grids in rows that have a generated container get the handlers.
            AppendNestedDataGridEvents(dataGridLiveEdit);

            while (!_closeSignaled)
            {
                if (_changedItems.Count > 0)
                {
                    List<KeyValuePair<Group, Item>> itemByGroupList = [.. _configuration.GroupsTree.Roots.SelectMany((Group root) => _configuration.GroupsTree.BuildItemMapRoot([root.Name]))];

                    // An ID counts as fully disabled only when its item belongs to exactly one
                    // group; an item disabled in one group but also found in another stays
                    // editable.
                    List<string> fullyDisabledItemIDs = [.. itemByGroupList.SelectMany((KeyValuePair<Group, Item> itemByGroup) => _controller.GetItemsToDisable(itemByGroup, _configuration).Where((KeyValuePair<int, string> _) => _configuration.GroupsTree.GetGroups(itemByGroup.Value).Count == 1)).Select((KeyValuePair<int, string> item) => item.Value)];
                    // Removes duplicates by item ID and keeps the first group/item pair for each
                    // ID.
                    List<KeyValuePair<Group, Item>> visibleItemsByGroup = [.. itemByGroupList.GroupBy((KeyValuePair<Group, Item> itemByGroup) => itemByGroup.Value.ID).Select((IGrouping<string, KeyValuePair<Group, Item>> itemByGroupGrouped) => itemByGroupGrouped.First())];
                    List<KeyValuePair<Group, Item>> editableItemsByGroup = [.. visibleItemsByGroup.Where((KeyValuePair<Group, Item> item) => !fullyDisabledItemIDs.Contains(item.Value.ID)).Where((KeyValuePair<Group, Item> item) => !item.Value.SecurityFlags.ReadOnlyPC)];
                    List<KeyValuePair<Group, Item>> changedItems = [.. editableItemsByGroup.Where((KeyValuePair<Group, Item> itemByGroup) => _changedItems.Any((KeyValuePair<Group, Item> changedItem) => changedItem.Value.ID == itemByGroup.Value.ID))];

                    // The list is cleared before the write is awaited, so edits that end during
                    // the write are kept for the next pass.
                    _changedItems.Clear();

                    await _controller.WritePartialConfiguration(changedItems, _configuration, null);

                    foreach (KeyValuePair<Group, Item> itemByGroup in changedItems)
                    {
                        // Each written item is read back, so the row shows the value the device
                        // actually holds.
                        List<string> hexFromDevice = await _controller.ReadItemValue(itemByGroup.Value, _configuration, null);

                        if (dataGridLiveEdit.ItemsSource is ObservableCollection<KeyValuePair<Group, Item>> gridItemsByGroup)
                        {
                            // Rows are matched by group index and item ID; Single throws if no row
                            // or more than one row matches.
                            KeyValuePair<Group, Item> itemByGroupToUpdate = gridItemsByGroup.Single((KeyValuePair<Group, Item> visibleItemByGroup) => visibleItemByGroup.Key.Index == itemByGroup.Key.Index && visibleItemByGroup.Value.ID == itemByGroup.Value.ID);
                            itemByGroupToUpdate.Value.ActualValue = hexFromDevice;

                            while (_isInEditMode)
                            {
                                await Task.Delay(500);
                            }

                            dataGridLiveEdit.Items.Refresh();
                        }
                    }
                }

                if (_itemsToRead.Count == 0)
                {
                    // Refills the queue with every pair, then keeps only the pairs shown as grid
                    // rows.
                    _itemsToRead = [.. _configuration.GroupsTree.Roots.SelectMany((Group root) => _configuration.GroupsTree.BuildItemMapRoot([root.Name]))];

                    if (dataGridLiveEdit.ItemsSource is ObservableCollection<KeyValuePair<Group, Item>> gridItemsByGroup)
                    {
                        _itemsToRead = [.. _itemsToRead.Where((KeyValuePair<Group, Item> itemByGroup) => gridItemsByGroup.Any((KeyValuePair<Group, Item> visibleItemByGroup) => visibleItemByGroup.Key.Index == itemByGroup.Key.Index && visibleItemByGroup.Value.ID == itemByGroup.Value.ID))];
                    }
                }

                if (_itemsToRead.Count > 0)
                {
                    // Only one item is read per pass, so newly changed items get written back
                    // between reads.
                    KeyValuePair<Group, Item> itemByGroup = _itemsToRead.First();

                    List<string> hexFromDevice = await _controller.ReadItemValue(itemByGroup.Value, _configuration, null);

                    if (dataGridLiveEdit.ItemsSource is ObservableCollection<KeyValuePair<Group, Item>> gridItemsByGroup && dataGridLiveEdit.DataContext is Configuration configuration)
                    {
                        KeyValuePair<Group, Item> itemByGroupToUpdate = gridItemsByGroup.SingleOrDefault((KeyValuePair<Group, Item> visibleItemByGroup) => visibleItemByGroup.Key.Index == itemByGroup.Key.Index && visibleItemByGroup.Value.ID == itemByGroup.Value.ID);

                        // Updates only when a matching row exists and its value differs from the
                        // device; a missing row gives a default pair whose null Value makes the
                        // test false.
                        if (itemByGroupToUpdate.Value?.ActualValue.SequenceEqual(hexFromDevice) == false)
                        {
                            // The configuration's own item entry is updated as well as the row's
                            // item.
                            configuration.ItemsByID.GetValue(itemByGroupToUpdate.Value.ID).ActualValue = hexFromDevice;
                            itemByGroupToUpdate.Value.ActualValue = hexFromDevice;

                            while (_isInEditMode)
                            {
                                await Task.Delay(500);
                            }

                            dataGridLiveEdit.Items.Refresh();
                        }
                    }

                    // The pair is dequeued whether or not a row matched it.
                    _itemsToRead.RemoveAt(0);
                }
                else
                {
                    // Nothing to poll: the pass waits so the window keeps running.
                    await Task.Delay(500);
                }
            }

            _okToClose = true;
        }

        private void AppendNestedDataGridEvents(DataGrid dataGrid)
        {
            foreach (object item in dataGrid.Items)
            {
                DataGridRow dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(item);
                DataGrid dataGridNested = UIHelper.FindVisualChild<DataGrid>(dataGridRow);

                if (dataGridNested is not null)
                {
                    dataGridNested.BeginningEdit += DataGrid_BeginningEdit;
                    dataGridNested.CellEditEnding += DataGrid_CellEditEnding;
                }
            }
        }

        private void DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            _isInEditMode = true;
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;

            object dataGridRowItem = e.Row.Item;

            // Inside a nested grid the row item is a string, so the item is taken from the outer
            // row that contains the nested grid.
            if (dataGridRowItem is string)
            {
                DataGridRow dataGridRow = UIHelper.FindVisualParent<DataGridRow>(dataGrid);
                dataGridRowItem = dataGridRow.Item;
            }

            if (dataGridRowItem is KeyValuePair<Group, Item> itemByGroup)
            {
                _changedItems.Add(itemByGroup);
            }

            // Edit mode is cleared even when the row item is not a group/item pair.
            _isInEditMode = false;
        }

        private void LiveEdit_Closing(object sender, CancelEventArgs e)
        {
            // The close is not cancelled; UpdateLoop sees the flag on its next pass and then sets
            // _okToClose.
            _closeSignaled = true;
        }
    }
}
