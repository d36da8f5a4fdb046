using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace CalvaZa.Tools.XAML {

    /// <summary>
    /// Исключение привязки WPF
    /// </summary>
    [Serializable]
    public sealed class WpfBindingException : Exception {
        public WpfBindingException(string message) : base(message) {

        }

        // Constructor needed for serialization when exception propagates from a remoting server to the client.
        WpfBindingException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// The class adds no fields, so the base data alone restores the message when deserialized;
        /// callers must hold serialization formatter permission.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }
    }
}
