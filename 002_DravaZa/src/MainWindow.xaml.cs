/*
 * Connects to a controller over serial, turns menu items on or off to match the connected
 * firmware, and shows configurations and history records in tabs. Startup hides the window, loads
 * required files, starts the controller and USB plug/unplug callbacks, then shows the window and
 * builds the menus from the connection state. Read actions fetch data from the controller while a
 * progress reporter updates the status bar, then build a grid and add it to the tab manager; file
 * actions load, save, compare or export the selected tab. Each tab carries flags and an optional
 * close callback that SetFileMenu and the close button check, and configuration tabs keep an item
 * map built from a clone as the baseline that Update compares against. The nested selector and
 * converter classes render the diff and history cells.
 */
using DravaZa.Common;
using static DravaZa.Common.UIHelper;
using DravaZa.Controllers;
using DravaZa.Controllers.Configurations;
using DravaZa.Controllers.Configurations.Items;
using DravaZa.Controllers.Histories;
using DravaZa.Controllers.Histories.Alarm;
using DravaZa.Controllers.Histories.Blowdown;
using DravaZa.Controllers.Histories.Consumption.Daily;
using DravaZa.Controllers.Histories.Delivery;
using DravaZa.Controllers.Histories.HDA2Test;
using PreferredCommunicationProtocol;
using Shared;
using USBSerial;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Extensions;
using DravaZa.Controllers.Histories.Consumption;
using DravaZa.Controllers.Histories.Cycle;
using DravaZa.Controllers.Histories.Calibration;

