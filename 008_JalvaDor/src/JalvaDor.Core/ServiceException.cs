/*
 * Application exception whose default message comes from ErrorMessages.ahu, with a serialization
 * constructor that lets it be serialized and restored.
 */
using System;
using System.Runtime.Serialization;


[Serializable()]
internal sealed class ServiceException : ApplicationException {
    
    public ServiceException() : 
            base(ErrorMessages.ahu()) {
    }
    
    public ServiceException(SerializationInfo info, StreamingContext context) : 
            base(info, context) {
    }
}
