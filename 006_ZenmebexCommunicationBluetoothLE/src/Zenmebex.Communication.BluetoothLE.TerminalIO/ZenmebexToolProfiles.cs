/*
 * Keeps a fixed copy of the tool profiles and tracks which one is active, moving the active flag
 * to a newly selected profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
    public class ZenmebexToolProfiles
    {
        public ZenmebexToolProfiles(IEnumerable<ZenmebexToolProfile> profiles)
        {
            Profiles = new List<ZenmebexToolProfile>(profiles);
            SupportsRemoteCutter = profiles.Any(x => x.IsRemoteControl);
        }

        public bool SupportsRemoteCutter { get; private set; }

        public ZenmebexToolProfile Current { get; private set; }

        public IEnumerable<ZenmebexToolProfile> Profiles { get; private set; }

        internal void SelectProfile(ZenmebexToolProfile profile)
        {
            // Rejects profiles not in this collection, so Current is always one of Profiles.
            if (!Profiles.Contains(profile))
            {
                throw new ArgumentException("Das gewählte Profil ist nicht vorhanden");
            }

            // On the first selection Current is null, so only the new profile is activated.
            Current?.SetIsActive(false);
            Current = profile;
            Current.SetIsActive(true);
        }
    }
}
