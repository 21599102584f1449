using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IPress.Models;
using IPress.Resources;
using IPress.Services;
using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Communication.BluetoothLE.TerminalIO;
using Zenmebex.Logging;
using Xamarin.Forms;

namespace IPress.ViewModels
{
    /// <summary>
    /// Shows live tool data, service status and an estimate of crimps left on the battery. It
    /// refreshes on appearing and after each completed tool operation.
    /// </summary>
    public class ToolInformationViewModel : ViewModelBase
    {
        /// <summary>
        /// The settings service.
        /// </summary>
        private readonly SettingsService settingsService;

        /// <summary>
        /// The tool service.
        /// </summary>
        private readonly ToolCommunicationService toolService;

        /// <summary>
        /// The api service.
        /// </summary>
        private readonly ApiCommunicationService apiService;

        /// <summary>
        /// Indicates if app is establishing the connection.
        /// </summary>
        private bool isConnecting;

        /// <summary>
        /// The tool type.
        /// </summary>
        private string toolType;

        /// <summary>
        /// The selected user profile.
        /// </summary>
        private string selectedUserProfile;
        
        /// <summary>
        /// The battery level.
        /// </summary>
        private BatteryLevel batteryLevel;

        /// <summary>
        /// The serial number.
        /// </summary>
        private string serialNumber;

        /// <summary>
        /// The firmware version.
        /// </summary>
        private string firmwareVersion;

        /// <summary>
        /// The last operation pressures.
        /// </summary>
        private IEnumerable<int> lastOperationPressures;

        /// <summary>
        /// The temperature pcb.
        /// </summary>
        private int temperaturePcb;

        /// <summary>
        /// The temperature pcb max.
        /// </summary>
        private int temperaturePcbMax;

        /// <summary>
        /// The total operations.
        /// </summary>
        private int totalOperations;

        /// <summary>
        /// The total faulty operations.
        /// </summary>
        private int totalFaultyOperations;

        /// <summary>
        /// The total success operations.
        /// </summary>
        private int totalSuccessOperations;

        /// <summary>
        /// The last service date.
        /// </summary>
        private DateTime lastServiceDate;

        /// <summary>
        /// The last service operations.
        /// </summary>
        private int lastServiceOperations;

        /// <summary>
        /// The service interval in operations.
        /// </summary>
        private int serviceIntervalOperations;

        /// <summary>
        /// The operations to service.
        /// </summary>
        private int operationsToService;

        /// <summary>
        /// The operations since service.
        /// </summary>
        private int operationsSinceService;

        /// <summary>
        /// The next service days.
        /// </summary>
        private int nextServiceDays;

        /// <summary>
        /// The pressure n minus 0.
        /// </summary>
        private int pressureNMinus0;

        /// <summary>
        /// The pressure n minus 1.
        /// </summary>
        private int pressureNMinus1;

        /// <summary>
        /// The pressure n minus 2.
        /// </summary>
        private int pressureNMinus2;

        /// <summary>
        /// The pressure n minus 3.
        /// </summary>
        private int pressureNMinus3;

        /// <summary>
        /// The pressure n minus 4.
        /// </summary>
        private int pressureNMinus4;

        /// <summary>
        /// The minimum pressure.
        /// </summary>
        private int minPressure;

        /// <summary>
        /// The maximum pressure.
        /// </summary>
        private int maxPressure;

        /// <summary>
        /// The date of the next service.
        /// </summary>
        private DateTime nextServiceDate;

        /// <summary>
        /// The unit of pressure values.
        /// </summary>
        private string pressureUnit;

        /// <summary>
        /// The display text for pressure unit.
        /// </summary>
        private string pressureUnitText;

        /// <summary>
        /// All batteries.
        /// </summary>
        private IEnumerable<Battery> availableBatteries;

        /// <summary>
        /// The selected battery.
        /// </summary>
        private Battery selectedBattery;

        /// <summary>
        /// The remaining operations.
        /// </summary>
        private int remainingCrimps;

        /// <summary>
        /// The maximum crimps.
        /// </summary>
        private int maxCrimps;

        /// <summary>
        /// Warning at count of crimps.
        /// </summary>
        private int crimpsWarn;

