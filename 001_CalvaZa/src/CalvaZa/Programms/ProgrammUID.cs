/*
 * Names the numeric program identifiers and their ranges, finds the current program's identifier,
 * and classifies identifiers. GetProgrammGUID reads ProgrammUID and ProgrammType metadata from the
 * first IApplicationPlugin type in the entry assembly. For the default id and the two test-object
 * ids, a positive ProgrammUID entry on the command line, parsed by Options, overrides the id.
 * GetProgramUid returns only that id, and Options.Serialize writes it as Owner. The Is… predicates
 * compare an id against single constants and inclusive ranges. IsProgrammWithLocalHardwareSettings
 * builds on IsProgrammFromTestObjectFamily, which in turn builds on the range checks.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using Dynamics.Frameworks.Relay;

namespace CalvaZa.Programms
{
    public static class ProgrammUID
    {
        public const int Default = -1;
        public const int ManualControl = 1;
        public const int Sequencer = 2;
        public const int Harmonics = 3;
        public const int Comtrade = 4;
        public const int ReleI = 5;
        public const int ReleU = 6;
        public const int ReleF = 7;
        public const int ReleP = 8;
        public const int ReleZ = 9;
        public const int TestObject = 10;
        public const int TestObjectConstructor = 11;
        public const int ReleSec = 12;
        public const int ReleDif = 13;
        public const int RLModel = 15;
        public const int Ramping = 16;
        public const int PulseRamping = 17;

        /// <summary>
        /// AuxDC (1000000) lies between the general and the external special ranges, so neither
        /// range check counts it.
        /// </summary>
        public const int AuxDC = 1000000;

        public const int Osilloscope = 1000001;

        /// <summary>
        /// Each Min/Max pair is an inclusive range: free 100–999, general 1000–999999 and external
        /// 1000001–9999999. Osilloscope equals the lower bound of the external range.
        /// </summary>
        public const int SpecialProgrammFreeMin = 100;
        public const int SpecialProgrammFreeMax = 999;

        public const int SpecialProgrammMin = 1000;
        public const int SpecialProgrammMax = 999999;

        public const int SpecialProgrammExternalMin = 1000001;
        public const int SpecialProgrammExternalMax = 9999999;

        /// <summary>
        /// Получает номер программы, которая запускает вспомогательную программу (например, оборудование сбоя)
        /// </summary>
        /// <returns></returns>
        public static int GetProgramUid()
        {
            // The program type is discarded and only the id is returned.
            GetProgrammGUID(out var prog_uid, out var dummy_1);
            return prog_uid;
        }

        /// <summary>
        /// Определяет GUID программы
        /// </summary>
        /// <param name="ProgrammUID">Уникальный идентификатор</param>
        /// <param name="ProgrammType">Тип программы</param>
        public static void GetProgrammGUID(out int ProgrammUID, out ApplicationPluginConstants.ProgrammType ProgrammType)
        {
            // These defaults are kept when no plugin type, no metadata and no command-line
            // override is found.
            ProgrammUID = Default; ProgrammType = ApplicationPluginConstants.ProgrammType.NotGroup;
            var thisAssembly = Assembly.GetEntryAssembly();
            // Without an entry assembly no types are scanned, and the defaults stand unless the
            // command line overrides the id.
            var types = thisAssembly == null ? Enumerable.Empty<Type>() : TypesHelper.GetLoadableTypes(thisAssembly);
            var types_provider = types.Where(x => typeof(IApplicationPlugin).IsAssignableFrom(x));
            if (types_provider != null && types_provider.Any())
            {
                // Only the first matching type is consulted, and any others are ignored.
                var first = types_provider.First();
                var attributes = first.GetCustomAttributes(true).OfType<ExportMetadataAttribute>();      
                if (attributes.Any())
                {
                    var ProgrammUID_attributes = attributes.Where(x => x.Name.Equals(key_ProgrammUID));
                    // Metadata is used only when exactly one entry has that name. Zero entries or
                    // duplicates leave the default in place.
                    if (ProgrammUID_attributes.Count() == 1)
                    {
                        // Value must be a boxed int, or the unboxing cast throws.
                        ProgrammUID = (int)(ProgrammUID_attributes.First().Value);
                    }
                    ProgrammUID_attributes = attributes.Where(x => x.Name.Equals(key_ProgrammType));
                    if (ProgrammUID_attributes.Count() == 1) ProgrammType = (ApplicationPluginConstants.ProgrammType)ProgrammUID_attributes.First().Value;
                }

            }

            // Only these three ids are overridden from the command line. A test-object plugin (10)
            // started with "ProgrammUID=5" among its arguments reports 5. A value of 0 or below,
            // or one that does not parse, keeps 10.
            if (ProgrammUID == Default || ProgrammUID == TestObject || ProgrammUID == TestObjectConstructor)
            {
                // The arguments are rejoined with spaces so that Options can split them back into
                // tokens. The leading executable path is included too.
                var options = Options.Deserialize(string.Join(" ", Environment.GetCommandLineArgs()));
                if (options != null && options.OwnerArgID > 0)
                {
                    ProgrammUID = options.OwnerArgID;
                }
            }
        }

        /// <summary>
        /// Проверяет является ли программа программой, читающей хардварные настройки из БД
        /// </summary>
        /// <param name="programmUID">Номер исполняемой программы. Подробнее в ProgrammUID и BaseApplicationPlugin</param>
        /// <returns>True - программа используется хардварные настройки из БД</returns>
        public static bool IsProgrammWithLocalHardwareSettings(int programmUID)
        {
            // True for ids strictly between ManualControl (1) and AuxDC (1000000) that lie outside
            // the test-object family, which works out to 2–4, 12 and 14–99. Sequencer (2) and
            // Ramping (16) give true, while ReleI (5), 500 and ManualControl give false.
            return programmUID > ProgrammUID.ManualControl && programmUID < ProgrammUID.AuxDC && !IsProgrammFromTestObjectFamily(programmUID);
        }

        /// <summary>
        /// Проверяет, относится ли программа к семейству Test Object
        /// </summary>
        /// <param name="programmUID"></param>
        /// <returns></returns>
        public static bool IsProgrammFromTestObjectFamily(int programmUID)
        {
            // Covers the single ids 5–11 and 13 plus every special range. ReleSec (12) is not
            // included.
            return programmUID == ProgrammUID.TestObject ||
                   programmUID == ProgrammUID.TestObjectConstructor ||
                   programmUID == ProgrammUID.ReleI ||
                   programmUID == ProgrammUID.ReleU ||
                   programmUID == ProgrammUID.ReleDif ||
                   programmUID == ProgrammUID.ReleP ||
                   programmUID == ProgrammUID.ReleZ ||
                   programmUID == ProgrammUID.ReleF ||
                   IsSpecialProgrammFromTestObjectFamily(programmUID);
        }

        /// <summary>
        /// Проверяет, относится ли программа к семейству специальных программ Test Object
        /// </summary>
        /// <param name="programmUID"></param>
        /// <returns></returns>
        public static bool IsSpecialProgrammFromTestObjectFamily(int programmUID)
        {
            // For example, 150, 5000 and 2000000 give true, while 99 and 1000000 give false.
            return IsFreeSpecialProgramm(programmUID) ||
                   IsGeneralSpecialProgramm(programmUID) ||
                   programmUID >= ProgrammUID.SpecialProgrammExternalMin && programmUID <= ProgrammUID.SpecialProgrammExternalMax;
        }

        /// <summary>
        /// Проверяет, является ли специальная программа свободной
        /// </summary>
        /// <param name="programmUID"></param>
        /// <returns></returns>
        public static bool IsFreeSpecialProgramm(int programmUID)
        {
            return programmUID >= ProgrammUID.SpecialProgrammFreeMin && programmUID <= ProgrammUID.SpecialProgrammFreeMax;
        }

        /// <summary>
        /// Проверяет, является ли программа специальной общего типа
        /// </summary>
        /// <param name="programmUID"></param>
        /// <returns></returns>
        public static bool IsGeneralSpecialProgramm(int programmUID)
        {
            return programmUID >= ProgrammUID.SpecialProgrammMin && programmUID <= ProgrammUID.SpecialProgrammMax;
        }
        /// <summary>
        /// The metadata names looked up among the plugin type's ExportMetadataAttribute entries.
        /// </summary>
        private const string key_ProgrammUID = "ProgrammUID";
        private const string key_ProgrammType = "ProgrammType";
    }
}
