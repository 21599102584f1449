/*
 * Maps a stored user profile record to a profile whose setters are private. Only code in this
 * assembly can change IsActive, which FromData sets to false.
 */
using System;
using Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
    public class ZenmebexToolProfile
    {
        public int Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public bool IsRemoteControl { get; private set; }

        public bool IsActive { get; private set; }

        internal void SetIsActive(bool isActive)
        {
            IsActive = isActive;
        }

        public int MinPressure { get; private set; }

        public static ZenmebexToolProfile FromData(UserProfile userProfile)
        {
            var profile = new ZenmebexToolProfile();
            profile.Id = BitConverter.ToInt16(userProfile.Ident, 0);
            profile.Name = EncodingHelper.GetString(userProfile.Information.Name, EncodingType.ASCII);
            profile.Description = EncodingHelper.GetString(userProfile.Information.Description, EncodingType.ASCII);
            // Only the exact value 1 enables remote control, and any other value reads as false.
            profile.IsRemoteControl = userProfile.Parameter.RemoteControl == 1;

            profile.IsActive = false;

            // Convert.ToInt32 rounds the float to the nearest integer with ties to even, so 2.5
            // gives 2 and 3.7 gives 4. It throws OverflowException outside the int range.
            profile.MinPressure = Convert.ToInt32(BitConverter.ToSingle(userProfile.Parameter.MinPressure, 0));

            return profile;
        }
    }
}
