/*
 * Loads the finder client plugin exported by RetFinderService.exe beside the running assembly and
 * exposes it through a lazily created single instance. Reading Instance for the first time runs
 * the private constructor, which performs the load. Each loaded client has its service checked,
 * and clients that pass are disposed when the application dispatcher starts shutting down.
 * Exceptions are logged instead of propagated, and a failed load leaves FinderPlugins null.
 */
using CalvaZa.Log;
using CalvaZa.Tools;
using RetDriver.Info.Find;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace DranoVan.RetomConfig.Base
{
    /// <summary>
    /// Finder plugin를 불러오기 위한 클래스. 싱글톤.
    /// </summary>
    public class FinderPlugin
    {
        public static FinderPlugin Instance
        {
            get
            {
                // The instance is created on first read, so plugin loading happens then and not at
                // type initialization.
                if (_instance == null)
                    _instance = new FinderPlugin();
                return _instance;
            }
        }

        private FinderPlugin()
        {
            LoadFinderPlugins();
        }

        /// <summary>
        /// 로딩된 플러그인 목록
        /// </summary>
        public IRetomFinderClient[] FinderPlugins { get; private set; }

        /// <summary>
        /// Finder plugin을 로드함.
        /// </summary>
        private void LoadFinderPlugins()
        {
            // The null check means a successful load is not repeated, and nothing is loaded inside
            // a designer.
            if (FinderPlugins == null && !DesignMode.IsInDesignMode)
            {
                try
                {
                    // Searches the exports of RetFinderService.exe beside this assembly and takes
                    // the first type whose contract is IRetomFinderClient.
                    var pluginType = Dynamics.Frameworks.Relay.ComponentModel.Composition.CompositionHelper.GetExportedTypes(
                        Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "RetFinderService.exe")
                        .Where(x => x.Value.ContractType == typeof(IRetomFinderClient))
                        .Select(type => type.Key).FirstOrDefault();
                    // If no export matches, pluginType is null and CreateInstance throws
                    // ArgumentNullException, which the catch below logs.
                    FinderPlugins = new IRetomFinderClient[] { (IRetomFinderClient)Activator.CreateInstance(pluginType) };
                }
                catch (Exception ex)
                {
                    Logging.LogWriteException<FinderPlugin>(ex);
                    // Returning here leaves FinderPlugins null and skips the service checks.
                    return;
                }

                if (FinderPlugins == null)
                    Logging.LogWriteLine<FinderPlugin>(Resources.RetomConfigLocalization.Message.FailedLoadSearchPlugin.GetValue(null),
                        Logging.LogLevelEnum.Warning);
                else
                {
                    foreach (var plugin in FinderPlugins)
                    {
                        try
                        {
                            // A client whose check returns false or throws is skipped and never
                            // gets the shutdown disposal hook.
                            if (!plugin.CheckService())
                                continue;
                        }
                        catch(InvalidOperationException)
                        {
                            Logging.LogWriteException<FinderPlugin>(
                                new Exception("Could not start the SyrefenFinder service."));
                            continue;
                        }
                        catch (Exception ex)
                        {
                            Logging.LogWriteException<FinderPlugin>(ex);
                            continue;
                        }

                        // Disposal is tied to dispatcher shutdown, so each registered client lives
                        // until the application exits.
                        Application.Current.Dispatcher.ShutdownStarted += (sender, e) => ((IDisposable)plugin).Dispose();
                    }
                }
            }
        }

        private static FinderPlugin _instance = null;
    }
}