        /// <summary>
        /// Value indicating if the last service needs to be displayed.
        /// </summary>
        private bool isLastServiceVisible;

        /// <summary>
        /// Value indicating if last five pressures are visible.
        /// </summary>
        private bool isLastFivePressuresVisible;

        /// <summary>
        /// Value indicating if the next service needs to be displayed.
        /// </summary>
        private bool isServiceVisible;

        /// <summary>
        /// Value indicating if the next service by date needs to be displayed.
        /// </summary>
        private bool isServiceByDateVisible;

        /// <summary>
        /// Value indicating if the next service by operation needs to be displayed.
        /// </summary>
        private bool isServiceByOperationsVisible;

        /// <summary>
        /// Latest available firmware version.
        /// </summary>
        private string latestFirmwareVersion;

        /// <summary>
        /// The display text for latest firmware version.
        /// </summary>
        private string latestFirmwareVersionLabel;

        /// <summary>
        /// Telling view that new firmware is available.
        /// </summary>
        private bool isNewFirmwareAvailable;

        /// <summary>
        /// Hold tool information data.
        /// </summary>
        private ZenmebexToolInfo toolInfo;

        /// <summary>
        /// The history data from tool.
        /// </summary>
        private IEnumerable<ZenmebexToolOperation> historyData;

        /// <summary>
        /// Lets one refresh of the tool information run at a time.
        /// </summary>
        private readonly SemaphoreSlim refreshing = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Initializes a new instance of the <see cref="T:IPress.ViewModels.ToolInformationViewModel"/> class.
        /// </summary>
        /// <param name="settingsService">Settings service.</param>
        /// <param name="toolService">Tool service.</param>
        /// <param name="apiService">Api service.</param>
        public ToolInformationViewModel(SettingsService settingsService, ToolCommunicationService toolService, ApiCommunicationService apiService)
        {
            this.settingsService = settingsService;
            this.toolService = toolService;
            this.apiService = apiService;
            IsNewFirmwareAvailable = false;
            isConnecting = false;
            // The "-" entry is listed first and is chosen when no battery capacity has been stored
            // yet.
            AvailableBatteries = new[]
                {
                    new Battery { Title = "-", Capacity = 1.3, Voltage = 18, VoltageFullyCharged = 20.5, VoltageDepleted = 17.0 },
                    new Battery { Title = "18V / 2Ah Li-Ion", Capacity = 2, Voltage = 18, VoltageFullyCharged = 20.5, VoltageDepleted = 17.0 },
                    new Battery { Title = "18V / 3Ah Li-Ion", Capacity = 3, Voltage = 18, VoltageFullyCharged = 20.5, VoltageDepleted = 17.0 },
                    new Battery { Title = "18V / 4Ah Li-Ion", Capacity = 4, Voltage = 18, VoltageFullyCharged = 20.5, VoltageDepleted = 17.0 },
                    new Battery { Title = "18V / 5Ah Li-Ion", Capacity = 5, Voltage = 18, VoltageFullyCharged = 20.5, VoltageDepleted = 17.0 },
                };
        }

        public string ToolType { get => toolType; private set => Set(ref toolType, value); }

        public string SelectedUserProfile { get => selectedUserProfile; private set => Set(ref selectedUserProfile, value); }

        public BatteryLevel BatteryLevel { get => batteryLevel; private set => Set(ref batteryLevel, value); }

        public string SerialNumber { get => serialNumber; private set => Set(ref serialNumber, value); }

        public string FirmwareVersion { get => firmwareVersion; private set => Set(ref firmwareVersion, value); }

        public IEnumerable<int> LastOperationPressures { get => lastOperationPressures; private set => Set(ref lastOperationPressures, value); }

        public int TemperaturePcb { get => temperaturePcb; private set => Set(ref temperaturePcb, value); }

        public int TemperaturePcbMax { get => temperaturePcbMax; private set => Set(ref temperaturePcbMax, value); }

        public int TotalOperations { get => totalOperations; private set => Set(ref totalOperations, value); }

        public int TotalFaultyOperations { get => totalFaultyOperations; private set => Set(ref totalFaultyOperations, value); }

