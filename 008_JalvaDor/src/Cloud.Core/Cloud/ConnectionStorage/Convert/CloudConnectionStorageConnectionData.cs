/*
 * Data-contract form of one stored connection, serialized as a Connection element with no
 * namespace and carrying its id, connection string, display name and priority.
 */
using System;
using System.Runtime.Serialization;

namespace JalvaDor.Core.Cloud.ConnectionStorage.Convert
{
  [DataContract(
    Namespace = "",
    Name = "Connection")]
  internal sealed class CloudConnectionStorageConnectionData
  {
    [DataMember]
    public String Id
    {
      get;
      set;
    }

    [DataMember]
    public String ConnectionString
    {
      get;
      set;
    }

    [DataMember]
    public String DisplayName
    {
      get;
      set;
    }

    [DataMember]
    public Int32 Priority
    {
      get;
      set;
    }
  }
}
