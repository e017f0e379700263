/*
 * Builds, once and under a lock, the shared list of game sets from the ids in the Gamesets table,
 * then hands the same cached array to every later caller.
 */
using System.Collections.Immutable;
using System.Linq;
using GALMEZO.Database;
using BaseExtentionLibrary;

namespace GALMEZO.Core.Devices {
    public abstract partial class Device {

        //The game sets the program knows: one for each row of the Gamesets table (radio ids below 64)
        public static ImmutableArray<Device> AllDevices {
            get {
                try {
                    lock (_allDevicesLock) {
                        // A failed query leaves the array in its default state, so the next read
                        // tries again; an empty table caches an empty array.
                        if (_allDevices.IsDefault) {
                            var ids = DatabaseContext.BeginTransaction(db => db.Gamesets.Select(g => g.GamesetId).Where(id => id < 64).OrderBy(id => id).ToList());
                            _allDevices = ids.Select(id => (Device)new GameSet(id)).ToImmutableArray();
                        }
                        return _allDevices;
                    }
                }
                catch {
                    xLog.LogMethod(typeof(Device));
                    throw;
                }
            }
        }
    }
}