        public int TotalSuccessOperations { get => totalSuccessOperations; private set => Set(ref totalSuccessOperations, value); }

        public DateTime LastServiceDate { get => lastServiceDate; private set => Set(ref lastServiceDate, value); }

        public int LastServiceOperations { get => lastServiceOperations; private set => Set(ref lastServiceOperations, value); }

        public int ServiceIntervalOperations { get => serviceIntervalOperations; private set => Set(ref serviceIntervalOperations, value); }

        public int OperationsToService { get => operationsToService; private set => Set(ref operationsToService, value); }

        public int OperationsSinceService { get => operationsSinceService; private set => Set(ref operationsSinceService, value); }

        public int NextServiceDays { get => nextServiceDays; private set => Set(ref nextServiceDays, value); }

        public int PressureNMinus0 { get => pressureNMinus0; private set => Set(ref pressureNMinus0, value); }

        public int PressureNMinus1 { get => pressureNMinus1; private set => Set(ref pressureNMinus1, value); }

        public int PressureNMinus2 { get => pressureNMinus2; private set => Set(ref pressureNMinus2, value); }

        public int PressureNMinus3 { get => pressureNMinus3; private set => Set(ref pressureNMinus3, value); }

        public int PressureNMinus4 { get => pressureNMinus4; private set => Set(ref pressureNMinus4, value); }

        public int MinPressure { get => minPressure; private set => Set(ref minPressure, value); }

        public int MaxPressure { get => maxPressure; private set => Set(ref maxPressure, value); }

        public DateTime NextServiceDate { get => nextServiceDate; private set => Set(ref nextServiceDate, value); }

        public string PressureUnit { get => pressureUnit; private set => Set(ref pressureUnit, value); }

        public string PressureUnitText { get => pressureUnitText; private set => Set(ref pressureUnitText, value); }

        public IEnumerable<Battery> AvailableBatteries { get => availableBatteries; private set => Set(ref availableBatteries, value); }

        public Battery SelectedBattery
        {
            get => selectedBattery;
            set
            {
                // A null value throws at value.Capacity below. Settings are saved only when the
                // capacity changes, but crimps are recalculated on every set.
                Set(ref selectedBattery, value);

                var settings = settingsService.GetSettings();

                if (settings.BatteryCapacity != value.Capacity)
                {
                    settings.BatteryCapacity = value.Capacity;
                    settingsService.SaveSettings(settings);
                }

                DoCrimpCalculations();
            }
        }

        public int RemainingCrimps { get => remainingCrimps; private set => Set(ref remainingCrimps, value); }

        public int MaxCrimps { get => maxCrimps; private set => Set(ref maxCrimps, value); }

        public int CrimpsWarn { get => crimpsWarn; private set => Set(ref crimpsWarn, value); }

        /// <summary>
        /// 5% of MaxCrimps, falling back to 10 when that rounds to 0. Convert.ToInt32 rounds half
        /// to even, so 400 gives 20 and 10 gives 0.5, which rounds to 0 and so yields 10.
        /// </summary>
        public int MinCrimps => (Convert.ToInt32(maxCrimps * 0.05) != 0) ? Convert.ToInt32(maxCrimps * 0.05) : 10;

        public bool IsLastServiceVisible { get => isLastServiceVisible; private set => Set(ref isLastServiceVisible, value); }

        public bool IsLastFivePressuresVisible { get => isLastFivePressuresVisible; private set => Set(ref isLastFivePressuresVisible, value); }

        public bool IsServiceVisible { get => isServiceVisible; private set => Set(ref isServiceVisible, value); }

        public bool IsServiceByDateVisible { get => isServiceByDateVisible; private set => Set(ref isServiceByDateVisible, value); }

        public bool IsServiceByOperationsVisible { get => isServiceByOperationsVisible; private set => Set(ref isServiceByOperationsVisible, value); }

        public string LatestFirmwareVersion { get => latestFirmwareVersion; private set => Set(ref latestFirmwareVersion, value); }

        public string LatestFirmwareVersionLabel { get => latestFirmwareVersionLabel; private set => Set(ref latestFirmwareVersionLabel, value); }

