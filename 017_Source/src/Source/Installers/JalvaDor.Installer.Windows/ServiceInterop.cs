using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

/// <summary>
/// Native methods used by the Windows installer - the service control manager.
/// </summary>
internal static class ServiceInterop
{
    private const int ScManagerAllAccess = 0xF003F;
    private const int ServiceAllAccess = 0xF01FF;
    private const int ServiceWin32OwnProcess = 0x10;
    private const int ServiceAutoStart = 2;
    private const int ServiceErrorNormal = 1;
    private const int ServiceControlStop = 1;
    private const int ErrorServiceExists = 1073;
    private const int ErrorServiceDoesNotExist = 1060;
    private const int ErrorServiceNotActive = 1062;

    /// <summary>
    /// Registers a service that starts with Windows, or points the registered one at the given program.
    /// </summary>
    /// <param name="serviceName">The service name.</param>
    /// <param name="displayName">The name shown in the services list.</param>
    /// <param name="binaryPath">The service program.</param>
    public static void CreateAutoStartService(string serviceName, string displayName, string binaryPath)
    {
        IntPtr manager = OpenManager();
        try
        {
            string commandLine = "\"" + binaryPath + "\"";
            IntPtr service = CreateService(manager, serviceName, displayName, ServiceAllAccess, ServiceWin32OwnProcess, ServiceAutoStart, ServiceErrorNormal, commandLine, null, IntPtr.Zero, null, null, null);
            if (service == IntPtr.Zero)
            {
                int error = Marshal.GetLastWin32Error();
                if (error != ErrorServiceExists)
                {
                    throw new Win32Exception(error);
                }

                service = Open(manager, serviceName);
                try
                {
                    if (!ChangeServiceConfig(service, ServiceWin32OwnProcess, ServiceAutoStart, ServiceErrorNormal, commandLine, null, IntPtr.Zero, null, null, null, displayName))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
                finally
                {
                    CloseServiceHandle(service);
                }

                return;
            }

            CloseServiceHandle(service);
        }
        finally
        {
            CloseServiceHandle(manager);
        }
    }

    /// <summary>
    /// Stops a service and removes it; nothing when it is not registered.
    /// </summary>
    /// <param name="serviceName">The service name.</param>
    public static void StopAndDeleteService(string serviceName)
    {
        IntPtr manager = OpenManager();
        try
        {
            IntPtr service = OpenService(manager, serviceName, ServiceAllAccess);
            if (service == IntPtr.Zero)
            {
                int error = Marshal.GetLastWin32Error();
                if (error == ErrorServiceDoesNotExist)
                {
                    return;
                }

                throw new Win32Exception(error);
            }

            try
            {
                ServiceStatus status;
                if (!ControlService(service, ServiceControlStop, out status) && Marshal.GetLastWin32Error() != ErrorServiceNotActive)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                if (!DeleteService(service))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                CloseServiceHandle(service);
            }
        }
        finally
        {
            CloseServiceHandle(manager);
        }
    }

    private static IntPtr OpenManager()
    {
        IntPtr manager = OpenSCManager(null, null, ScManagerAllAccess);
        if (manager == IntPtr.Zero)
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        return manager;
    }

    private static IntPtr Open(IntPtr manager, string serviceName)
    {
        IntPtr service = OpenService(manager, serviceName, ServiceAllAccess);
        if (service == IntPtr.Zero)
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        return service;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct ServiceStatus
    {
        public int ServiceType;
        public int CurrentState;
        public int ControlsAccepted;
        public int Win32ExitCode;
        public int ServiceSpecificExitCode;
        public int CheckPoint;
        public int WaitHint;
    }

    [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr OpenSCManager(string machineName, string databaseName, int desiredAccess);

    [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr CreateService(IntPtr manager, string serviceName, string displayName, int desiredAccess, int serviceType, int startType, int errorControl, string binaryPathName, string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password);

    [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool ChangeServiceConfig(IntPtr service, int serviceType, int startType, int errorControl, string binaryPathName, string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password, string displayName);

    [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr OpenService(IntPtr manager, string serviceName, int desiredAccess);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool ControlService(IntPtr service, int control, out ServiceStatus status);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool DeleteService(IntPtr service);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool CloseServiceHandle(IntPtr handle);
}
