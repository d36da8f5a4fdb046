/*
 * Plain data holders identify a client by Guid and report a task's outcome, where a new status
 * counts as successful until set otherwise.
 */
using System;

namespace CalvaZa.Threading
{
    public class ClientHandle
    {
        public Guid ID { get; set; }

        public bool IsSimpleTask { get; set; }
        
    }
    public class TaskStatus
    {
        public bool Success { get; set; }
        public Exception InnerException { get; set; }
        public ClientHandle clientHandle { get; set; }
        public TaskStatus()
        {
            Success = true;
        }
    }
}
