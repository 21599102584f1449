using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmebex.Logging;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Commands;
using Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
    /// <summary>
    /// Provides usage specific methods for Zenmebex tools.
    /// </summary>
    public class ZenmebexTool : TerminalIODevice
    {
        /// <summary>
        /// Semaphore to ensure that only one get user profiles operation is executed at a time.
        /// </summary>
        private SemaphoreSlim semaphoreGetUserProfiles = new SemaphoreSlim(1);
        /// <summary>
        /// Semaphore to ensure that only one get tool info operation is executed at a time.
        /// </summary>
        private SemaphoreSlim semaphoreGetToolInfo = new SemaphoreSlim(1);
        /// <summary>
        /// Semaphore to ensure that only one get history data operation is executed at a time.
        /// </summary>
        private SemaphoreSlim semaphoreGetHistoryData = new SemaphoreSlim(1);
        /// <summary>
        /// Fires after a new operation was completed.
        /// </summary>
        public event EventHandler OnNewOperationCompleted;
        /// <summary>
        /// The current tool info.
        /// </summary>
        private ZenmebexToolInfo toolInfo;
        /// <summary>
        /// The current profiles.
        /// </summary>
        private ZenmebexToolProfiles profiles;
        /// <summary>
        /// The current physical press data.
        /// </summary>
        private IPressDataPhysical pressDataPhysical;
        /// <summary>
        /// Gets the name of this tool.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get { return _name; } }
        private readonly string _name;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Zenmebex.Communication.BluetoothLE.TerminalIO.ZenmebexTool"/> class.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="connection">Connection.</param>
        public ZenmebexTool(IBluetoothLEDevice device, TerminalIOConnection connection) : base(device, connection)
        {
            _name = device.Name;        // initialize device name private member variable.

            connection.OnDataReceived += Connection_OnDataReceived;
        }

        /// <summary>
        /// Called when data has been received.
        /// </summary>
        private void Connection_OnDataReceived(object sender, byte[] e)
        {
            // tool info changed, so reset stored info
            if (EncodingHelper.GetString(e, EncodingType.ASCII).StartsWith(CommandIdentifier.TOOL_INFO_CHANGED))
            {
                // Only the tool info is cleared: profiles and pressDataPhysical keep their last
                // values until they are read again.
                toolInfo = null;
                OnNewOperationCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the tool info.
        /// </summary>
        /// <returns>The tool info async.</returns>
        public async Task<ZenmebexToolInfo> GetToolInfoAsync()
        {
            try
            {
                // Concurrent callers queue here, so only one of them sends the commands and fills
                // the cache; the others get the cached object.
                await semaphoreGetToolInfo.WaitAsync();
                // info already stored, so return stored object
                if (toolInfo != null)
                    return toolInfo;
                // The six reads run one after another. If any of them throws, toolInfo stays null,
                // so the next call starts over from the first command.
                var responseDevice = await SendCommandAsync(new ZenmebexToolCommandReadDeviceData(), 5, 500, 100);
                var responsePhysicalPressData = await SendCommandAsync(ZenmebexToolCommandReadData.GetIPressDataCommand(), 5, 500, 100);
                var responseCounterData = await SendCommandAsync(ZenmebexToolCommandReadData.GetCounterDataCommand(), 5, 500, 100);
                var responseHistoryData = await SendCommandAsync(ZenmebexToolCommandReadData.GetHistoryDataCommand(0), 5, 500, 100);
                var responseBatteryVoltage = await SendCommandAsync(ZenmebexToolCommandHabemusTest.GetBatteryVoltageCommand(), 5, 500, 100);
                var responseTemperature = await SendCommandAsync(ZenmebexToolCommandHabemusTest.GetPcbTemperatureCommand(), 5, 500, 100);
                // Kept apart from toolInfo because GetUserProfilesAsync reads CurrentProfile from
                // it. It reflects the most recent full tool-info read.
                pressDataPhysical = responsePhysicalPressData.Data;

                toolInfo = ZenmebexToolInfo.FromData(responsePhysicalPressData.Data, responseCounterData.Data, new Version(responseDevice.MajorFirmwareVersion, responseDevice.MinorFirmwareVersion, responseDevice.FirmwareBuild), responseHistoryData.Data, responseBatteryVoltage.BatteryVoltage, responseTemperature.BatteryVoltage);
                return toolInfo;
            }
            catch (Exception e)
            {
                // These arguments fill Logger.WriteToLog's memberName, sourceFilePath and
                // sourceLineNumber parameters in place of the caller-info values. The bare throw
                // keeps the original stack trace.
                Logger.WriteToLog(e, LogLevel.Error, ToString(), "Exception bubbled up", 71);
                throw;
            }
            finally
            {
                // This runs on every exit, including the early return of the cached object.
                semaphoreGetToolInfo.Release();
            }
        }

        /// <summary>
        /// Sets the tool profile
        /// </summary>
        /// <param name="profile">Profile.</param>
        public async Task SetProfile(ZenmebexToolProfile profile)
        {
            // Ids above 255 wrap when cast to byte.
            var responseSelectProfile = await SendCommandAsync(new ZenmebexToolCommandSelectUserprofile((byte)profile.Id), 5, 500, 100);
            if (!responseSelectProfile.Success)
                throw new Exception("Failed setting profile");
            // Set Profiles
            profiles?.SelectProfile(profile);
        }


        /// <summary>
        /// Gets the user profiles async.
        /// </summary>
        /// <returns>The user profiles.</returns>
        public async Task<ZenmebexToolProfiles> GetUserProfilesAsync()
        {
            try
            {
                await semaphoreGetUserProfiles.WaitAsync();
                // info already stored, so return stored object
                if (profiles != null)
                    return profiles;

                var current = new {activeProfile = ""};
                // The read below needs pressDataPhysical, which only GetToolInfoAsync sets. That
                // method uses its own semaphore, so holding this one cannot block it.
                if (toolInfo == null)
                    await GetToolInfoAsync();
                var response = await GetUserProfilesInnerAsync();
                // Select is deferred, so FromData runs again each time all is enumerated, once by
                // First and once by GroupBy.
                var all = response.Select(it => ZenmebexToolProfile.FromData(it));
                // The first current only fixes the anonymous type. If no profile id matches
                // CurrentProfile, First throws and profiles stays null.
                current = new
                {
                    activeProfile = all.First(profile => (byte) profile.Id == pressDataPhysical.CurrentProfile).Name
                };
                // Profiles with the same name collapse to the one with the lowest id. For example,
                // ids 0–4 named A, B, A, C, D keep ids 0, 1, 3 and 4.
                var collection = all.GroupBy(profile => profile.Name).Select(g => g.First());
                profiles = new ZenmebexToolProfiles(collection);
                // Matching is by name, so if the active profile is id 2 named A, the kept profile
                // with id 0 is selected.
                var active = profiles.Profiles.Single(profile => profile.Name == current.activeProfile);
                profiles.SelectProfile(active);

                return profiles;
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e, LogLevel.Error, ToString(), "Exception bubbled up", 125);
                throw;
            }
            finally
            {
                semaphoreGetUserProfiles.Release();
            }
        }

        /// <summary>
        /// Gets the user profiles async.
        /// </summary>
        /// <returns>The user profiles async.</returns>
        private async Task<IEnumerable<UserProfile>> GetUserProfilesInnerAsync()
        {
            List<UserProfile> userProfiles = new List<UserProfile>();
            // This always reads exactly five profiles, ids 0 to 4, in that order, and that order
            // decides which duplicate survives.
            for (int id = 0; id < 5; id++)
            {
                var response = await SendCommandAsync(ZenmebexToolCommandReadData.GetUserProfileCommand(id), 5, 500, 100);
                userProfiles.Add(response.Data);
            }

            return userProfiles;
        }

        /// <summary>
        /// Gets the current history.
        /// </summary>
        /// <returns>The current history.</returns>
        public async Task<ZenmebexToolOperation> GetHistoryDataAsync(int offset)
        {
            try
            {
                await semaphoreGetHistoryData.WaitAsync();

                var responseHistory = await SendCommandAsync(ZenmebexToolCommandReadData.GetHistoryDataCommand(offset), 5, 500, 100);
                try
                {
                    return ZenmebexToolOperation.FromData(responseHistory.Data);
                }
                catch
                {
                    // no data found using supplied offset, try with total amount of operations performed
                    var toolInfo = await GetToolInfoAsync();
                    // The local toolInfo hides the field. For example, TotalOperations 1234 and
                    // offset 3 give TotalCounter 1231, and all other fields keep their defaults.
                    int operationCounter = toolInfo.TotalOperations - offset;
                    return new ZenmebexToolOperation { TotalCounter = operationCounter };
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e, LogLevel.Error, ToString(), "Exception bubbled up", 176);
                throw;
            }
            finally
            {
                semaphoreGetHistoryData.Release();
            }
        }
    }
}
