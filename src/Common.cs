using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;

namespace WolverineV4ProPairingUtility
{
    public static class Common
    {
        public static readonly Device device = new Device();

        /// <summary>
        /// Ends the vendor's desktop programs that are running; their names start with "Ixtelin",
        /// as the services' names do.
        /// </summary>
        public static void CloseAnne()
        {
            foreach (Process process in Process.GetProcesses().Where(p => p.ProcessName.StartsWith("Ixtelin")))
            {
                process.Kill();
            }
        }

        /// <summary>
        /// VID and PID as hex strings; two pairs are equal when their hex digits match, ignoring
        /// case.
        /// </summary>
        public class VidPid
        {
            private readonly string vid;
            private readonly string pid;

            public VidPid(string vid, string pid)
            {
                this.vid = vid;
                this.pid = pid;
            }

            public string GetVID() { return vid; }

            public string GetPID() { return pid; }

            public override bool Equals(object obj)
            {
                VidPid other = obj as VidPid;
                return other != null
                    && string.Equals(vid, other.vid, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(pid, other.pid, StringComparison.OrdinalIgnoreCase);
            }

            public override int GetHashCode()
            {
                return (vid + ":" + pid).ToUpperInvariant().GetHashCode();
            }

            public static bool operator ==(VidPid a, VidPid b)
            {
                return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
            }

            public static bool operator !=(VidPid a, VidPid b)
            {
                return !(a == b);
            }
        }

        public class Device
        {
            /// <summary>
            /// A device is present when it opens with a non-zero handle, which is closed at once.
            /// </summary>
            public bool IsExist(uint vid, uint pid)
            {
                IntPtr handle = AirohaCommandLib.OpenDevice((ushort)vid, (ushort)pid);
                if (handle == IntPtr.Zero)
                {
                    return false;
                }

                AirohaCommandLib.CloseHandle(handle);
                return true;
            }

            /// <summary>
            /// Stops the service with this name or display name and waits until it has stopped; a
            /// service that is not installed or not running is left alone, and one that refuses to
            /// stop (for example, access is denied) is passed over so the caller's next steps run.
            /// </summary>
            public void StopSvc(string name)
            {
                ServiceController service = ServiceController.GetServices()
                    .FirstOrDefault(s => s.ServiceName == name || s.DisplayName == name);
                if (service == null || service.Status == ServiceControllerStatus.Stopped)
                {
                    return;
                }

                try
                {
                    if (service.Status != ServiceControllerStatus.StopPending)
                    {
                        service.Stop();
                    }

                    service.WaitForStatus(ServiceControllerStatus.Stopped);
                }
                catch (InvalidOperationException)
                { }
            }
        }
    }
}
