/*
 * Carries one command event's data: the command enum, an optional XML query, an integer result
 * parsed from text and two flags. The constructors set all values, and the properties cannot be
 * changed from outside.
 */
using CalvaZa.Threading;
using CalvaZa.Threading.PipePool;
using System;
using System.Xml.Linq;

namespace DranoVan.Threading.Communication.Base
{
    public class BaseCommandEventArgs : EventArgsHandled, ICommandEventArgs
    {
        #region ICommandEventArgs Members

        public BaseCommandEventArgs()
        {
        }
        /// <summary>
        /// Result is assigned only when the text parses as an integer. For example, "5" gives 5,
        /// while "abc", "" or null leave Result at its default of 0, not the -1 held in res.
        /// </summary>
        public BaseCommandEventArgs(Enum command, String result)
        {
            Command = command;

            Int32 res = -1;
            if (Int32.TryParse(result, out res))
                Result = res;
        }
        public BaseCommandEventArgs(Enum command, String result, XElement query)
        {
            Command = command;
            Query = query;
            Int32 res = -1;
            if (Int32.TryParse(result, out res))
                Result = res;
        }
        /// <summary>
        /// Chains to the full constructor with isCommandResive set to false.
        /// </summary>
        public BaseCommandEventArgs(Enum command, String result, XElement query, bool isPostAction)
            :this(command, result, query, isPostAction, false)
        {
        }
        /// <summary>
        /// Both flags are read by the server's SetRetomConfig handling, which forwards a
        /// configuration only when IsPostAction is false and IsCommandResive is true.
        /// </summary>
        public BaseCommandEventArgs(Enum command, String result, XElement query, bool isPostAction, bool isCommandResive)
        {
            Command = command;
            Query = query;
            IsPostAction = isPostAction;
            IsCommandResive = isCommandResive;
            Int32 res = -1;
            if (Int32.TryParse(result, out res))
                Result = res;
        }

        public Enum Command
        {
            get;
            private set;
        }
        public XElement Query
        {
            get;
            private set;
        }
        public int Result
        {
            get;
            private set;
        }
        public bool IsPostAction
        {
            get;
            private set;
        }
        public bool IsCommandResive
        {
            get;
            private set;
        }
        #endregion
    }
}