        public bool IsNewFirmwareAvailable { get => isNewFirmwareAvailable; private set => Set(ref isNewFirmwareAvailable, value); }

        /// <summary>
        /// Raises the appearing event.
        /// </summary>
        public override void OnAppearing()
        {
            // isConnecting is set here and never reset in this class. The first appearance without
            // a connection requests one and returns without subscribing; any later appearance
            // without a connection goes back.
            if (!toolService.IsConnected)
            {
                if (isConnecting == false)
                {
                    isConnecting = true;
                    toolService.RequestConnection();
                }
                else
                {
                    GoBack();
                }
                return;
            }

            // Each appearance adds one handler and each disappearance removes one, so these two
            // calls must stay paired or refreshes will repeat.
            toolService.NewOperationCompleted += ToolService_NewOperationCompleted;

            NotifyOperationCompleted();
        }

        public override void OnDisapppearing()
        {
            toolService.NewOperationCompleted -= ToolService_NewOperationCompleted;
        }

        /// <summary>
        /// Starts reading the tool information in the background.
        /// </summary>
        private void NotifyOperationCompleted()
        {
            // Reading runs off the UI thread; exceptions from the task are passed to LogException.
            Task.Run(DisplayToolInformation).LogException();
        }

        /// <summary>
        /// Reads the tool information from the tool and updates the displayed values.
        /// </summary>
        private async Task DoOperationCompletedAsync(ZenmebexTool zenmebexTool)
        {
            // Cleared first so that the DoCrimpCalculations call triggered by the SelectedBattery
            // setter below returns early instead of using the previous tool's data.
            toolInfo = null;
            var settings = settingsService.GetSettings();

            // Single throws if the stored capacity matches no battery, or more than one.
            SelectedBattery = settings.BatteryCapacity.HasValue ? AvailableBatteries.Single(_ => _.Capacity == settings.BatteryCapacity) : AvailableBatteries.First();

            var convertFactor = 1d;

            if (settings.PressureUnit == IPress.Models.PressureUnit.Psi)
            {
                convertFactor = 14.5038; // conversion bar to psi
            }

            // The enum name is shown upper case; the label text uses it lower case.
            PressureUnit = settings.PressureUnit.ToString().ToUpper();
            PressureUnitText = "Pressure " + PressureUnit.ToLower() + ":";

            toolInfo = await zenmebexTool.GetToolInfoAsync();
            IsLastFivePressuresVisible = toolInfo.HasPressureSensor;
            ToolType = toolInfo.Type;
            BatteryLevel = toolInfo.BatteryLevel;
            SerialNumber = toolInfo.SerialNumber;
            FirmwareVersion = toolInfo.FirmwareVersion;
            var toolDefinition = await apiService.GetToolDefinitionForSerialNumberAsync(SerialNumber);
            // The firmware values are updated only when the request succeeds with a non-empty map.
            // Otherwise they keep what an earlier refresh or the constructor set.
            if (toolDefinition.Result == HttpResult.Success && toolDefinition.Content.LatestFirmwareVersionForHardwareRevision?.Count > 0)
            {
                // The greatest value as ordered by VersionStringComparer, not by plain string
                // order.
                LatestFirmwareVersion = toolDefinition.Content.LatestFirmwareVersionForHardwareRevision.Values.OrderBy(_ => _, new Helpers.VersionStringComparer()).Last();
                // Formatting with an empty argument and trimming leaves only the fixed part of the
                // button text.
                LatestFirmwareVersionLabel = string.Format(IPress.Resources.Resources.ButtonUpdateFirmwareToFormat, string.Empty).Trim();
                IsNewFirmwareAvailable = new Helpers.VersionStringComparer().Compare(LatestFirmwareVersion, FirmwareVersion) > 0;
            }
            TemperaturePcb = toolInfo.TemperaturePcb;
            TemperaturePcbMax = toolInfo.TemperaturePcbMax;
            TotalOperations = toolInfo.TotalOperations;
            TotalFaultyOperations = toolInfo.TotalFaultyOperations;
            // Clamped to 0 so faulty counts above the total never show a negative number.
            TotalSuccessOperations = (TotalOperations - TotalFaultyOperations) > 0 ? (TotalOperations - TotalFaultyOperations) : 0;
            IsServiceVisible = true;
            LastServiceDate = toolInfo.LastServiceDate;
            // Rounded half to even, so 2.5 days shows as 2. The value is negative once the service
            // date has passed.
            NextServiceDays = Convert.ToInt32((toolInfo.NextServiceDate - DateTime.Now).TotalDays);
            NextServiceDate = toolInfo.NextServiceDate;
            // For example, a total of 1200 with 200 since service gives 1000 at the last service.
            LastServiceOperations = toolInfo.TotalOperations - toolInfo.OperationsSinceService;
            OperationsSinceService = toolInfo.OperationsSinceService;
            OperationsToService = toolInfo.OperationsToService;
            // For example, 200 since plus 800 to go gives an interval of 1000. A result of 0 hides
            // the by-operations row.
            ServiceIntervalOperations = OperationsSinceService + OperationsToService;

            // Dates before 2016 are treated as no recorded service.
            IsLastServiceVisible = LastServiceDate.Year >= 2016;

            IsServiceByOperationsVisible = ServiceIntervalOperations > 0;
            // The by-date row needs a recorded last service and a future due date. The service
            // block shows if either row does.
            IsServiceByDateVisible = IsLastServiceVisible && NextServiceDays > 0;
            IsServiceVisible = IsServiceByDateVisible || IsServiceByOperationsVisible;

            var toolProfiles = await zenmebexTool.GetUserProfilesAsync();
            SelectedUserProfile = toolProfiles.Current.Name;

            var historyData = new List<ZenmebexToolOperation>();

            // Reads at most 6 entries, fewer when the tool has fewer operations, and none when it
            // has none. Index 0 feeds PressureNMinus0.
            for (var idx = 0; idx < Math.Min(toolInfo.TotalOperations, 6); idx++)
            {
                var operation = await zenmebexTool.GetHistoryDataAsync(idx);
                historyData.Add(operation);
            }

            // The field is assigned only after every entry has been read, so DoCrimpCalculations
            // never sees a partial list.
            this.historyData = historyData;

            if (toolInfo.HasPressureSensor)
            {
                LastOperationPressures = this.historyData.Select(_ => Convert.ToInt32(_.Pressure * convertFactor)).ToList();
                MinPressure = Convert.ToInt32(toolProfiles.Current.MinPressure * convertFactor);
                // Derived from the converted minimum, so it is always twice the minimum in the
                // selected unit.
                MaxPressure = MinPressure * 2;

                // Slots beyond the available history show 0.
                PressureNMinus0 = Enumerable.Count(this.historyData) > 0 ? Convert.ToInt32(Enumerable.ElementAt(this.historyData, 0).Pressure * convertFactor) : 0;
                PressureNMinus1 = Enumerable.Count(this.historyData) > 1 ? Convert.ToInt32(Enumerable.ElementAt(this.historyData, 1).Pressure * convertFactor) : 0;
                PressureNMinus2 = Enumerable.Count(this.historyData) > 2 ? Convert.ToInt32(Enumerable.ElementAt(this.historyData, 2).Pressure * convertFactor) : 0;
                PressureNMinus3 = Enumerable.Count(this.historyData) > 3 ? Convert.ToInt32(Enumerable.ElementAt(this.historyData, 3).Pressure * convertFactor) : 0;
                PressureNMinus4 = Enumerable.Count(this.historyData) > 4 ? Convert.ToInt32(Enumerable.ElementAt(this.historyData, 4).Pressure * convertFactor) : 0;
            }

            DoCrimpCalculations();
        }

