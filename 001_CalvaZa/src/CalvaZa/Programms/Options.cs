/*
 * Packs and unpacks launch options exchanged between programs as a space-separated string of
 * Key=Value pairs, optionally prefixed by "[Options]". Serialize writes the program id, the entry
 * assembly's version, the Base64-encoded pipe id, the comma-joined device types and the current
 * program's UID as owner. Deserialize splits the string at spaces and feeds each token to Parse in
 * lenient mode. Parse stores known keys into the private fields behind the properties and ignores
 * malformed tokens and unknown keys. RetomType and ConnectionType are read, but Serialize never
 * writes them.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Text;
using CalvaZa.Threading.PipePool;
using CalvaZa.Tools.Linq;

namespace CalvaZa.Programms
{
    public class Options
    {
        private const string VERSION_TAG = "Version";
        private const string PIPE_GUID_TAG = "ServerID";
        private const string DEVICE_ID_TAG = "RetomType";
        private const string DEVICES_ID_TAG = "Devices";
        private const string DEVICES_COMMUNICATION_TAG = "ConnectionType";
        private const string OWNER_ID_TAG = "Owner";
        /// <summary>
        /// Serialize writes this key from its ProgramID argument, and Parse reads it into
        /// OwnerArgID. OWNER_ID_TAG instead carries the serializing program's own UID into OwnerID.
        /// </summary>
        private const string PROGRAM_ID_TAG = "ProgrammUID";

        private const string OPTIONS_ID_TAG = "[Options]";

        private const char SEPARATOR = ' ';
        private const char VALUE_SEPARATOR = '=';

        private System.Version _version;
        private string _server_pipe_GUID;
        /// <summary>
        /// Stays -1 when the options contain no ProgrammUID entry. ProgrammUID.GetProgrammGUID uses
        /// it only when it is positive.
        /// </summary>
        private int _owner_arg_ID = -1;
        private int[] _working_devices_type;
        private int _owner_ID;
        private string _device_type_string = null;
        private string _device_communication_string = null;

        public string ServerPipeGUID => _server_pipe_GUID;
        public int[] WorkingDevicesType => _working_devices_type;
        public int OwnerID => _owner_ID;
        public int OwnerArgID => _owner_arg_ID;
        public string DeviceTypeString => _device_type_string;

        public string DeviceCommunicationString => _device_communication_string;


        /// <summary>
        /// The separator is appended after each pair. For example, AddValue("Owner", "5") gives
        /// "Owner=5 ", so a serialized string ends with a space.
        /// </summary>
        private static string AddValue(string TagID, string Value)
        {
            return TagID + VALUE_SEPARATOR + Value + SEPARATOR;
        }

        /// <summary>
        /// wExeptions chooses between throwing ArgumentNullException on a bad token and ignoring
        /// it. The only caller, TryParse, passes false.
        /// </summary>
        private void Parse(string Option, bool wExeptions)
        {
            if (string.IsNullOrEmpty(Option))
            {
                if (wExeptions) throw new ArgumentNullException();
                else return;
            }
            //Разделение элемента на его ключевое слово и параметры
            var indexSeparator = Option.IndexOf(VALUE_SEPARATOR);
            // Rejects tokens with no '=' or with '=' in first place, such as "=5", because they
            // have no key.
            if (indexSeparator <= 0 || indexSeparator == Option.Length)
            {
                if (wExeptions) throw new ArgumentNullException();
                else return;
            }
            var key = Option.Substring(0, indexSeparator);
            // Only the first '=' splits key from value, so a value may itself contain '=', as
            // Base64 padding does. "Key=" yields an empty value.
            var value = Option.Substring(++indexSeparator);

            switch (key)
            {
                case VERSION_TAG:
                    if (System.Version.TryParse(value, out this._version) == false && wExeptions) throw new ArgumentNullException();
                    break;
                case PIPE_GUID_TAG:
                    {
                        // Convert.FromBase64String throws FormatException on invalid input
                        // whatever wExeptions is, so a malformed ServerID makes Deserialize throw.
                        var data = Convert.FromBase64String(value);
                        this._server_pipe_GUID = Encoding.UTF8.GetString(data);
                        break;
                    }
                case DEVICE_ID_TAG:
                    {
                        this._device_type_string = value;
                        break;
                    }
                case DEVICES_COMMUNICATION_TAG:
                    {
                        this._device_communication_string = value;
                        break;
                    }
                case DEVICES_ID_TAG:
                    {
                        // Expects comma-separated integers: "Devices=1,2" gives [1, 2]. int.Parse
                        // throws on any non-integer entry, in lenient mode as well.
                        this._working_devices_type = value.Split(',').Select(x => int.Parse(x)).ToArray();
                        break;
                    }
                case OWNER_ID_TAG:
                    {
                        if (int.TryParse(value, out this._owner_ID) == false && wExeptions) throw new ArgumentNullException();
                        break;
                    }
                case PROGRAM_ID_TAG:
                    {
                        // A failed parse sets the field to 0. GetProgrammGUID treats 0 like an
                        // absent value, because it needs a positive one.
                        if (int.TryParse(value, out this._owner_arg_ID) == false && wExeptions) throw new ArgumentNullException();
                        break;
                    }
                // Unknown keys are skipped in lenient mode.
                default:
                    if (wExeptions) throw new ArgumentNullException();
                    break;
            }
        }

        private void TryParse(string Option)
        {
            Parse(Option, false);
        }

        /// <summary>
        /// Serialize("abc", new[] { 1, 2 }, "12") gives "ProgrammUID=12 Version=(entry assembly
        /// version) ServerID=YWJj Devices=1,2 Owner=(current UID) ". Version is left out when there
        /// is no entry assembly, and a null or empty DevicesType leaves out Devices.
        /// </summary>
        public static string Serialize(string Pipe_GUID, int[] DevicesType, string ProgramID = null)
        {
            var builder = new StringBuilder();
            if (!string.IsNullOrEmpty(ProgramID)) builder.Append(AddValue(PROGRAM_ID_TAG, ProgramID));

            var thisAssembly = Assembly.GetEntryAssembly();
            if (thisAssembly != null) builder.Append(AddValue(VERSION_TAG, thisAssembly.GetName().Version.ToString()));

            if (!string.IsNullOrEmpty(Pipe_GUID))
            {
                var encoded_pipe_GUID = System.Text.Encoding.UTF8.GetBytes(Pipe_GUID);
                // Base64 text contains no spaces, so the pipe id survives the split at SEPARATOR
                // in Deserialize.
                builder.Append(AddValue(PIPE_GUID_TAG, Convert.ToBase64String(encoded_pipe_GUID)));
            }

            if (DevicesType != null && DevicesType.Any())
            {
                builder.Append(AddValue(DEVICES_ID_TAG, string.Join(",",DevicesType)));
            }

            builder.Append(AddValue(OWNER_ID_TAG, ProgrammUID.GetProgramUid().ToString()));

            return builder.ToString();
        }

        public static Options Deserialize(string OptionsString)
        {
            // Null or empty input gives null rather than an empty Options, so callers must check
            // for null.
            if (string.IsNullOrEmpty(OptionsString)) return null;
            Options options = new Options();
            // The "[Options]" prefix is cut off only when the string starts with it. Splitting at
            // single spaces yields empty tokens for repeated or trailing spaces, and Parse skips
            // those.
            var options_collection = OptionsString.Substring(
            OptionsString.StartsWith(Options.OPTIONS_ID_TAG) ? OPTIONS_ID_TAG.Length : 0)
            .Split(SEPARATOR);
            // Tokens are applied in order, so a key that appears twice keeps its last value.
            options_collection.ForEach(option => options.TryParse(option));
            return options;
        }
    }
}
