using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using IXVEVO.CommonTools.CSI;
using IXVEVO.InstallManager.CSI;
using Xunit;

namespace CSI.Tests
{
    // Collects every status and completion event of a manager, in the order they are raised.
    public class EventLog
    {
        private readonly BlockingCollection<StatusEventData> m_events = new BlockingCollection<StatusEventData>();

        public EventLog(IInstallManager manager)
        {
            EventHandler add = (sender, e) => m_events.Add((StatusEventData)e);
            manager.StatusEvent += add;
            manager.PrepareToInstallComplete += add;
            manager.InstallComplete += add;
            manager.UninstallComplete += add;
            manager.PnPConnectStart += add;
            manager.PnPConnectComplete += add;
            manager.PnPDisconnect += add;
            manager.NetworkDeviceDiscoveryComplete += add;
        }

        // The events up to and including the first completion event of the given type; fails after 10 s.
        public List<StatusEventData> Until(IXVEVO.CommonTypes.CSI.StatusEventType completionType)
        {
            var taken = new List<StatusEventData>();
            StatusEventData next;
            do
            {
                Assert.True(m_events.TryTake(out next, TimeSpan.FromSeconds(10)), "no " + completionType + " completion event");
                taken.Add(next);
            } while (!(next is CompletionEventData) || next.EventType != completionType);
            return taken;
        }
    }
}
