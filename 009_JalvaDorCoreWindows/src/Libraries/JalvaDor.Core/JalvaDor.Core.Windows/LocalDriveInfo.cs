/*
 * Holds a local drive's type and readiness as plain settable values for ILocalDriveInfo; both keep
 * their defaults until set.
 */
using System;

using JalvaDor.Contracts.Files.FileSystem.Local;

internal sealed class LocalDriveInfo : JalvaDor.Contracts.Files.FileSystem.Local.ILocalDriveInfo
{
    private LocalDriveType driveType = default;
    private Boolean isReady = default;

    public LocalDriveInfo()
        : base()
    {
    }

    public LocalDriveType DriveType
    {
        set => this.driveType = value;

        get => this.driveType;
    }

    public Boolean IsReady
    {
        set => this.isReady = value;

        get => this.isReady;
    }
}
