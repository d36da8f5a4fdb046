/*
 * String constants that name XML elements and attributes for the pipe pool. Several constants
 * share a value: Type and TypeAttribute are both "Type", and Result and ResultAttribute are both
 * "Result", so either constant of a pair yields the same name.
 */
using System;

namespace CalvaZa.Threading.PipePool
{
    public class XMLBaseElements
    {
        public const string IDAttribute = "ID";

        public const string TypeAttribute = "Type";

        public const string SNAttribute = "SN";

        public const string ResultAttribute = "Result";

        public const string ValueAttribute = "Value";        

        public const string IsXMLData = "IsXMLData";

        public const string HelloMessage = "Hello";

        public const string Version = "Version";

        public const string UID = "UID";

        public const string Type = "Type";

        public const string Commands = "Commands";

        public const string Command = "Command";

        public const string Events = "Events";

        public const string Event = "Event";

        public const string Results = "Results";

        public const string Result = "Result";

        public const string IsPostAction = "IsPostAction";

        public const string XQuery = "XQuery";
    }
}
