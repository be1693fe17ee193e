/*
 * Root data contract, named ConnectionsStorage with no namespace, that holds the serialized array
 * of connection entries.
 */
using System;
using System.Runtime.Serialization;

namespace JalvaDor.Core.Cloud.ConnectionStorage.Convert
{
  [DataContract(
    Name = "ConnectionsStorage",
    Namespace = "")]
  internal sealed class CloudConnectionStorageData
  {
    [DataMember]
    public CloudConnectionStorageConnectionData[] Connections
    {
      get;
      set;
    }
  }
}
