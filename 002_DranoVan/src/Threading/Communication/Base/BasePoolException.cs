using CalvaZa.Threading;
using CalvaZa.Threading.PipePool;
using System;

namespace DranoVan.Threading.Communication.Base
{
    /// <summary>
    /// A pool command that the partner refused (message and title for the user), that could not
    /// be sent or that got no answer in time (ResultCode from PoolErrors).
    /// </summary>
    public class BasePoolException : PoolException
    {
        public BasePoolException(string message, string title)
            : base(message, title)
        {
        }

        public BasePoolException(Enum command, int resultCode)
            : base(command, resultCode)
        {
        }

        /// <summary>
        /// Without a message of its own, the words of the pool's log for the same failure.
        /// </summary>
        public override string Message
        {
            get
            {
                if (CommandEnum == null) return base.Message;
                return String.Format("Pool: {0} -- {1}", CommandEnum, ResultCode == PoolErrors.Command_ResultNotResive ? "Timeout" : "Error");
            }
        }
    }
}