namespace DravaZa
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Performs every read and write. Its Connection supplies IsValid, RunningBinaryType,
		/// FirmwareModelID and ItemMapVersion, which decide the menu state, the template lookups
		/// and the model check before a write.
		/// </summary>
		private readonly Controller _controller;
		/// <summary>
		/// Maps each tab header Border to its Tab data and tracks the selected pair. Most handlers
		/// read SelectedTab.Value directly, so they depend on a tab being selected; the menu gating
		/// in SetFileMenu is what keeps those handlers from being reached with no tab.
		/// </summary>
		private readonly TabManager _tabManager;
		/// <summary>
		/// Holds the tokens returned by Serial.RegisterSerialEvent in InitializeAsync, so
		/// MainWindow_Closing can pass each one back to remove its callback.
		/// </summary>
		private readonly List<Guid> _usbActionGUIDs;
		/// <summary>
		/// These six lists gate the history entries in SetControllerMenu. A firmware model missing
		/// from a list keeps that entry collapsed; alarm history has no list and appears for every
		/// valid firmware app connection.
		/// </summary>
		private readonly List<ModelID> _calibrationHistorySupportedModels;
		private readonly List<ModelID> _consumptionHistorySupportedModels;
		private readonly List<ModelID> _deliveryHistorySupportedModels;
		private readonly List<ModelID> _HDA2HistorySupportedModels;
		private readonly List<ModelID> _blowdownHistorySupportedModels;
		private readonly List<ModelID> _zoneCyclesHistorySupportedModels;
		/// <summary>
		/// True when the last port scan found at least one OBTEREN serial port. It is written at
		/// startup and by both USB callbacks. SetControllerMenu, the startup error check and
		/// btnOBTERENToD4B_Click read it; btnManualReconnect_Click does not refresh it.
		/// </summary>
		private bool _isOBTERENConnected;

		/// <summary>
		/// The order matters here. Required files load before any configuration lookup can happen,
		/// and the tab manager exists before InitializeAsync can reach SetFileMenu. InitializeAsync
		/// is started last and is not awaited, so the constructor returns at its first await while
		/// the connection work continues.
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();
		 
			// The window stays hidden until InitializeAsync reaches its finally block and calls
			// Show, so the user never sees menus before the connection state is known.
			Hide();
			// A failure here only shows a message box. Construction and startup continue
			// afterwards.
			LoadRequiredFiles();

			// Rename things
			Title = $"{ApplicationResources.ProductName}{(ApplicationResources.BuildType != "Release" ? $" ({ApplicationResources.BuildType}) " : " ")}{ApplicationResources.ProductVersion}";
		 
			// Only the object is created here; the connection is set up when InitializeAsync
			// awaits _controller.InitializeAsync.
			_controller = new Controller();
			_tabManager = new TabManager(splTabs, grdTabContentWindow, SetFileMenu);

			// MainWindow_Closing may cancel the close while any tab is open.
			Closing += MainWindow_Closing;
			_usbActionGUIDs = new List<Guid>();
			// For example, a NorrotoD3 controller gets the delivery, consumption and HD-A2
			// entries, NorrotoB and NorrotoC get only cycle history, and NorrotoDBDO gets only
			// blowdown history. Each also gets the alarm entry.
			_calibrationHistorySupportedModels = new List<ModelID> { ModelID.NorrotoD1, ModelID.NorrotoD2, ModelID.NorrotoD2G2 };
			_consumptionHistorySupportedModels = new List<ModelID> { ModelID.NorrotoD3 };
			_deliveryHistorySupportedModels = new List<ModelID> { ModelID.NorrotoD3 };
			_HDA2HistorySupportedModels = new List<ModelID> { ModelID.NorrotoD3 };
			_blowdownHistorySupportedModels = new List<ModelID> { ModelID.NorrotoDBDO };
			_zoneCyclesHistorySupportedModels = new List<ModelID> { ModelID.NorrotoB, ModelID.NorrotoC };

			// Because this is async void, exceptions raised inside it never reach the constructor;
			// InitializeAsync catches its own startup failures.
			InitializeAsync();
		}

		/// <summary>
		/// The prompt appears whenever a tab is open, including history or diff tabs that have
		/// nothing to save. A Yes answer, or having no tabs, lets the close go ahead after the
		/// serial callbacks are removed. A No answer cancels the close.
		/// </summary>
		private void MainWindow_Closing(object sender, CancelEventArgs e)
		{
			MessageBoxResult closeAnswer = MessageBoxResult.None;
			int tabCount = _tabManager.TabsByUITab.Count;

			if (tabCount > 0)
			{
				closeAnswer = MessageBox.Show("Any unsaved changes will be lost. Are you sure you want to exit?", "Close Confirmation", MessageBoxButton.YesNo);
			}

			// With no tabs open no prompt is shown and closeAnswer stays None. The tabCount == 0
			// test is what lets the window close and unregister the serial events in that case.
			if (closeAnswer == MessageBoxResult.Yes || tabCount == 0)
			{
				// Each token stored by InitializeAsync is handed back to Serial, so its plug or
				// unplug callback is removed before the window goes away.
				_usbActionGUIDs.ForEach(guid => Serial.UnregisterSerialEvent(guid));
			}
			else if (closeAnswer == MessageBoxResult.No)
			{
				// Setting Cancel keeps the window open, and the serial callbacks stay registered
				// for the rest of its life.
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Runs once, from the constructor. Any exception from the port scan or controller setup is
		/// turned into errorOccurred instead of propagating. The finally block then registers the
		/// USB callbacks and shows the window, whether or not setup succeeded.
		/// </summary>
		private async void InitializeAsync()
		{
			bool errorOccurred = false;

			try
			{
				// A OBTEREN unit counts as present when at least one of its serial ports is found. The
				// connection is not opened here.
				_isOBTERENConnected = (await BelbeRa.OBTERENOperations.GetSerialPortsAsync()).Count > 0;
				// This runs only after the OBTEREN scan, so if the scan throws, controller setup
				// is skipped as well.
				await _controller.InitializeAsync();
			}
			catch (Exception)
			{
				errorOccurred = true;
			}
			finally
			{
				// Both callbacks share one body: rescan OBTEREN ports with the true flag,
				// reconnect the ports, then reconnect the connection, then rebuild the controller
				// menu. The menu work goes through Dispatcher.Invoke because WPF elements may only
				// be touched on the UI thread.
				_usbActionGUIDs.Add(Serial.RegisterSerialEvent(SerialEventType.DeviceConnected, async () =>
				{
					_isOBTERENConnected = (await BelbeRa.OBTERENOperations.GetSerialPortsAsync(true)).Count > 0;
					// The port list is refreshed before the connection reconnects.
					// btnManualReconnect_Click makes the same two calls without arguments.
					await _controller.Connection.ReconnectToPortsAsync(true);
					await _controller.Connection.ReconnectAsync(null, true);

					Dispatcher.Invoke(() => SetControllerMenu());
				}));

				_usbActionGUIDs.Add(Serial.RegisterSerialEvent(SerialEventType.DeviceDisconnected, async () =>
				{
					_isOBTERENConnected = (await BelbeRa.OBTERENOperations.GetSerialPortsAsync(true)).Count > 0;
					await _controller.Connection.ReconnectToPortsAsync(true);
					await _controller.Connection.ReconnectAsync(null, true);

					Dispatcher.Invoke(() => SetControllerMenu());
				}));

				Show();

				// The error box appears only when setup threw, or when the controller connection
				// is invalid and no OBTEREN port exists. With only an OBTEREN port attached, the
				// menus are still built, so migration can be enabled.
				if (errorOccurred || (!_controller.Connection.IsValid && !_isOBTERENConnected))
				{
					MessageBox.Show("Error occurred connection to controller is invalid", "Connection error", MessageBoxButton.OK);
				}
				else
				{
					// No tab exists yet at this point, so SetFileMenu enables only File and Open.
					SetFileMenu();
					SetControllerMenu();
				}

				// This runs on both branches, so the C and H generator entry is hidden whatever
				// the connection state.
				SetToolsMenu();
			}
		}

		/// <summary>
		/// Rebuilds the Controller and Histories menus from scratch on each call. Everything is
		/// switched off first, then entries are switched on according to the binary type, the
		/// connection validity and the firmware model. For example, a valid firmware app on
		/// NorrotoDBDO ends with the alarm and blowdown history entries visible and every other
		/// history entry collapsed.
		/// </summary>
		private void SetControllerMenu()
		{
			// Disabling everything first means an entry stays off unless a branch below turns it
			// on. Without this step, entries enabled for a previous connection would stay enabled
			// after a USB event.
			DisableAllMenuItems((MenuItem)FindName("muiController"));
			// This also hides the Histories menu itself. It reappears only when a valid firmware
			// connection makes it Visible below.
			CollapseAllMenuItems((MenuItem)FindName("muiHistories"));

			((MenuItem)FindName("muiController")).IsEnabled = true;
			((MenuItem)FindName("muiNewConfiguration")).IsEnabled = true;
			((MenuItem)FindName("muiManualReconnect")).IsEnabled = true;

			// Demo firmware is handled the same way as the normal app build. Firmware with an
			// invalid connection ends with only Controller, New Configuration and Manual Reconnect
			// enabled.
			if (_controller.Connection.RunningBinaryType == teBinaryTypes.eBinaryTypeFirmwareAppCode ||
			   _controller.Connection.RunningBinaryType == teBinaryTypes.eBinaryTypeDemoFirmwareAppCode)
			{
				if (_controller.Connection.IsValid)
				{
					((MenuItem)FindName("muiRead")).IsEnabled = true;
					((MenuItem)FindName("muiReadConfiguration")).IsEnabled = true;

					// Histories and the alarm entry must be set both enabled and Visible, because
					// CollapseAllMenuItems hid them above.
					MenuItem muiHistories = (MenuItem)FindName("muiHistories");
					muiHistories.IsEnabled = true;
					muiHistories.Visibility = Visibility.Visible;

					MenuItem muiReadAlarmHistory = (MenuItem)FindName("muiReadAlarmHistory");
					muiReadAlarmHistory.IsEnabled = true;
					muiReadAlarmHistory.Visibility = Visibility.Visible;

					// Each check tests the FirmwareModelID reported by the connection. A model
					// that appears in several lists, such as NorrotoD3, gets every matching entry.
					if (_calibrationHistorySupportedModels.Contains(_controller.Connection.FirmwareModelID))
					{
						MenuItem muiReadCalibrationHistory = (MenuItem)FindName("muiReadCalibrationHistory");
						muiReadCalibrationHistory.IsEnabled = true;
						muiReadCalibrationHistory.Visibility = Visibility.Visible;
					}

					if (_deliveryHistorySupportedModels.Contains(_controller.Connection.FirmwareModelID))
					{
						MenuItem muiReadDeliveryHistory = (MenuItem)FindName("muiReadDeliveryHistory");
						muiReadDeliveryHistory.IsEnabled = true;
						muiReadDeliveryHistory.Visibility = Visibility.Visible;
					}

					// Consumption is a submenu, so the parent and both its daily and weekly
					// children are made visible together; a collapsed parent would hide its
					// children.
					if (_consumptionHistorySupportedModels.Contains(_controller.Connection.FirmwareModelID))
					{
						MenuItem muiConsumptionHistory = (MenuItem)FindName("muiConsumptionHistory");
						muiConsumptionHistory.IsEnabled = true;
						muiConsumptionHistory.Visibility = Visibility.Visible;

						MenuItem muiReadDailyConsumptionHistory = (MenuItem)FindName("muiReadDailyConsumptionHistory");
						muiReadDailyConsumptionHistory.IsEnabled = true;
						muiReadDailyConsumptionHistory.Visibility = Visibility.Visible;

						MenuItem muiReadWeeklyConsumptionHistory = (MenuItem)FindName("muiReadWeeklyConsumptionHistory");
						muiReadWeeklyConsumptionHistory.IsEnabled = true;
						muiReadWeeklyConsumptionHistory.Visibility = Visibility.Visible;
					}

					if (_HDA2HistorySupportedModels.Contains(_controller.Connection.FirmwareModelID))
					{
						MenuItem muiReadHDA2History = (MenuItem)FindName("muiReadHDA2History");
						muiReadHDA2History.IsEnabled = true;
						muiReadHDA2History.Visibility = Visibility.Visible;
					}

					if (_blowdownHistorySupportedModels.Contains(_controller.Connection.FirmwareModelID))
					{
						MenuItem muiReadBlowdownHistory = (MenuItem)FindName("muiReadBlowdownHistory");
						muiReadBlowdownHistory.IsEnabled = true;
						muiReadBlowdownHistory.Visibility = Visibility.Visible;
					}

					if (_zoneCyclesHistorySupportedModels.Contains(_controller.Connection.FirmwareModelID))
					{
						MenuItem muiReadCycleHistory = (MenuItem)FindName("muiReadCycleHistory");
						muiReadCycleHistory.IsEnabled = true;
						muiReadCycleHistory.Visibility = Visibility.Visible;
					}

					((MenuItem)FindName("muiWrite")).IsEnabled = true;
					((MenuItem)FindName("muiWriteConfiguration")).IsEnabled = true;
					((MenuItem)FindName("muiUpdateConfiguration")).IsEnabled = true;

					((MenuItem)FindName("muiLiveEdit")).IsEnabled = true;
				}
			}
			else if (_controller.Connection.RunningBinaryType == teBinaryTypes.eBinaryTypeBootloader)
			{
				((MenuItem)FindName("muiController")).IsEnabled = true;
				((MenuItem)FindName("muiNewConfiguration")).IsEnabled = true;
				((MenuItem)FindName("muiUpdateController")).IsEnabled = true;
			}

			// Migration depends only on OBTEREN port detection, independent of the main controller's
			// connection state.
			if (_isOBTERENConnected)
			{
				((MenuItem)FindName("muiMigrate")).IsEnabled = true;
				((MenuItem)FindName("muiOBTERENToD4B")).IsEnabled = true;
			}
		}

		/// <summary>
		/// Only the C and H generator entry is touched here, and nothing else in this class makes
		/// it visible again.
		/// </summary>
		private void SetToolsMenu()
		{
			((MenuItem)FindName("muiGenerateCandHFiles")).Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Walks the menu depth first, setting IsEnabled to false on the given item and on every
		/// nested MenuItem. Separators and other children that are not MenuItem are skipped by the
		/// type test rather than cast.
		/// </summary>
		private void DisableAllMenuItems(MenuItem menuItem)
		{
			menuItem.IsEnabled = false;

			foreach (var item in menuItem.Items)
			{
				if (item is MenuItem subMenuItem)
				{
					DisableAllMenuItems(subMenuItem);
				}
			}
		}

		/// <summary>
		/// Does the same walk as DisableAllMenuItems but sets Visibility to Collapsed.
		/// SetControllerMenu restores Visible only on the entries it turns on.
		/// </summary>
		private void CollapseAllMenuItems(MenuItem menuItem)
		{
			menuItem.Visibility = Visibility.Collapsed;

			foreach (var item in menuItem.Items)
			{
				if (item is MenuItem subMenuItem)
				{
					CollapseAllMenuItems(subMenuItem);
				}
			}
		}

		/// <summary>
		/// Wraps FileHandler.LoadRequiredFiles so that a failure shows a message instead of ending
		/// the constructor with an exception.
		/// </summary>
		private void LoadRequiredFiles()
		{
			try
			{
				FileHandler.LoadRequiredFiles();
			}
			catch (Exception)
			{
				MessageBox.Show("Error occurred loading some of the required files", "Required files error", MessageBoxButton.OK);
			}
		}
		/// <summary>
		/// Opens a JC or OBTEREN file as a new editable configuration tab. Both branches build two
		/// item maps from the same root groups. One comes from the live configuration and is bound
		/// into the grid. The other comes from configuration.Clone() and is stored as
		/// OriginalItemMap, the baseline that Update compares against.
		/// </summary>
		private void btnOpen_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog()
				{
					Title = "Open JC file",
					Filter = $"JC files|*{FileExtensions.JC_CONFIG};*{FileExtensions.OBTEREN_CONFIG}",
				};

				// ShowDialog returns a nullable bool, so comparing with true treats both false and
				// null as no file chosen.
				if (fileDialog.ShowDialog() == true)
				{
					// The extension picks the loader: a JC file loads directly, and a OBTEREN file is
					// converted into the current configuration model.
					if (fileDialog.FileName.EndsWith(FileExtensions.JC_CONFIG))
					{
						var configuration = FileHandler.LoadJCD2File(fileDialog.FileName);
						// Each root group name seeds BuildItemMapRoot, and SelectMany joins the
						// results into one list of group and item pairs. An item that belongs to
						// several groups can appear more than once; btnUpdateConfiguration_Click
						// later condenses these by ID.
						var itemByGroupList = configuration.GroupsTree.Roots.SelectMany(root => configuration.GroupsTree.BuildItemMapRoot(new List<string>() { root.Name })).ToList();
						// Clone is called inside the lambda, once per root, so the baseline pairs
						// come from cloned configurations rather than from the one bound into the
						// grid.
						var itemByGroupListCopy = configuration.GroupsTree.Roots.SelectMany(root => configuration.Clone().GroupsTree.BuildItemMapRoot(new List<string>() { root.Name })).ToList();

						// SafeFileName holds the file name without its folder. With the JC
						// extension removed, what is left becomes the tab title.
						Border UITab = BuildTab(fileDialog.SafeFileName.Replace(FileExtensions.JC_CONFIG, string.Empty));
						Grid grdConfiguration = DynamicUIElements.BuildTabContentConfiguration(_controller, configuration, itemByGroupList);
						// Tab.BuildTab receives a callback that fills in the tab's properties. The
						// Supports flags decide which File entries SetFileMenu enables while this
						// tab is selected.
						Tab tab = Tab.BuildTab(props =>
						{
							props.Content = grdConfiguration;
							props.OriginalItemMap = itemByGroupListCopy;
							props.FileExtension = FileExtensions.JC_CONFIG;
							props.FilePath = fileDialog.FileName;
							props.SupportsSave = true;
							props.SupportsSaveAs = true;
							props.SupportsCompare = true;
							// Returns true to keep the tab open. Yes saves to FilePath and then
							// closes, No closes without saving, and Cancel keeps the tab. An
							// exception from the save is not caught here; it reaches the catch in
							// btnCloseTab_Click, and the tab stays open.
							props.OnConfigurationTabClose = () =>
							{
								var saveAnswer = MessageBox.Show("Any unsaved changes will be lost. Would you like to save your changes?", "Close Confirmation", MessageBoxButton.YesNoCancel);
								if (saveAnswer == MessageBoxResult.Yes)
								{
									ConfigurationFileSave();
								}

								return saveAnswer == MessageBoxResult.Cancel;
							};
						});

						// AddTab registers the header and content pair, and SelectTab makes it
						// current, so later handlers that read SelectedTab act on this new tab.
						_tabManager.AddTab(UITab, tab);
						_tabManager.SelectTab(UITab);
					}
					else if (fileDialog.FileName.EndsWith(FileExtensions.OBTEREN_CONFIG))
					{
						// The OBTEREN file is converted into a configuration of the current model
						// type. Its product name and item map version go into the tab title below.
						var configuration = FileHandler.LoadAndConvertOBTERENFile(fileDialog.FileName);
						var itemByGroupList = configuration.GroupsTree.Roots.SelectMany(root => configuration.GroupsTree.BuildItemMapRoot(new List<string>() { root.Name })).ToList();
						var itemByGroupListCopy = configuration.GroupsTree.Roots.SelectMany(root => configuration.Clone().GroupsTree.BuildItemMapRoot(new List<string>() { root.Name })).ToList();

						// Only the JC extension is stripped from the name here, so a OBTEREN file name
						// keeps its own extension in the tab title.
						Border UITab = BuildTab($"{fileDialog.SafeFileName.Replace(FileExtensions.JC_CONFIG, string.Empty)} as {configuration.ProductName}.{configuration.ItemMapVersion}");
						Grid grdConfiguration = DynamicUIElements.BuildTabContentConfiguration(_controller, configuration, itemByGroupList);
						Tab tab = Tab.BuildTab(props =>
						{
							props.Content = grdConfiguration;
							props.OriginalItemMap = itemByGroupListCopy;
							// A converted OBTEREN file is marked as a JC configuration, but
							// SupportsSave is left false. It can only be written with Save As, so
							// the original OBTEREN file is never overwritten.
							props.FileExtension = FileExtensions.JC_CONFIG;
							props.FilePath = fileDialog.FileName;
							props.SupportsSaveAs = true;
							props.SupportsCompare = true;
							// Yes goes through Save As, because FilePath still names the OBTEREN
							// source file and SupportsSave is false for this tab.
							props.OnConfigurationTabClose = () =>
							{
								var saveAnswer = MessageBox.Show("Any unsaved changes will be lost. Would you like to save your changes?", "Close Confirmation", MessageBoxButton.YesNoCancel);
								if (saveAnswer == MessageBoxResult.Yes)
								{
									ConfigurationFileSaveAs();
								}

								return saveAnswer == MessageBoxResult.Cancel;
							};
						});

						_tabManager.AddTab(UITab, tab);
						_tabManager.SelectTab(UITab);
					}
				}
			}
			catch (Exception)
			{
				// One catch covers loading, conversion and building the tab. The tab is added only
				// after all of these succeed, so a failure adds nothing.
				MessageBox.Show("An error occurred opening the file", "File Error", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Handles the Save entry. That entry is enabled only for a selected tab with SupportsSave,
		/// and only tabs opened from a JC file set that flag.
		/// </summary>
		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ConfigurationFileSave();
			}
			catch (Exception)
			{
				MessageBox.Show("Error occurred saving content", "Save error", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Gets a DataGrid from the selected tab's content through FindVisualChild and saves its
		/// DataContext to the tab's FilePath when that context is a Configuration. If the context
		/// is something else, nothing is written and no message is shown. A tab whose extension is
		/// not JC gets a message instead.
		/// </summary>
		private void ConfigurationFileSave()
		{
			if (_tabManager.SelectedTab.Value.FileExtension == FileExtensions.JC_CONFIG)
			{
				DataGrid dataGrid = FindVisualChild<DataGrid>(_tabManager.SelectedTab.Value.Content);

				if (dataGrid.DataContext is Configuration configuration)
				{
					FileHandler.Save(configuration, _tabManager.SelectedTab.Value.FilePath);
				}
			}
			else
			{
				MessageBox.Show("Unable to save content", "Informational", MessageBoxButton.OK);
			}
		}

		private void btnSaveAs_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ConfigurationFileSaveAs();
			}
			catch (Exception)
			{
				MessageBox.Show("Error occurred saving content to file", "Save error", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Uses the same grid lookup as ConfigurationFileSave but asks the user for a new path. The
		/// tab's FilePath is not updated afterwards, so a later Save still writes to the path the
		/// tab was opened with.
		/// </summary>
		private void ConfigurationFileSaveAs()
		{
			if (_tabManager.SelectedTab.Value.FileExtension == FileExtensions.JC_CONFIG)
			{
				DataGrid dataGrid = FindVisualChild<DataGrid>(_tabManager.SelectedTab.Value.Content);
				Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog
				{
					Filter = $"DravaZa |*{FileExtensions.JC_CONFIG}",
					DefaultExt = FileExtensions.JC_CONFIG
				};

				// Cancelling the dialog writes nothing. The close prompts that call this method
				// still return false afterwards, so their tab closes anyway.
				if (dialog.ShowDialog() == true)
				{
					if (dataGrid.DataContext is Configuration configuration)
					{
						FileHandler.SaveAs(configuration, dialog.FileName);
					}
				}
			}
			else
			{
				MessageBox.Show("Unable to save content to file", "Save error", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Export depends on the XLSX extension, which only history tabs set. The grid's
		/// ItemsSource is tested against each history list type in turn, and the first match
		/// chooses the FileHandler.SaveAs overload. A type that matches none of them writes
		/// nothing.
		/// </summary>
		private void btnExportToExcel_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (_tabManager.SelectedTab.Value.FileExtension == FileExtensions.XLSX)
				{
					DataGrid dataGrid = FindVisualChild<DataGrid>(_tabManager.SelectedTab.Value.Content);
					Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog
					{
						Filter = $"Excel Workbook |*{FileExtensions.XLSX}",
						DefaultExt = FileExtensions.XLSX
					};

					if (dialog.ShowDialog() == true)
					{
						// ItemsSource is the date-sorted List built by the tab builders. Their
						// ToList call is what makes these List type tests match, and it also means
						// exported rows come out newest first, as on screen.
						if (dataGrid.ItemsSource is List<AlarmHistory> alarmHistories)
						{
							FileHandler.SaveAs(alarmHistories, dialog.FileName);
						}
						else if (dataGrid.ItemsSource is List<BlowdownHistory> blowdownHistories)
						{
							FileHandler.SaveAs(blowdownHistories, dialog.FileName);
						}
						else if (dataGrid.ItemsSource is List<CalibrationHistory> calibrationHistories)
						{
							FileHandler.SaveAs(calibrationHistories, dialog.FileName);
						}
						else if (dataGrid.ItemsSource is List<DailyConsumptionHistory> consumptionHistories)
						{
							FileHandler.SaveAs(consumptionHistories, dialog.FileName);
						}
						else if (dataGrid.ItemsSource is List<WeeklyConsumptionHistory> weeklyConsumptionHistories)
						{
							FileHandler.SaveAs(weeklyConsumptionHistories, dialog.FileName);
						}
						else if (dataGrid.ItemsSource is List<CycleHistory> cycleHistories)
						{
							FileHandler.SaveAs(cycleHistories, dialog.FileName);
						}
						else if (dataGrid.ItemsSource is List<DeliveryHistory> deliveryHistories)
						{
							FileHandler.SaveAs(deliveryHistories, dialog.FileName);
						}
						else if (dataGrid.ItemsSource is List<HDA2TestHistory> HDA2Histories)
						{
							FileHandler.SaveAs(HDA2Histories, dialog.FileName);
						}
					}
				}
				else
				{
					MessageBox.Show("Unable to export content to excel", "Export error", MessageBoxButton.OK);
				}
			}
			catch (Exception)
			{
				MessageBox.Show("Error occurred exporting content to excel", "Export error", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Compares the selected configuration tab with a JC file chosen by the user and opens the
		/// differences in a new tab. The live configuration's group tree runs Compare against the
		/// file's tree, with both configurations passed along, and BuildTabContentDiff renders the
		/// resulting list.
		/// </summary>
		private void btnCompare_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog()
				{
					Title = "Open JC file",
					Filter = $"JC files|*{FileExtensions.JC_CONFIG}",
				};

				if (fileDialog.ShowDialog() == true)
				{
					var fileConfiguration = FileHandler.LoadJCD2File(fileDialog.FileName);

					DataGrid dataGrid = FindVisualChild<DataGrid>(_tabManager.SelectedTab.Value.Content);

					if (dataGrid.DataContext is Configuration configuration)
					{
						var differences = configuration.GroupsTree.Compare(fileConfiguration.GroupsTree, configuration, fileConfiguration);
						// The current tab is always labelled with the fixed text Tab, both in the
						// header and in the left column title. For example, a file named base plus
						// the JC extension gives the header "Tab VS. base".
						var tabName = "Tab";
						var fileName = fileDialog.SafeFileName.Replace(FileExtensions.JC_CONFIG, string.Empty);

						Border UITab = BuildTab($"{tabName} VS. {fileName}");
						Grid grdConfiguration = BuildTabContentDiff(differences, $"{tabName} (Original)", $"{fileName} (File)");
						// This tab sets only Content. It has no Supports flags and no close
						// callback, so it closes without a prompt, and Save, Save As, Export and
						// Compare stay disabled while it is selected.
						Tab tab = Tab.BuildTab(props =>
						{
							props.Content = grdConfiguration;
						});

						_tabManager.AddTab(UITab, tab);
						_tabManager.SelectTab(UITab);
					}
				}
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred opening the file", "File Error", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Picks the template configuration for the connected firmware model and item map version,
		/// then lets the controller fill a clone of it from the device. The result opens as an
		/// unsaved JC tab that offers Save As only. When the connection is invalid, the method
		/// returns without a tab or a message.
		/// </summary>
		private async Task ReadConfiguration(ProgressReporter progressReporter = null)
		{
			if (_controller.Connection.IsValid)
			{
				// The read receives a Clone() of the stored template, not the entry in
				// ConfigurationsByModelID itself. Later reads and Update conversions draw on that
				// same stored entry.
				var chosenConfiguration = FileHandler.ConfigurationsByModelID.GetValue(_controller.Connection.FirmwareModelID)
																				.ConfigurationsByItemMapVersion.GetValue(_controller.Connection.ItemMapVersion).Clone();
				// The tab shows the configuration returned by ReadConfiguration, not
				// chosenConfiguration.
				var configuration = await _controller.ReadConfiguration(chosenConfiguration, progressReporter);
				var itemByGroupList = configuration.GroupsTree.Roots.SelectMany(root => configuration.GroupsTree.BuildItemMapRoot(new List<string>() { root.Name })).ToList();
				var itemByGroupListCopy = configuration.GroupsTree.Roots.SelectMany(root => configuration.Clone().GroupsTree.BuildItemMapRoot(new List<string>() { root.Name })).ToList();

				Border UITab = BuildTab($"{configuration.ProductName}.{configuration.ItemMapVersion} configuration");
				Grid grdConfiguration = DynamicUIElements.BuildTabContentConfiguration(_controller, configuration, itemByGroupList);
				Tab tab = Tab.BuildTab(props =>
				{
					props.Content = grdConfiguration;
					props.OriginalItemMap = itemByGroupListCopy;
					props.FileExtension = FileExtensions.JC_CONFIG;
					props.SupportsSaveAs = true;
					props.SupportsCompare = true;
					// Tabs read from the device have no FilePath, so saving from the close prompt
					// always goes through Save As.
					props.OnConfigurationTabClose = () =>
					{
						var saveAnswer = MessageBox.Show("Any unsaved changes will be lost. Would you like to save your changes?", "Close Confirmation", MessageBoxButton.YesNoCancel);
						if (saveAnswer == MessageBoxResult.Yes)
						{
							ConfigurationFileSaveAs();
						}

						return saveAnswer == MessageBoxResult.Cancel;
					};
				});

				_tabManager.AddTab(UITab, tab);
				_tabManager.SelectTab(UITab);
			}
		}

		/// <summary>
		/// The reporter's callback writes each report's message to the status label and its
		/// progress to the bar. Complete runs in finally, on success and after either caught error.
		/// SemaphoreAcquisitionException is caught before the general Exception, so a busy
		/// controller gets its own message.
		/// </summary>
		private async void btnReadConfiguration_Click(object sender, RoutedEventArgs e)
		{
			ProgressReporter progressReporter = new ProgressReporter(100, pgbProgressBar.Dispatcher, (report) =>
			{
				lblProgressBar.Content = report.Message;
				pgbProgressBar.Value = report.Progress;
			});

			try
			{
				await ReadConfiguration(progressReporter);
			}
			catch (SemaphoreAcquisitionException)
			{
				MessageBox.Show("Another read/write task is currently in progress");
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred reading in the controller's configuration", "Configuration Error", MessageBoxButton.OK);
			}
			finally
			{
				progressReporter.Complete();
			}
		}

		/// <summary>
		/// Writes the whole configuration of the selected tab, after checking that the connected
		/// firmware model matches the configuration's model. The configuration's ModelID is
		/// converted by parsing its ToString name into ModelID; a name with no matching member
		/// makes Enum.Parse throw, which lands in the general catch.
		/// </summary>
		private async void btnWriteConfiguration_Click(object sender, RoutedEventArgs e)
		{
			ProgressReporter progressReporter = new ProgressReporter(100, pgbProgressBar.Dispatcher, (report) =>
			{
				lblProgressBar.Content = report.Message;
				pgbProgressBar.Value = report.Progress;
			});

			// Declared outside the try so that finally can show the write errors. It stays empty
			// unless WriteConfiguration actually returned.
			List<string> errorMessages = new List<string>();

			try
			{
				DataGrid dataGrid = FindVisualChild<DataGrid>(_tabManager.SelectedTab.Value.Content);

				if (dataGrid.DataContext is Configuration configuration)
				{
					var configurationModelID = Enum.Parse<ModelID>(configuration.ModelID.ToString());
					var deviceModelIDMatchesConfigurationModelID = _controller.Connection.FirmwareModelID == configurationModelID;

					if (deviceModelIDMatchesConfigurationModelID)
					{
						// WriteConfiguration returns a list of error messages. An empty list means
						// success; a non-empty list is shown by finally after the progress bar
						// completes.
						errorMessages = await _controller.WriteConfiguration(configuration, progressReporter);

						if (errorMessages.Count == 0)
						{
							MessageBox.Show("Configuration written successfully", "Informational", MessageBoxButton.OK);
						}

						// The baseline is refreshed after every write that returns, even one that
						// reported errors, so a later Update sends only items edited after this
						// point.
						_tabManager.SelectedTab.Value.OriginalItemMap = configuration.GroupsTree.Roots.SelectMany(root => configuration.Clone().GroupsTree.BuildItemMapRoot(new List<string>() { root.Name })).ToList();
					}
					else
					{
						MessageBox.Show($"The connected controller is a {_controller.Connection.FirmwareModelID.GetDescription()}, unable to write configuration of type {configurationModelID.GetDescription()}", "Incompatible Model Error", MessageBoxButton.OK);
					}
				}
			}
			catch (SemaphoreAcquisitionException)
			{
				MessageBox.Show("Another read/write task is currently in progress");
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred writing the configuration to the controller", "Configuration Error", MessageBoxButton.OK);
			}
			finally
			{
				progressReporter.Complete();

				if (errorMessages.Count > 0)
				{
					MessageBox.Show(string.Join("\n", errorMessages), "Writing Errors", MessageBoxButton.OK);
				}
			}
		}

		/// <summary>
		/// Writes only the items that differ from the tab's OriginalItemMap. When the device's item
		/// map version differs from the tab's, the tab configuration is first converted onto a
		/// fresh template for the device's version. All the filtering below then runs against that
		/// converted configuration.
		/// </summary>
		private async void btnUpdateConfiguration_Click(object sender, RoutedEventArgs e)
		{
			ProgressReporter progressReporter = new ProgressReporter(100, pgbProgressBar.Dispatcher, (report) =>
			{
				lblProgressBar.Content = report.Message;
				pgbProgressBar.Value = report.Progress;
			});

			List<string> errorMessages = new List<string>();

			try
			{
				DataGrid dataGrid = FindVisualChild<DataGrid>(_tabManager.SelectedTab.Value.Content);

				if (dataGrid.DataContext is Configuration configuration)
				{
					var configurationModelID = Enum.Parse<ModelID>(configuration.ModelID.ToString());
					var deviceModelIDMatchesConfigurationModelID = _controller.Connection.FirmwareModelID == configurationModelID;

					if (deviceModelIDMatchesConfigurationModelID)
					{
						var chosenConfiguration = configuration;
						if (_controller.Connection.ItemMapVersion != configuration.ItemMapVersion)
						{
							var newConfiguration = FileHandler.ConfigurationsByModelID.GetValue(_controller.Connection.FirmwareModelID).ConfigurationsByItemMapVersion.GetValue(_controller.Connection.ItemMapVersion).Clone();
							chosenConfiguration = configuration.ConvertVersion(newConfiguration);
						}

						var itemByGroupList = chosenConfiguration.GroupsTree.Roots.SelectMany(root => chosenConfiguration.GroupsTree.BuildItemMapRoot(new List<string>() { root.Name })).ToList();
						// For each group and item pair, this keeps what GetItemsToDisable returns
						// only when the pair's own item belongs to exactly one group; the Where
						// test ignores its element and checks only that pair. The Value of each
						// kept entry is used as an item ID in the filter below.
						var fullyDisabledItemIDs = itemByGroupList.SelectMany(itemByGroup => _controller.GetItemsToDisable(itemByGroup, chosenConfiguration).Where(_ => chosenConfiguration.GroupsTree.GetGroups(itemByGroup.Value).Count == 1)).Select(item => item.Value).ToList();
						// Pairs are grouped by item ID and the first pair in each group is kept,
						// so an item listed under several groups is written once. For example, two
						// pairs for ID 12 collapse into the first one.
						var condensedItems = itemByGroupList.GroupBy(itemByGroup => itemByGroup.Value.ID).Select(itemByGroupGrouped => itemByGroupGrouped.First()).ToList();
						// Drops items whose ID is in the disabled set, and items flagged
						// ReadOnlyPC.
						var writeableItems = condensedItems.Where(item => !fullyDisabledItemIDs.Contains(item.Value.ID)).Where(item => !item.Value.SecurityFlags.ReadOnlyPC).ToList();
						// An item is written unless the baseline holds an entry with the same ID
						// whose ActualValue matches element by element. For example, baseline
						// ["5","1"] against current ["5","1"] is skipped, while current ["5","2"]
						// is written.
						var itemsToWrite = writeableItems.Where(item => !_tabManager.SelectedTab.Value.OriginalItemMap.Any(originalItem => originalItem.Value.ID == item.Value.ID && originalItem.Value.ActualValue.SequenceEqual(item.Value.ActualValue))).ToList();
						
						if (itemsToWrite.Count > 0)
						{
							errorMessages = await _controller.WritePartialConfiguration(itemsToWrite, chosenConfiguration, progressReporter);

							if (errorMessages.Count == 0)
							{
								MessageBox.Show("Configuration written successfully", "Informational", MessageBoxButton.OK);
							}

							// The new baseline is built from configuration, the tab's own object,
							// not from chosenConfiguration. After a version conversion, the tab
							// therefore keeps showing and comparing its own version's items.
							_tabManager.SelectedTab.Value.OriginalItemMap = configuration.GroupsTree.Roots.SelectMany(root => configuration.Clone().GroupsTree.BuildItemMapRoot(new List<string>() { root.Name })).ToList();
						}
						else
						{
							// Reached when every candidate either matched the baseline or was
							// filtered out. Nothing is sent to the controller.
							MessageBox.Show("No item changes detected, no configuration items were written", "Informational", MessageBoxButton.OK);
						}
					}
					else
					{
						MessageBox.Show($"The connected controller is a {_controller.Connection.FirmwareModelID.GetDescription()}, unable to write configuration of type {configurationModelID.GetDescription()}", "Incompatible Model Error", MessageBoxButton.OK);
					}
				}
			}
			catch (SemaphoreAcquisitionException)
			{
				MessageBox.Show("Another read/write task is currently in progress");
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred writing the configuration to the controller", "Configuration Error", MessageBoxButton.OK);
			}
			finally
			{
				progressReporter.Complete();

				if (errorMessages.Count > 0)
				{
					MessageBox.Show(string.Join("\n", errorMessages), "Writing Errors", MessageBoxButton.OK);
				}
			}
		}

		/// <summary>
		/// Lets the user choose a template in ConfigurationSelectForm, clones it, and resets each
		/// item's ActualValue to its Default before opening it as an unsaved tab. The baseline is
		/// built before the reset, from a further clone, so it holds the template's values, and
		/// Update on this tab compares against those.
		/// </summary>
		private void btnNewConfiguration_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ConfigurationSelectForm configurationSelectForm = new ConfigurationSelectForm { Owner = this };
				configurationSelectForm.ShowDialog();

				if (configurationSelectForm.OKClicked)
				{
					var configuration = configurationSelectForm.Configuration.Clone();

					var itemByGroupList = configuration.GroupsTree.Roots.SelectMany(root => configuration.GroupsTree.BuildItemMapRoot(new List<string>() { root.Name })).ToList();
					var itemByGroupListCopy = configuration.GroupsTree.Roots.SelectMany(root => configuration.Clone().GroupsTree.BuildItemMapRoot(new List<string>() { root.Name })).ToList();

					// The reset follows three rules for each pair. A STRING item sets only element
					// 0. An item in more than one group sets only the element at this group's
					// Index. Any other item sets every element up to Count; for example, Count 3
					// fills elements 0, 1 and 2.
					foreach (var kv in itemByGroupList)
					{
						var group = kv.Key;
						var item = kv.Value;

						if (item.ValueType == "STRING")
						{
							item.ActualValue[0] = new string(item.Default);
						}
						else if (group.GetGroups(item.ID).Count > 1)
						{
							// An item in several groups has one pair per group in the list, so
							// each of those pairs resets the slot for its own group.
							item.ActualValue[group.Index] = new string(item.Default);
						}
						else
						{
							for (int i = 0; i < item.Count; i++)
							{
								item.ActualValue[i] = new string(item.Default);
							}
						}
					}

					Border UITab = BuildTab($"{configuration.ProductName}.{configuration.ItemMapVersion} configuration");
					Grid grdConfiguration = DynamicUIElements.BuildTabContentConfiguration(_controller, configuration, itemByGroupList);
					Tab tab = Tab.BuildTab(props =>
					{
						props.Content = grdConfiguration;
						props.OriginalItemMap = itemByGroupListCopy;
						props.FileExtension = FileExtensions.JC_CONFIG;
						props.SupportsSaveAs = true;
						props.SupportsCompare = true;
						props.OnConfigurationTabClose = () =>
						{
							var saveAnswer = MessageBox.Show("Any unsaved changes will be lost. Would you like to save your changes?", "Close Confirmation", MessageBoxButton.YesNoCancel);
							if (saveAnswer == MessageBoxResult.Yes)
							{
								ConfigurationFileSaveAs();
							}

							return saveAnswer == MessageBoxResult.Cancel;
						};
					});

					_tabManager.AddTab(UITab, tab);
					_tabManager.SelectTab(UITab);
				}
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred creating a new configuration", "Configuration Error", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Follows the same progress and error pattern as btnReadConfiguration_Click. No template
		/// is needed for this read. Like the other history handlers, it relies on SetControllerMenu
		/// for gating and does not check IsValid itself.
		/// </summary>
		private async void btnReadAlarmHistory_Click(object sender, RoutedEventArgs e)
		{
			ProgressReporter progressReporter = new ProgressReporter(100, pgbProgressBar.Dispatcher, (report) =>
			{
				lblProgressBar.Content = report.Message;
				pgbProgressBar.Value = report.Progress;
			});

			try
			{
				var alarmHistories = await _controller.ReadAlarmHistory(progressReporter);

				Border UITab = BuildTab("Alarm History");
				Grid grdConfiguration = BuildTabContentAlarmHistory(alarmHistories);
				Tab tab = Tab.BuildTab(props =>
				{
					props.Content = grdConfiguration;
					// The XLSX extension together with SupportsExportToExcel is what lets
					// btnExportToExcel_Click accept this tab. No close callback is set, so it
					// closes without a prompt.
					props.FileExtension = FileExtensions.XLSX;
					props.SupportsExportToExcel = true;
				});

				_tabManager.AddTab(UITab, tab);
				_tabManager.SelectTab(UITab);
			}
			catch (SemaphoreAcquisitionException)
			{
				MessageBox.Show("Another read/write task is currently in progress");
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred reading alarm histories", "Alarm Histories Error", MessageBoxButton.OK);
			}
			finally
			{
				progressReporter.Complete();
			}
		}

		/// <summary>
		/// Unlike the alarm read, this one is given a cloned template for the connected model and
		/// item map version, found by the same lookup as in ReadConfiguration.
		/// </summary>
		private async void btnReadCalibrationHistory_Click(object sender, RoutedEventArgs e)
		{
			ProgressReporter progressReporter = new ProgressReporter(100, pgbProgressBar.Dispatcher, (report) =>
			{
				lblProgressBar.Content = report.Message;
				pgbProgressBar.Value = report.Progress;
			});

			try
			{
				var chosenConfiguration = FileHandler.ConfigurationsByModelID.GetValue(_controller.Connection.FirmwareModelID)
																				.ConfigurationsByItemMapVersion.GetValue(_controller.Connection.ItemMapVersion).Clone();
				var calibrationHistories = await _controller.ReadCalibrationHistory(chosenConfiguration, progressReporter);

				Border UITab = BuildTab("Calibration History");
				Grid grdConfiguration = BuildTabContentCalibrationHistory(calibrationHistories);
				Tab tab = Tab.BuildTab(props =>
				{
					props.Content = grdConfiguration;
					props.FileExtension = FileExtensions.XLSX;
					props.SupportsExportToExcel = true;
				});

				_tabManager.AddTab(UITab, tab);
				_tabManager.SelectTab(UITab);
			}
			catch (SemaphoreAcquisitionException)
			{
				MessageBox.Show("Another read/write task is currently in progress");
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred reading calibration histories", "Calibration Histories Error", MessageBoxButton.OK);
			}
			finally
			{
				progressReporter.Complete();
			}
		}

		/// <summary>
		/// Delivery history uses the alarm handler's pattern: a read with no template, then a tab
		/// that only supports export.
		/// </summary>
		private async void btnReadDeliveryHistory_Click(object sender, RoutedEventArgs e)
		{
			ProgressReporter progressReporter = new ProgressReporter(100, pgbProgressBar.Dispatcher, (report) =>
			{
				lblProgressBar.Content = report.Message;
				pgbProgressBar.Value = report.Progress;
			});

			try
			{
				var deliveryHistories = await _controller.ReadDeliveryHistory(progressReporter);

				Border UITab = BuildTab("Delivery History");
				Grid grdConfiguration = BuildTabContentDeliveryHistory(deliveryHistories);
				Tab tab = Tab.BuildTab(props =>
				{
					props.Content = grdConfiguration;
					props.FileExtension = FileExtensions.XLSX;
					props.SupportsExportToExcel = true;
				});

				_tabManager.AddTab(UITab, tab);
				_tabManager.SelectTab(UITab);
			}
			catch (SemaphoreAcquisitionException)
			{
				MessageBox.Show("Another read/write task is currently in progress");
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred reading delivery histories", "Delivery Histories Error", MessageBoxButton.OK);
			}
			finally
			{
				progressReporter.Complete();
			}
		}

		/// <summary>
		/// Daily consumption history follows the same pattern; its grid has the same five columns
		/// as the delivery grid.
		/// </summary>
		private async void btnReadDailyConsumptionHistory_Click(object sender, RoutedEventArgs e)
		{
			ProgressReporter progressReporter = new ProgressReporter(100, pgbProgressBar.Dispatcher, (report) =>
			{
				lblProgressBar.Content = report.Message;
				pgbProgressBar.Value = report.Progress;
			});

			try
			{
				var consumptionHistories = await _controller.ReadDailyConsumptionHistory(progressReporter);

				Border UITab = BuildTab("Daily Consumption History");
				Grid grdConfiguration = BuildTabContentDailyConsumptionHistory(consumptionHistories);
				Tab tab = Tab.BuildTab(props =>
				{
					props.Content = grdConfiguration;
					props.FileExtension = FileExtensions.XLSX;
					props.SupportsExportToExcel = true;
				});

				_tabManager.AddTab(UITab, tab);
				_tabManager.SelectTab(UITab);
			}
			catch (SemaphoreAcquisitionException)
			{
				MessageBox.Show("Another read/write task is currently in progress");
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred reading daily consumption histories", "Daily Consumption Histories Error", MessageBoxButton.OK);
			}
			finally
			{
				progressReporter.Complete();
			}
		}

		/// <summary>
		/// Weekly consumption history follows the same pattern, with its own list type so that
		/// export picks the weekly overload.
		/// </summary>
		private async void btnReadWeeklyConsumptionHistory_Click(object sender, RoutedEventArgs e)
		{
			ProgressReporter progressReporter = new ProgressReporter(100, pgbProgressBar.Dispatcher, (report) =>
			{
				lblProgressBar.Content = report.Message;
				pgbProgressBar.Value = report.Progress;
			});

			try
			{
				var consumptionHistories = await _controller.ReadWeeklyConsumptionHistory(progressReporter);

				Border UITab = BuildTab("Weekly Consumption History");
				Grid grdConfiguration = BuildTabContentWeeklyConsumptionHistory(consumptionHistories);
				Tab tab = Tab.BuildTab(props =>
				{
					props.Content = grdConfiguration;
					props.FileExtension = FileExtensions.XLSX;
					props.SupportsExportToExcel = true;
				});

				_tabManager.AddTab(UITab, tab);
				_tabManager.SelectTab(UITab);
			}
			catch (SemaphoreAcquisitionException)
			{
				MessageBox.Show("Another read/write task is currently in progress");
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred reading weekly consumption histories", "Weekly Consumption Histories Error", MessageBoxButton.OK);
			}
			finally
			{
				progressReporter.Complete();
			}
		}

		/// <summary>
		/// HD-A2 history follows the same pattern. Its tab nests a grid of channel results inside
		/// each row.
		/// </summary>
		private async void btnReadHDA2History_Click(object sender, RoutedEventArgs e)
		{
			ProgressReporter progressReporter = new ProgressReporter(100, pgbProgressBar.Dispatcher, (report) =>
			{
				lblProgressBar.Content = report.Message;
				pgbProgressBar.Value = report.Progress;
			});

			try
			{
				var HDA2Histories = await _controller.ReadHDA2TestHistory(progressReporter);

				Border UITab = BuildTab("HD-A2 Test History");
				Grid grdConfiguration = BuildTabContentHDA2TestHistory(HDA2Histories);
				Tab tab = Tab.BuildTab(props =>
				{
					props.Content = grdConfiguration;
					props.FileExtension = FileExtensions.XLSX;
					props.SupportsExportToExcel = true;
				});

				_tabManager.AddTab(UITab, tab);
				_tabManager.SelectTab(UITab);
			}
			catch (SemaphoreAcquisitionException)
			{
				MessageBox.Show("Another read/write task is currently in progress");
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred reading HD-A2 test histories", "HD-A2 Test Histories Error", MessageBoxButton.OK);
			}
			finally
			{
				progressReporter.Complete();
			}
		}

		/// <summary>
		/// Blowdown history follows the same pattern with a read that needs no template.
		/// </summary>
		private async void btnReadBlowdownHistory_Click(object sender, RoutedEventArgs e)
		{
			ProgressReporter progressReporter = new ProgressReporter(100, pgbProgressBar.Dispatcher, (report) =>
			{
				lblProgressBar.Content = report.Message;
				pgbProgressBar.Value = report.Progress;
			});

			try
			{
				var blowdownHistories = await _controller.ReadBlowdownHistory(progressReporter);

				Border UITab = BuildTab("Blowdown History");
				Grid grdConfiguration = BuildTabContentBlowdownHistory(blowdownHistories);
				Tab tab = Tab.BuildTab(props =>
				{
					props.Content = grdConfiguration;
					props.FileExtension = FileExtensions.XLSX;
					props.SupportsExportToExcel = true;
				});

				_tabManager.AddTab(UITab, tab);
				_tabManager.SelectTab(UITab);
			}
			catch (SemaphoreAcquisitionException)
			{
				MessageBox.Show("Another read/write task is currently in progress");
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred reading blowdown histories", "Blowdown Histories Error", MessageBoxButton.OK);
			}
			finally
			{
				progressReporter.Complete();
			}
		}

		/// <summary>
		/// Like calibration history, the cycle read is given a cloned template for the connected
		/// model and item map version.
		/// </summary>
		private async void btnReadCycleHistory_Click(object sender, RoutedEventArgs e)
		{
			ProgressReporter progressReporter = new ProgressReporter(100, pgbProgressBar.Dispatcher, (report) =>
			{
				lblProgressBar.Content = report.Message;
				pgbProgressBar.Value = report.Progress;
			});

			try
			{
				var chosenConfiguration = FileHandler.ConfigurationsByModelID.GetValue(_controller.Connection.FirmwareModelID)
																				.ConfigurationsByItemMapVersion.GetValue(_controller.Connection.ItemMapVersion).Clone();
				var cycleHistories = await _controller.ReadCycleHistory(chosenConfiguration, progressReporter);

				Border UITab = BuildTab("Cycle History");
				Grid grdConfiguration = BuildTabContentCycleHistory(cycleHistories);
				Tab tab = Tab.BuildTab(props =>
				{
					props.Content = grdConfiguration;
					props.FileExtension = FileExtensions.XLSX;
					props.SupportsExportToExcel = true;
				});

				_tabManager.AddTab(UITab, tab);
				_tabManager.SelectTab(UITab);
			}
			catch (SemaphoreAcquisitionException)
			{
				MessageBox.Show("Another read/write task is currently in progress");
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred reading cycle histories", "Cycle Histories Error", MessageBoxButton.OK);
			}
			finally
			{
				progressReporter.Complete();
			}
		}

		/// <summary>
		/// Reconnects without the true flag that the USB callbacks pass, then reports success only
		/// if the connection became valid. An invalid result is turned into an exception, so it
		/// reaches the same error message as a failed call. Neither the menus nor
		/// _isOBTERENConnected are refreshed here.
		/// </summary>
		private async void btnManualReconnect_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				await _controller.Connection.ReconnectToPortsAsync();
				await _controller.Connection.ReconnectAsync();

				if (_controller.Connection.IsValid)
				{
					MessageBox.Show("Reconnect Success", "Informational", MessageBoxButton.OK);
				}
				else
				{
					throw new Exception("Connection to controller is invalid");
				}
			}
			catch (SemaphoreAcquisitionException)
			{
				MessageBox.Show("Another read/write task is currently in progress");
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred reconnecting to the controller", "Reconnect Error", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Reads the persistent environment from an attached OBTEREN unit over a Modbus ASCII link,
		/// converts it to a configuration of the current model type, and opens it as an unsaved tab
		/// with Save As only. The ports are scanned again here, so if that scan comes back empty,
		/// First throws into the general catch.
		/// </summary>
		private async void btnOBTERENToD4B_Click(object sender, RoutedEventArgs e)
		{
			ProgressReporter progressReporter = new ProgressReporter(100, pgbProgressBar.Dispatcher, (report) =>
			{
				lblProgressBar.Content = report.Message;
				pgbProgressBar.Value = report.Progress;
			});

			try
			{
				if (_isOBTERENConnected)
				{
					// A fresh scan without the true flag. Its first port is the one used below.
					var D4AUSBPorts = await BelbeRa.OBTERENOperations.GetSerialPortsAsync();

					// Resets the bar to 0 with a waiting message. The same reporter is then handed
					// to the environment read.
					progressReporter.Report("Initalizing migration. Please wait...", 0);

					// Only the first OBTEREN port found is used. With several units attached, the rest
					// are ignored.
					var conn = new BelbeRa.OBTERENConnection(new BelbeRa.ModbusAscii(D4AUSBPorts.First()));
					// Declared outside the inner try so that it is still in scope for the
					// conversion that follows.
					BelbeRa.OBTERENItemEnvironment environment;
					try
					{
						// The connection must be initialized before the environment is read. Both
						// calls sit inside the try, so Close also runs when initialization throws.
						await conn.InitializeAsync();

						environment = await BelbeRa.OBTERENOperations.ReadPersistentEnvironmentFromOBTEREN(conn, progressReporter);
					}
					finally
					{
						// The OBTEREN link is closed as soon as the environment is read or fails,
						// before conversion, so no error can leave the port open.
						conn.Close();
					}

					// This uses the overload that takes the environment just read; btnOpen_Click
					// passes a file path instead.
					var configuration = FileHandler.LoadAndConvertOBTERENFile(environment);
					var itemByGroupList = configuration.GroupsTree.Roots.SelectMany(root => configuration.GroupsTree.BuildItemMapRoot(new List<string>() { root.Name })).ToList();
					var itemByGroupListCopy = configuration.GroupsTree.Roots.SelectMany(root => configuration.Clone().GroupsTree.BuildItemMapRoot(new List<string>() { root.Name })).ToList();

					// The title joins the release name from the unit's item definitions with the
					// target product name and item map version.
					Border UITab = BuildTab($"OBTEREN {environment.ItemDef.ReleaseName} as {configuration.ProductName}.{configuration.ItemMapVersion}");
					Grid grdConfiguration = DynamicUIElements.BuildTabContentConfiguration(_controller, configuration, itemByGroupList);
					Tab tab = Tab.BuildTab(props =>
					{
						props.Content = grdConfiguration;
						props.OriginalItemMap = itemByGroupListCopy;
						props.FileExtension = FileExtensions.JC_CONFIG;
						props.SupportsSaveAs = true;
						props.SupportsCompare = true;
						props.OnConfigurationTabClose = () =>
						{
							var saveAnswer = MessageBox.Show("Any unsaved changes will be lost. Would you like to save your changes?", "Close Confirmation", MessageBoxButton.YesNoCancel);
							if (saveAnswer == MessageBoxResult.Yes)
							{
								ConfigurationFileSaveAs();
							}

							return saveAnswer == MessageBoxResult.Cancel;
						};
					});

					_tabManager.AddTab(UITab, tab);
					_tabManager.SelectTab(UITab);
				}
				else
				{
					MessageBox.Show("No OBTEREN connection found", "Connection Error", MessageBoxButton.OK);
				}
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred reading in the controller's configuration", "Configuration Error", MessageBoxButton.OK);
			}
			finally
			{
				progressReporter.Complete();
			}
		}

		/// <summary>
		/// Opens the LiveEdit window, owned by this one, and awaits its InitializeAsync with the
		/// shared reporter. Whether that succeeds or fails, the user is then offered a fresh
		/// configuration read, which reuses the same reporter and completes it a second time.
		/// </summary>
		private async void btnLiveEdit_Click(object sender, RoutedEventArgs e)
		{
			ProgressReporter progressReporter = new ProgressReporter(100, pgbProgressBar.Dispatcher, (report) =>
			{
				lblProgressBar.Content = report.Message;
				pgbProgressBar.Value = report.Progress;
			});

			// Declared outside the try so the catch can close a window that was already created.
			LiveEdit liveEditForm = null;

			try
			{
				liveEditForm = new LiveEdit(_controller) { Owner = this };
				await liveEditForm.InitializeAsync(progressReporter);
			}
			catch (Exception)
			{
				// The null-conditional covers a failure in the LiveEdit constructor, before the
				// variable was assigned. IsVisible limits Close to a window that actually showed.
				if (liveEditForm?.IsVisible == true)
				{
					liveEditForm.Close();
				}

				MessageBox.Show("An error occurred with live edit or device has become disconnected", "Live Edit Informational", MessageBoxButton.OK);
			}
			finally
			{
				progressReporter.Complete();
			}

			if (MessageBox.Show("Would you like to read in the configuration?", "Live Edit ", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				try
				{
					// ReadConfiguration returns silently when the connection is invalid, so
					// answering Yes can end with no tab and no message.
					await ReadConfiguration(progressReporter);
				}
				catch (SemaphoreAcquisitionException)
				{
					MessageBox.Show("Another read/write task is currently in progress");
				}
				catch (Exception)
				{
					MessageBox.Show("An error occurred reading in the controller's configuration", "Configuration Error", MessageBoxButton.OK);
				}
				finally
				{
					progressReporter.Complete();
				}
			}
		}

		private void btnAbout_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Shown modally with this window as owner, so the main window is blocked until the
				// form closes.
				About formAbout = new About { Owner = this };
				formAbout.ShowDialog();
			}
			catch (Exception)
			{
				MessageBox.Show("Error occurred showing contact us form", "Window error", MessageBoxButton.OK);
			}
		}

		private void btnPreferences_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Shown modally with this window as owner, in the same way as the About form.
				PreferencesForm formPreferences = new PreferencesForm { Owner = this };
				formPreferences.ShowDialog();
			}
			catch (Exception)
			{
				MessageBox.Show("Error occurred showing the preferences form", "Window error", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Passes the selected template as it is, without Clone, together with an empty changeTypes
		/// list and ApplicationResources.ExecutablePath. The menu entry for this handler is
		/// collapsed by SetToolsMenu.
		/// </summary>
		private void btnGenerateCAndHFiles_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ConfigurationSelectForm configurationSelectForm = new ConfigurationSelectForm { Owner = this };
				configurationSelectForm.ShowDialog();

				if (configurationSelectForm.OKClicked)
				{
					Configuration configuration = configurationSelectForm.Configuration;
					List<string> changeTypes = new List<string>();

					FileHandler.WriteItemsCAndHFiles(configuration, ApplicationResources.ExecutablePath, changeTypes);
				}
			}
			catch (Exception)
			{
				MessageBox.Show("Error occurred building the C and H files", "Items .C and .H file error", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Passes the same arguments as the C and H generator, but to WriteDataTagsFile.
		/// </summary>
		private void btnGenerateDataTagsFile_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ConfigurationSelectForm configurationSelectForm = new ConfigurationSelectForm { Owner = this };
				configurationSelectForm.ShowDialog();

				if (configurationSelectForm.OKClicked)
				{
					Configuration configuration = configurationSelectForm.Configuration;
					List<string> changeTypes = new List<string>();

					FileHandler.WriteDataTagsFile(configuration, ApplicationResources.ExecutablePath, changeTypes);
				}
			}
			catch (Exception)
			{
				MessageBox.Show("Error occurred building the data tags file", "Data tags file error", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Scrolls the enclosing ScrollViewer found by FindVisualParent instead of the grid. The
		/// new offset is the current one minus Delta / 10 using integer division, so one standard
		/// notch of 120 moves 12 units. Setting Handled keeps the grid from also processing the
		/// wheel. Only the diff grid and the HD-A2 grid attach this handler.
		/// </summary>
		private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			DataGrid dataGrid = sender as DataGrid;
			if (dataGrid != null)
			{
				ScrollViewer scrollViewer = FindVisualParent<ScrollViewer>(dataGrid);
				if (scrollViewer != null)
				{
					scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta / 10);
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Builds a read-only grid with three columns: the ID, then the old and new values.
		/// DiffDataCellTemplateSelector chooses the value cells row by row. The grid sits in a
		/// ScrollViewer that scrolls only vertically, inside a one-column star Grid that becomes
		/// the tab content.
		/// </summary>
		private Grid BuildTabContentDiff(List<Difference> differences, string oldHeader, string newHeader)
		{
			DataGrid differencesGrid = new DataGrid
			{
				ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Star),
				AutoGenerateColumns = false,
				Margin = new Thickness(10, 0, 0, 0),
				DataContext = differences,
				ItemsSource = differences,
				SelectionMode = DataGridSelectionMode.Single
			};
			// The handler passes wheel scrolling to the ScrollViewer wrapped around this grid
			// below.
			differencesGrid.PreviewMouseWheel += DataGrid_PreviewMouseWheel;

			differencesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "ID",
				Binding = new Binding(nameof(Difference.ID)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			// The "Old" and "New" strings select which side of each Difference the selector reads.
			DataGridTemplateColumn templateColumnOld = new DataGridTemplateColumn
			{
				Header = oldHeader,
				CellTemplateSelector = new DiffDataCellTemplateSelector("Old")
			};
			differencesGrid.Columns.Add(templateColumnOld);
			DataGridTemplateColumn templateColumnNew = new DataGridTemplateColumn
			{
				Header = newHeader,
				CellTemplateSelector = new DiffDataCellTemplateSelector("New")
			};
			differencesGrid.Columns.Add(templateColumnNew);

			ScrollViewer rightScrollViewer = new ScrollViewer
			{
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch,
				VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
				Content = differencesGrid
			};
			// The host Grid defines only one column, so WPF clamps column 1 to column 0.
			Grid.SetColumn(rightScrollViewer, 1);

			Grid grdConfiguration = new Grid
			{
				Margin = new Thickness(10, 0, 10, 10)
			};

			grdConfiguration.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});

			grdConfiguration.Children.Add(rightScrollViewer);
			// This sets the attached Grid.Column on the returned Grid itself. It takes effect only
			// where the tab host places it inside a Grid.
			Grid.SetColumn(grdConfiguration, 0);

			return grdConfiguration;
		}

		/// <summary>
		/// The history grids share one layout. DataContext is the list as read, ItemsSource is a
		/// new list sorted by Date with the newest first, and every column is read-only with
		/// automatic width. This grid has no wheel handler and no ScrollViewer around it.
		/// </summary>
		private Grid BuildTabContentAlarmHistory(List<AlarmHistory> alarmHistories)
		{
			DataGrid historiesGrid = new DataGrid
			{
				ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Star),
				AutoGenerateColumns = false,
				Margin = new Thickness(10, 0, 0, 0),
				DataContext = alarmHistories,
				ItemsSource = alarmHistories.OrderByDescending(history => history.Date).ToList(),
				SelectionMode = DataGridSelectionMode.Single
			};

			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Timestamp",
				Binding = new Binding(nameof(AlarmHistory.Date)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Unit Name",
				Binding = new Binding(nameof(AlarmHistory.UnitName)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			// AlarmTypeConverter shows the enum's description instead of its member name.
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Type",
				Binding = new Binding(nameof(AlarmHistory.AlarmType)) { Converter = new AlarmTypeConverter() },
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "State",
				Binding = new Binding(nameof(AlarmHistory.StateMessage)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Message",
				Binding = new Binding(nameof(AlarmHistory.Message)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Value",
				Binding = new Binding(nameof(AlarmHistory.Value)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Units",
				Binding = new Binding(nameof(AlarmHistory.Units)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});

			Grid grdConfiguration = new Grid
			{
				Margin = new Thickness(10, 0, 10, 10)
			};

			grdConfiguration.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});

			grdConfiguration.Children.Add(historiesGrid);
			Grid.SetColumn(grdConfiguration, 0);

			return grdConfiguration;
		}

		/// <summary>
		/// Same layout as the alarm grid. The Name column binds UnitName and comes before
		/// Timestamp.
		/// </summary>
		private Grid BuildTabContentCalibrationHistory(List<CalibrationHistory> calibrationHistories)
		{
			DataGrid historiesGrid = new DataGrid
			{
				ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Star),
				AutoGenerateColumns = false,
				Margin = new Thickness(10, 0, 0, 0),
				DataContext = calibrationHistories,
				ItemsSource = calibrationHistories.OrderByDescending(history => history.Date).ToList(),
				SelectionMode = DataGridSelectionMode.Single
			};

			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Name",
				Binding = new Binding(nameof(CalibrationHistory.UnitName)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Timestamp",
				Binding = new Binding(nameof(CalibrationHistory.Date)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Auto Range Message",
				Binding = new Binding(nameof(CalibrationHistory.AutoRangeMessage)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Calibration Message",
				Binding = new Binding(nameof(CalibrationHistory.CalibrationMessage)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Opacity Before",
				Binding = new Binding(nameof(CalibrationHistory.OpacityBefore)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Opacity After",
				Binding = new Binding(nameof(CalibrationHistory.OpacityAfter)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "New Source Detected",
				Binding = new Binding(nameof(CalibrationHistory.NewSourceDetected)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "New Source Step",
				Binding = new Binding(nameof(CalibrationHistory.NewSourceStep)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "New Source Gain",
				Binding = new Binding(nameof(CalibrationHistory.NewSourceGain)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Clear Stack Milliamps",
				Binding = new Binding(nameof(CalibrationHistory.ClearStackMilliamps)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Opaque Stack Milliamps",
				Binding = new Binding(nameof(CalibrationHistory.OpaqueStackMilliamps)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Fan Starts Since Last Calibration",
				Binding = new Binding(nameof(CalibrationHistory.FanStartsSinceLastCalibration)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});

			Grid grdConfiguration = new Grid
			{
				Margin = new Thickness(10, 0, 10, 10)
			};

			grdConfiguration.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});

			grdConfiguration.Children.Add(historiesGrid);
			Grid.SetColumn(grdConfiguration, 0);

			return grdConfiguration;
		}

		/// <summary>
		/// Same layout as the alarm grid, with five columns: Tank ID, Tank Name, Timestamp, Value
		/// and Units.
		/// </summary>
		private Grid BuildTabContentDeliveryHistory(List<DeliveryHistory> deliveryHistories)
		{
			DataGrid historiesGrid = new DataGrid
			{
				ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Star),
				AutoGenerateColumns = false,
				Margin = new Thickness(10, 0, 0, 0),
				DataContext = deliveryHistories,
				ItemsSource = deliveryHistories.OrderByDescending(history => history.Date).ToList(),
				SelectionMode = DataGridSelectionMode.Single
			};

			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Tank ID",
				Binding = new Binding(nameof(DeliveryHistory.TankID)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Tank Name",
				Binding = new Binding(nameof(DeliveryHistory.TankName)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Timestamp",
				Binding = new Binding(nameof(DeliveryHistory.Date)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Value",
				Binding = new Binding(nameof(DeliveryHistory.Value)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Units",
				Binding = new Binding(nameof(DeliveryHistory.Units)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});

			Grid grdConfiguration = new Grid
			{
				Margin = new Thickness(10, 0, 10, 10)
			};

			grdConfiguration.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});

			grdConfiguration.Children.Add(historiesGrid);
			Grid.SetColumn(grdConfiguration, 0);

			return grdConfiguration;
		}

		/// <summary>
		/// Same five columns as the delivery grid, bound to DailyConsumptionHistory.
		/// </summary>
		private Grid BuildTabContentDailyConsumptionHistory(List<DailyConsumptionHistory> consumptionHistories)
		{
			DataGrid historiesGrid = new DataGrid
			{
				ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Star),
				AutoGenerateColumns = false,
				Margin = new Thickness(10, 0, 0, 0),
				DataContext = consumptionHistories,
				ItemsSource = consumptionHistories.OrderByDescending(history => history.Date).ToList(),
				SelectionMode = DataGridSelectionMode.Single
			};

			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Tank ID",
				Binding = new Binding(nameof(DailyConsumptionHistory.TankID)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Tank Name",
				Binding = new Binding(nameof(DailyConsumptionHistory.TankName)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Timestamp",
				Binding = new Binding(nameof(DailyConsumptionHistory.Date)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Value",
				Binding = new Binding(nameof(DailyConsumptionHistory.Value)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Units",
				Binding = new Binding(nameof(DailyConsumptionHistory.Units)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});

			Grid grdConfiguration = new Grid
			{
				Margin = new Thickness(10, 0, 10, 10)
			};

			grdConfiguration.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});

			grdConfiguration.Children.Add(historiesGrid);
			Grid.SetColumn(grdConfiguration, 0);

			return grdConfiguration;
		}

		/// <summary>
		/// Same five columns again, bound to WeeklyConsumptionHistory, which export tells apart
		/// from the daily type.
		/// </summary>
		private Grid BuildTabContentWeeklyConsumptionHistory(List<WeeklyConsumptionHistory> consumptionHistories)
		{
			DataGrid historiesGrid = new DataGrid
			{
				ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Star),
				AutoGenerateColumns = false,
				Margin = new Thickness(10, 0, 0, 0),
				DataContext = consumptionHistories,
				ItemsSource = consumptionHistories.OrderByDescending(history => history.Date).ToList(),
				SelectionMode = DataGridSelectionMode.Single
			};

			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Tank ID",
				Binding = new Binding(nameof(WeeklyConsumptionHistory.TankID)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Tank Name",
				Binding = new Binding(nameof(WeeklyConsumptionHistory.TankName)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Timestamp",
				Binding = new Binding(nameof(WeeklyConsumptionHistory.Date)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Value",
				Binding = new Binding(nameof(WeeklyConsumptionHistory.Value)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Units",
				Binding = new Binding(nameof(WeeklyConsumptionHistory.Units)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});

			Grid grdConfiguration = new Grid
			{
				Margin = new Thickness(10, 0, 10, 10)
			};

			grdConfiguration.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});

			grdConfiguration.Children.Add(historiesGrid);
			Grid.SetColumn(grdConfiguration, 0);

			return grdConfiguration;
		}

		/// <summary>
		/// Each row shows its Date and a nested grid of its ChannelData. The outer grid gets the
		/// wheel handler and a vertical ScrollViewer, because nested grids would otherwise take the
		/// wheel scrolling.
		/// </summary>
		private Grid BuildTabContentHDA2TestHistory(List<HDA2TestHistory> HDA2TestHistories)
		{
			DataGrid historiesGrid = new DataGrid
			{
				ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Star),
				AutoGenerateColumns = false,
				Margin = new Thickness(10, 0, 0, 0),
				DataContext = HDA2TestHistories,
				ItemsSource = HDA2TestHistories.OrderByDescending(history => history.Date).ToList(),
				SelectionMode = DataGridSelectionMode.Single
			};
			historiesGrid.PreviewMouseWheel += DataGrid_PreviewMouseWheel;

			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Timestamp",
				Binding = new Binding(nameof(HDA2TestHistory.Date)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});

			// A grid built by a FrameworkElementFactory cannot have columns added through
			// SetValue, so its columns are added in the Loaded handler below.
			FrameworkElementFactory nestedDataGridFactory = new FrameworkElementFactory(typeof(DataGrid));
			nestedDataGridFactory.SetValue(DataGrid.AutoGenerateColumnsProperty, false);
			nestedDataGridFactory.SetValue(DataGrid.HeadersVisibilityProperty, DataGridHeadersVisibility.Column);
			nestedDataGridFactory.SetValue(DataGrid.CanUserAddRowsProperty, false);
			// Loaded reads the row's HDA2TestHistory from DataContext, binds ChannelData, and adds
			// the four columns. The Unloaded handler clears them, so a grid that loads again
			// starts from no columns instead of gaining a second set.
			nestedDataGridFactory.AddHandler(DataGrid.LoadedEvent, new RoutedEventHandler((sender, e) =>
			{
				DataGrid nestedDataGrid = sender as DataGrid;
				if (nestedDataGrid != null)
				{
					HDA2TestHistory eventHistory = nestedDataGrid.DataContext as HDA2TestHistory;
					if (eventHistory != null)
					{
						nestedDataGrid.ItemsSource = eventHistory.ChannelData;

						nestedDataGrid.Columns.Add(new DataGridTextColumn
						{
							Header = "ID",
							Binding = new Binding(nameof(HDA2TestHistoryChannel.ChannelID)),
							Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
							IsReadOnly = true
						});
						nestedDataGrid.Columns.Add(new DataGridTextColumn
						{
							Header = "Name",
							Binding = new Binding(nameof(HDA2TestHistoryChannel.ChannelName)),
							Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
							IsReadOnly = true
						});
						// Tank Select and Result are enums, shown by their descriptions through
						// EnumToDescriptonConverter.
						nestedDataGrid.Columns.Add(new DataGridTextColumn
						{
							Header = "Tank Select",
							Binding = new Binding(nameof(HDA2TestHistoryChannel.ChannelTankSelect)) { Converter = new EnumToDescriptonConverter() },
							Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
							IsReadOnly = true
						});
						nestedDataGrid.Columns.Add(new DataGridTextColumn
						{
							Header = "Result",
							Binding = new Binding(nameof(HDA2TestHistoryChannel.Result)) { Converter = new EnumToDescriptonConverter() },
							Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
							IsReadOnly = true
						});
					}

					nestedDataGrid.Unloaded += (s, f) =>
					{
						if (s is DataGrid dataGrid)
						{
							dataGrid.Columns.Clear();
						}
					};
				}
			}));

			var templateColumn = new DataGridTemplateColumn
			{
				Header = "Channel Data",
				CellTemplate = new DataTemplate { VisualTree = nestedDataGridFactory }
			};
			historiesGrid.Columns.Add(templateColumn);


			ScrollViewer rightScrollViewer = new ScrollViewer
			{
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch,
				VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
				Content = historiesGrid
			};
			// As in BuildTabContentDiff, column 1 is clamped to the host Grid's only column.
			Grid.SetColumn(rightScrollViewer, 1);

			Grid grdConfiguration = new Grid
			{
				Margin = new Thickness(10, 0, 10, 10)
			};

			grdConfiguration.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});

			grdConfiguration.Children.Add(rightScrollViewer);
			Grid.SetColumn(grdConfiguration, 0);

			return grdConfiguration;
		}

		/// <summary>
		/// Same layout as the alarm grid, with columns for zone, cycle result message, cycle number
		/// and cycle seconds.
		/// </summary>
		private Grid BuildTabContentCycleHistory(List<CycleHistory> cycleHistories)
		{
			DataGrid historiesGrid = new DataGrid
			{
				ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Star),
				AutoGenerateColumns = false,
				Margin = new Thickness(10, 0, 0, 0),
				DataContext = cycleHistories,
				ItemsSource = cycleHistories.OrderByDescending(history => history.Date).ToList(),
				SelectionMode = DataGridSelectionMode.Single
			};

			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Timestamp",
				Binding = new Binding(nameof(CycleHistory.Date)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Zone",
				Binding = new Binding(nameof(CycleHistory.Zone)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Cycle Result",
				Binding = new Binding(nameof(CycleHistory.CycleResultMessage)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Cycle Number",
				Binding = new Binding(nameof(CycleHistory.CycleNumber)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Cycle Time in Seconds",
				Binding = new Binding(nameof(CycleHistory.CycleSeconds)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});

			Grid grdConfiguration = new Grid
			{
				Margin = new Thickness(10, 0, 10, 10)
			};

			grdConfiguration.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});

			grdConfiguration.Children.Add(historiesGrid);
			Grid.SetColumn(grdConfiguration, 0);

			return grdConfiguration;
		}

		/// <summary>
		/// Same layout as the alarm grid, with three columns: Timestamp, ID and Blowdown Name.
		/// </summary>
		private Grid BuildTabContentBlowdownHistory(List<BlowdownHistory> blowdownHistories)
		{
			DataGrid historiesGrid = new DataGrid
			{
				ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Star),
				AutoGenerateColumns = false,
				Margin = new Thickness(10, 0, 0, 0),
				DataContext = blowdownHistories,
				ItemsSource = blowdownHistories.OrderByDescending(history => history.Date).ToList(),
				SelectionMode = DataGridSelectionMode.Single
			};

			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Timestamp",
				Binding = new Binding(nameof(BlowdownHistory.Date)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "ID",
				Binding = new Binding(nameof(BlowdownHistory.ID)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});
			historiesGrid.Columns.Add(new DataGridTextColumn
			{
				Header = "Blowdown Name",
				Binding = new Binding(nameof(BlowdownHistory.BlowdownName)),
				Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
				IsReadOnly = true
			});

			Grid grdConfiguration = new Grid
			{
				Margin = new Thickness(10, 0, 10, 10)
			};

			grdConfiguration.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star),
			});

			grdConfiguration.Children.Add(historiesGrid);
			Grid.SetColumn(grdConfiguration, 0);

			return grdConfiguration;
		}

		/// <summary>
		/// Builds the clickable tab header: a Border around a two-column Grid holding the name
		/// Label and a small close button. TabManager uses the Border as its key, and
		/// btnCloseTab_Click finds it by walking Parent links up from the button. The nesting of
		/// Border, Grid, then Label and Button must therefore stay as it is.
		/// </summary>
		private Border BuildTab(string tabName)
		{
			Border border = new Border
			{
				Background = Brushes.LightGray,
				BorderBrush = Brushes.Black,
				BorderThickness = new Thickness(1)
			};
			// The handler takes RoutedEventArgs, a base of MouseButtonEventArgs, so the method
			// group converts to the mouse event's delegate.
			border.MouseLeftButtonDown += btnTab_Click;

			Grid tabContentGrid = new Grid();
			tabContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
			tabContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

			MenuItem menuItem = new MenuItem();
			menuItem.Header = "Rename Tab";
			menuItem.Click += btnRenameTab_Click;

			ContextMenu cm = new ContextMenu();
			cm.Items.Add(menuItem);

			// The rename menu hangs on the Label, so btnRenameTab_Click reaches the Label through
			// the ContextMenu's PlacementTarget.
			Label tabContent = new Label { Content = tabName, VerticalAlignment = VerticalAlignment.Center, ContextMenu = cm };
			Grid.SetColumn(tabContent, 0);

			Button btnTabClose = new Button { Content = "X", FontSize = 8, VerticalAlignment = VerticalAlignment.Top, Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#CCA3A3"), Width = 15, Height = 15 };
			btnTabClose.Click += btnCloseTab_Click;
			Grid.SetColumn(btnTabClose, 1);

			tabContentGrid.Children.Add(tabContent);
			tabContentGrid.Children.Add(btnTabClose);

			border.Child = tabContentGrid;
			return border;
		}

		/// <summary>
		/// Selects the tab whose close button was clicked and runs its close callback, if it has
		/// one. If the closing tab is still selected, a neighbour is selected first: the next tab
		/// when it is first in TabsByUITab order, otherwise the previous one. For example, closing
		/// the third of four tabs selects the second. With only one tab, SelectedTab becomes
		/// default. The tab is then removed and the File menu rebuilt.
		/// </summary>
		private void btnCloseTab_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var btnTabClose = sender as Button;
				var parentGrid = btnTabClose.Parent as Grid;
				var parentBorder = parentGrid.Parent as Border;
				// The close handler returns true to keep the tab. Tabs without a handler, such as
				// history and diff tabs, close without a prompt. The clicked tab is selected first,
				// so its prompt runs and its save writes its own configuration.
				_tabManager.SelectTab(parentBorder);
				var cancelClose = _tabManager.SelectedTab.Value.OnConfigurationTabClose?.Invoke() ?? false;

				if (!cancelClose)
				{
					if (parentBorder.Equals(_tabManager.SelectedTab.Key))
					{
						if (_tabManager.TabsByUITab.Count > 1)
						{
							var tabs = _tabManager.TabsByUITab.ToList();
							var selectedTabIndex = tabs.IndexOf(_tabManager.SelectedTab);

							if (selectedTabIndex == 0)
							{
								var tabToSelect = tabs.ElementAt(selectedTabIndex + 1);
								_tabManager.SelectTab(tabToSelect.Key);
							}
							else
							{
								var tabToSelect = tabs.ElementAt(selectedTabIndex - 1);
								_tabManager.SelectTab(tabToSelect.Key);
							}
						}
						else
						{
							// A default KeyValuePair has a null Key and Value. SetFileMenu reads
							// Value only when TabsByUITab is not empty, so it is not read here
							// after RemoveTab.
							_tabManager.SelectedTab = default;
						}
					}

					_tabManager.RemoveTab(parentBorder);
					// The menu is rebuilt after the removal, so Save, Save As, Export and Compare
					// follow the newly selected tab.
					SetFileMenu();
				}
			}
			catch (Exception)
			{
				MessageBox.Show("Error occurred closing this tab", "Tab error", MessageBoxButton.OK);
			}
		}

		private void btnTab_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The sender is the header Border, because BuildTab attaches this handler to it.
				_tabManager.SelectTab((Border)sender);
			}
			catch (Exception)
			{
				MessageBox.Show("Error occurred switching to that tab", "Tab error", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Swaps the Label for a TextBox in the same column, filled with the current name. Pressing
		/// Enter in btnRenameTabComplete_KeyDown swaps it back. The MenuItem's Parent is the
		/// ContextMenu, and its PlacementTarget is the Label the menu opened on.
		/// </summary>
		private void btnRenameTab_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var label = (Label)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget;
				var tabContentGrid = (Grid)label.Parent;
				TextBox txtTabName = new TextBox { Text = label.Content.ToString(), VerticalAlignment = VerticalAlignment.Center };
				txtTabName.KeyDown += btnRenameTabComplete_KeyDown;
				Grid.SetColumn(txtTabName, 0);
				tabContentGrid.Children.Remove(label);
				tabContentGrid.Children.Add(txtTabName);
			}
			catch (Exception)
			{
				MessageBox.Show("Error occurred trying to rename this tab", "Tab error", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Only Enter commits; other keys leave the TextBox in place. A new Label with a new
		/// context menu is built, so the tab can be renamed again. The rename changes only the
		/// header text, since TabManager is keyed by the Border.
		/// </summary>
		private void btnRenameTabComplete_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.Key == Key.Enter)
				{
					var txtTabName = (TextBox)sender;
					var tabContentGrid = (Grid)txtTabName.Parent;
					MenuItem menuItem = new MenuItem();
					menuItem.Header = "Rename Tab";
					menuItem.Click += btnRenameTab_Click;

					ContextMenu cm = new ContextMenu();
					cm.Items.Add(menuItem);

					Label tabContent = new Label { Content = txtTabName.Text, VerticalAlignment = VerticalAlignment.Center, ContextMenu = cm };
					Grid.SetColumn(tabContent, 0);

					tabContentGrid.Children.Remove(txtTabName);
					tabContentGrid.Children.Add(tabContent);
				}
			}
			catch (Exception)
			{
				MessageBox.Show("Error occurred renaming this tab", "Tab error", MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// Disables every File entry, re-enables File and Open, then enables each remaining entry
		/// only when the selected tab has the matching Supports flag. With no tabs, only Open stays
		/// on. This method is also handed to TabManager as a callback in the constructor.
		/// </summary>
		private void SetFileMenu()
		{
			DisableAllMenuItems((MenuItem)FindName("muiFile"));
			((MenuItem)FindName("muiFile")).IsEnabled = true;
			((MenuItem)FindName("muiOpen")).IsEnabled = true;

			// The count check protects the Value reads below, since SelectedTab is default when no
			// tab exists.
			if (_tabManager.TabsByUITab.Count > 0)
			{
				if (_tabManager.SelectedTab.Value.SupportsSave)
				{
					((MenuItem)FindName("muiSave")).IsEnabled = true;
				}

				if (_tabManager.SelectedTab.Value.SupportsSaveAs)
				{
					((MenuItem)FindName("muiSaveAs")).IsEnabled = true;
				}

				if (_tabManager.SelectedTab.Value.SupportsExportToExcel)
				{
					((MenuItem)FindName("muiExportToExcel")).IsEnabled = true;
				}

				if (_tabManager.SelectedTab.Value.SupportsCompare)
				{
					((MenuItem)FindName("muiCompare")).IsEnabled = true;
				}
			}
		}

		/// <summary>
		/// Chooses the cell template for one side of a Difference; the string "Old" selects Old,
		/// and any other string selects New. Both templates are built once, in the constructor. One
		/// is a TextBlock bound through DiffConverter for a single value. The other is a headerless
		/// nested grid that lists each value when there is more than one.
		/// </summary>
		public class DiffDataCellTemplateSelector : DataTemplateSelector
		{
			private DataTemplate _textBlockTemplate;
			private DataTemplate _dataGridTemplate;
			/// <summary>
			/// Fixed at construction. It decides both which property the TextBlock binds to and
			/// which list the nested grid shows.
			/// </summary>
			private readonly string _type;

			public DiffDataCellTemplateSelector(string type)
			{
				_type = type;
				_textBlockTemplate = new DataTemplate();
				FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));

				Binding sourceBinding;

				if (_type == "Old")
				{
					sourceBinding = new Binding(nameof(Difference.Old)) { Converter = new DiffConverter() };
				}
				else
				{
					sourceBinding = new Binding(nameof(Difference.New)) { Converter = new DiffConverter() };
				}

				textBlockFactory.SetBinding(TextBlock.TextProperty, sourceBinding);
				_textBlockTemplate.VisualTree = textBlockFactory;

				_dataGridTemplate = new DataTemplate();
				FrameworkElementFactory differencesGridFactory = new FrameworkElementFactory(typeof(DataGrid));
				differencesGridFactory.SetValue(DataGrid.AutoGenerateColumnsProperty, false);
				differencesGridFactory.SetValue(DataGrid.HeadersVisibilityProperty, DataGridHeadersVisibility.None);
				differencesGridFactory.SetValue(DataGrid.CanUserAddRowsProperty, false);
				
				// Columns are added in Loaded, from the row's Difference, because the factory
				// cannot fill them. A Binding of "." shows each string itself. Unloaded clears the
				// columns so the next Loaded starts from an empty set.
				differencesGridFactory.AddHandler(DataGrid.LoadedEvent, new RoutedEventHandler((sender, e) =>
				{
					DataGrid differencesGrid = sender as DataGrid;
					if (differencesGrid != null)
					{
						Difference eventDifference = differencesGrid.DataContext as Difference;
						if (eventDifference != null)
						{
							if (_type == "Old")
							{
								differencesGrid.ItemsSource = eventDifference.Old;

								differencesGrid.Columns.Add(new DataGridTextColumn
								{
									Binding = new Binding("."),
									Width = new DataGridLength(1, DataGridLengthUnitType.Star),
									IsReadOnly = true
								});
							}
							else
							{
								differencesGrid.ItemsSource = eventDifference.New;

								differencesGrid.Columns.Add(new DataGridTextColumn
								{
									Binding = new Binding("."),
									Width = new DataGridLength(1, DataGridLengthUnitType.Star),
									IsReadOnly = true
								});
							}
						}

						differencesGrid.Unloaded += (s, f) =>
						{
							if (s is DataGrid dataGrid)
							{
								dataGrid.Columns.Clear();
							}
						};
					}
				}));

				_dataGridTemplate.VisualTree = differencesGridFactory;
			}

			/// <summary>
			/// For example, an Old list of ["3"] gets the TextBlock, while ["3","4"] gets the
			/// nested grid. An item that is not a Difference gets null, so no template from this
			/// selector applies.
			/// </summary>
			public override DataTemplate SelectTemplate(object item, DependencyObject container)
			{
				if (item is Difference difference)
				{
					if (_type == "Old")
					{
						if (difference.Old.Count() > 1)
						{
							return _dataGridTemplate;
						}
						else
						{
							return _textBlockTemplate;
						}
					}
					else
					{
						if (difference.New.Count() > 1)
						{
							return _dataGridTemplate;
						}
						else
						{
							return _textBlockTemplate;
						}
					}
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// One-way converter for the single-value diff cells. It returns the only string in a
		/// List&lt;string&gt; and null for anything else. ConvertBack is not needed, because a
		/// TextBlock's Text binding only flows from the source.
		/// </summary>
		public class DiffConverter : IValueConverter
		{
			#region IValueConverter Members
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value is List<string> values)
				{
					// Single needs exactly one element. The selector sends lists with more than
					// one value to the grid template instead of here.
					return values.Single();
				}
				else
				{
					return null;
				}
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
			#endregion IValueConverter Members
		}

		/// <summary>
		/// Turns an AlarmType into the text from GetDescription for the alarm grid's Type column.
		/// Other values become null.
		/// </summary>
		public class AlarmTypeConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value is AlarmType alarmType)
				{
					return alarmType.GetDescription();
				}
				else
				{
					return null;
				}
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Works like AlarmTypeConverter but accepts any enum. The HD-A2 channel grid uses it for
		/// its Tank Select and Result columns.
		/// </summary>
		public class EnumToDescriptonConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value is Enum enumerator)
				{
					return enumerator.GetDescription();
				}
				else
				{
					return null;
				}
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}
	}
}