        /// <summary>
        /// Estimates maximum, warning and remaining crimps. Any exception falls back to fixed
        /// defaults.
        /// </summary>
        private void DoCrimpCalculations()
        {
            // Nothing is computed until tool info has been read.
            if (toolInfo == null)
            {
                return;
            }

            try
            {
                var avgConsumption = toolInfo.CrimpConsumption;

                // A rate across operations needs at least two history entries.
                if (historyData != null && Enumerable.Count(historyData) > 1)
                {
                    var firstOperation = Enumerable.First(historyData);
                    var lastOperation = Enumerable.Last(historyData);

                    if (firstOperation.CurrentConsumption != null && lastOperation.CurrentConsumption != null)
                    {
                        // The consumption drop between the first and last entry, per operation,
                        // times 3600. For example, 5000 and 4000 over 6 entries gives 1000 / 5 *
                        // 3600 = 720000.
                        var lastAvgConsumption = ((double)firstOperation.CurrentConsumption - (double)lastOperation.CurrentConsumption) / (Enumerable.Count(historyData) - 1) * 3600;
                        var lastOperationStaticConsumption = (double)firstOperation.CurrentConsumption / firstOperation.TotalCounter * 3600;
                        // Averages three estimates when the tool reports a nonzero value,
                        // otherwise the two derived ones.
                        avgConsumption = avgConsumption != 0 ? ((avgConsumption + lastAvgConsumption + lastOperationStaticConsumption) / 3) : ((lastAvgConsumption + lastOperationStaticConsumption) / 2);
                    }
                }

                var loss = 0.90; // loss of power over time
                // Capacity * 3600 / consumption, reduced by 10%. For example, 2 * 3600 / 36 * 0.9
                // = 180. Zero consumption gives 999.
                var max = avgConsumption != 0 ? (((SelectedBattery.Capacity * 3600) / avgConsumption) * loss) : 999; // default maximum crimps
                MaxCrimps = Convert.ToInt32(max);

                // Calculate percentage of power that remains in Volt
                var warnPercent = (((toolInfo.BatteryVoltageWarn / 1000.0) - (toolInfo.BatteryVoltageEmpty / 1000.0)) / (SelectedBattery.VoltageFullyCharged - (toolInfo.BatteryVoltageEmpty / 1000.0)));
                // Tool voltages are in millivolts and battery voltages in volts. For example, warn
                // 18000, empty 17000 and full 20.5 give 1 / 3.5 ≈ 0.286. A result of exactly 0
                // becomes 10%.
                warnPercent = (warnPercent == 0) ? 0.1 : warnPercent;
                CrimpsWarn = Convert.ToInt32(max * warnPercent);

                // Measure current battery voltage against battery charged voltage
                var remainingPercent = Math.Min(Math.Max(((toolInfo.BatteryVoltage / 1000.0) - (toolInfo.BatteryVoltageEmpty / 1000.0)) / (SelectedBattery.VoltageFullyCharged - (toolInfo.BatteryVoltageEmpty / 1000.0)), 0), 1);
                // The fraction is clamped to 0..1. For example, 19000 mV against an empty level of
                // 17000 and a full charge of 20.5 V gives 0.571, so 180 max leaves 103.
                RemainingCrimps = Convert.ToInt32(max * remainingPercent);
            }
            catch (Exception ex)
            {
                ex.WriteToLog();
                // The warning level here is 999 * 0.10 = 99.9, which rounds to 100.
                RemainingCrimps = 999;
                MaxCrimps = 999;
                CrimpsWarn = Convert.ToInt32(MaxCrimps * 0.10);
            }
        }

        /// <summary>
        /// Handles the NewOperationCompleted event of the tool service.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event Arguments.</param>
        private void ToolService_NewOperationCompleted(object sender, EventArgs e)
        {
            NotifyOperationCompleted();
        }

        /// <summary>
        /// Reads and displays the information of the connected tool.
        /// </summary>
        private async Task DisplayToolInformation()
        {
            IsLoadingInBackground = true;
            // Refreshes from appearing and from operation events queue here one at a time.
            await refreshing.WaitAsync();

            try
            {
                await DoOperationCompletedAsync(toolService.ConnectedTool);
            }
            catch (Exception ex)
            {
                // A failed read is logged, reported, and leaves the page.
                Logger.WriteToLog("Could not read data from device!", LogLevel.Error);
                ex.WriteToLog();

                App.ShowDialog(DialogType.Error, IPress.Resources.Resources.FailedToReadDeviceData);
                GoBack();
            }
            finally
            {
                // Released in finally so a failed read does not block later refreshes.
                refreshing.Release();
                IsLoadingInBackground = false;
            }
        }
    }
}
