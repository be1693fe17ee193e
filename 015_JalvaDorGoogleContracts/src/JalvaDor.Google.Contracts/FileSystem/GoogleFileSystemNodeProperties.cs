/*
 * Google-specific node properties as bit flags over long, so several can be requested at once with
 * bitwise OR; None is 0.
 */
using System;

namespace JalvaDor.Google.Contracts.FileSystem
{
  [Flags]
  public enum GoogleFileSystemNodeProperties : long
  {
    None = 0,

    ETag = 1 << 0,

    BucketLocation = 1 << 1,

    BucketStorageClass = 1 << 2
  }
}
