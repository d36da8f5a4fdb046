using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dynamics.Frameworks.Relay.IO
{
    public static class InitializationFilesStorage
    {
        /// <summary>
        /// One in-memory dictionary per storage name. A file is read once, and later changes to it
        /// on disk are not seen until ClearCache.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> _IniFiles = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Метод, позволяющий получить значения из определённого хранилища. Имя хранилища - его полный путь в файловой системе.
        /// </summary>
        /// <param name="storage">Имя хранилища - его полный путь в файловой системе.</param>
        /// <param name="parameter">Ключ для поиска значения в хранилище.</param>
        /// <returns></returns>
        public static string GetValue(string storage, string parameter)
        {
            string result = null;
            // Returns null for an empty storage or parameter name, or for a missing key. Keys are
            // case-sensitive.
            return string.IsNullOrEmpty(storage) || string.IsNullOrEmpty(parameter) || !GetDictionaryFromFileOrCache(storage).TryGetValue(parameter, out result) ? null : result;
        }
        /// <summary>
        /// Метод, позволяющий сохранять значения в хранилище. Хранилище должно соответствовать стандарту "dynamics" по организации ini-файлов.
        /// </summary>
        /// <param name="storage">Имя хранилища - его полный путь в файловой системе.</param>
        /// <param name="parameter">Параметр, который требуется сохранить.</param>
        /// <param name="value">Значение, которое требуется сохранить.</param>
        /// <param name="saveToFile">Определяет, надо ли записать значение в файл прямо сейчас.</param>
        public static void SetValue(string storage, string parameter, string value, bool saveToFile = false)
        {
            // Empty names throw FormatException here, unlike GetValue, which returns null.
            if (string.IsNullOrEmpty(storage) || string.IsNullOrEmpty(parameter)) throw new FormatException();
            var dictionary = GetDictionaryFromFileOrCache(storage);
            // Null is stored as an empty string, so it reads back as "" rather than null.
            var writeValue = value ?? string.Empty;
            if (!dictionary.ContainsKey(parameter))
            {
                dictionary.Add(parameter, writeValue);
            }
            else
            {
                dictionary[parameter] = writeValue;
            }
            // Without saveToFile the change lives only in memory until Save is called.
            if (saveToFile) Save(storage);
        }
        /// <summary>
        /// Метод, позволяющий удалить полностью кэш файлов хранилища из оперативной памяти компьютера. Файлы, которые были зарегестрированы в хранилище, необходимо удалить с помощью этого метода в случае экстремальной необходимости. Например, при разработке внешних адаптеров автоматического открытия политики, когда SetValue не будет сохранять изменения.
        /// </summary>
        public static void ClearCache()
        {
            _IniFiles.Clear();
        }
        /// <summary>
        /// Метод, позволяющий сохранить хранилище. Используется совместно с методом <see cref="SetValue"/> для отложенного сохранения хранилища.
        /// </summary>
        /// <param name="storage">Имя хранилища - его полный путь в файловой системе.</param>
        public static void Save(string storage)
        {
            // The storage must already be cached through GetValue or SetValue, or this throws
            // KeyNotFoundException. The whole file is rewritten as key=value lines, so lines
            // skipped while reading are not kept.
            var orderedArray = _IniFiles[storage].Select(record => record.Key + "=" + record.Value).ToArray();
            File.WriteAllLines(GetStoragePath(storage), orderedArray);
        }
        /// <summary>
        /// Метод, возвращающий имя и путь хранилища. Хранилище определяется улококально для каждого пользователя в рамках его роуминг-профиля.
        /// </summary>
        /// <param name="storage"></param>
        /// <returns></returns>
        public static string GetStoragePath(string storage)
        {
            // Path.Combine returns a rooted storage path as is. Otherwise the file goes under the
            // roaming application data folder.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Dynamics", storage);
        }

        private static Dictionary<string, string> GetDictionaryFromFileOrCache(string storage)
        {
            Dictionary<string, string> result = null;

            if (!_IniFiles.TryGetValue(storage, out result))
            {
                result = GetDictionaryFromFile(storage);
                if (result == null) return new Dictionary<string, string>();
                _IniFiles.Add(storage, result);
            }

            return result;
        }
        private static Dictionary<string, string> GetDictionaryFromFile(string storage)
        {
            var result = new Dictionary<string, string>();
            var path = GetStoragePath(storage);
            if (File.Exists(path))
            {
                try
                {
                    foreach (var line in File.ReadAllLines(path))
                    {
                        // Only lines starting with a letter are entries, so blank lines, comments,
                        // section headers and indented lines are skipped.
                        if (line.Length > 0 && char.IsLetter(line[0]))
                        {
                            var divIndex = line.IndexOf('=');
                            // The key is everything before the first '=' and is not trimmed: "a =
                            // b=c" gives key "a " and value " b=c". A line without '=' gets an
                            // empty value.
                            var parameter = divIndex > -1 ? line.Substring(0, divIndex) : line;
                            // When a key repeats, the first occurrence wins.
                            if (!string.IsNullOrEmpty(parameter) && !result.ContainsKey(parameter))
                            {
                                result.Add(parameter, divIndex > -1 ? line.Substring(divIndex + 1) : string.Empty);
                            }
                        }
                    }
                }
                catch
                {
                    // A read failure returns null, so neither a partial nor an empty store is cached.
                    result = null;
                }
            }
            return result;
        }
    }
}
