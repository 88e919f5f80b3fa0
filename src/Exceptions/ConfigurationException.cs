/*
 * Exception that records which configuration type and which field held a rejected value, along
 * with the message and inner exception it passes to the base Exception.
 */
using System;

namespace Tordavia.FCM.FaceDetection.Exceptions
{
    public class ConfigurationException : Exception
    {
        public Type EntityType { get; private set; }

        public string FieldName { get; private set; }

        public ConfigurationException(Type entityType, string fieldName, string message, Exception innerException)
            : base(message, innerException)
        {
            FieldName = fieldName;
            EntityType = entityType;
        }
    }
}
