/*
 * Keeps one shared splash-screen object and builds it lazily. The first build creates a
 * SplashScreenWindow and fills its retom types from a "Retoms=" command-line argument. Every call
 * to the three-argument GetInstance then applies any given name, icon or background image,
 * including to an object already cached. Instance and the parameterless GetInstance both lead into
 * that method. GetInstance(instance) swaps in another object.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using RetDriver.Info.Base;
using System.Windows.Controls;

namespace DranoVan.Windows.Base
{
    public static class SplashScreenWindowInstance
    {
        /// <summary>
        /// This field is the cache shared by all members; while it is null, the next Instance read
        /// or GetInstance() call builds a new window.
        /// </summary>
        private static ISplashScreen _splash = null;

        public static ISplashScreen Instance
        {
            get
            {
                if(_splash == null)
                    _splash = GetInstance();
                return _splash;
            }
        }

        /// <summary>
        /// Passing null clears the cache, so the next Instance read builds a fresh window.
        /// </summary>
        public static ISplashScreen GetInstance(ISplashScreen instance)
        {
            _splash = instance;
            return instance;
        }

        public static ISplashScreen GetInstance()
        {
           return GetInstance(null, null);
        }

        public static ISplashScreen GetInstance(string AppName, ImageSource AppIcon, string uri = null)
        {
            if (_splash == null)
            {
                var args = Environment.GetCommandLineArgs();
                _splash = new SplashScreenWindow();

                if (args.Any())
                {
                    // Only the first argument that contains "Retoms=" anywhere is used. Replace
                    // removes that text, and the remainder is split on commas. For "Retoms=X,Y"
                    // with both names valid, RetomTypes becomes [X,Y] and RetomType becomes Y,
                    // because each successful parse overwrites RetomType; items that fail to parse
                    // are skipped.
                    var retom = args.Where(x => x.Contains("Retoms=")).DefaultIfEmpty(null).First();
                    if (!string.IsNullOrEmpty(retom))
                    {
                        retom = retom.Replace("Retoms=", "");
                        string[] retoms = retom.Split(',');
                        List<RetomTypeEnum> types = new List<RetomTypeEnum>();

                        RetomTypeEnum type;

                        foreach (var item in retoms)
                        {

                            if (Enum.TryParse(item, out type))
                            {
                                _splash.RetomType = type;
                                types.Add(type);
                            }
                        }
                        _splash.RetomTypes = types;
                    }
                }
            }

            // These run on every call, not only on first build, so a later call can rename an
            // existing splash or change its icon.
            if(!string.IsNullOrEmpty(AppName)) _splash.AplicationName = AppName;
            if(AppIcon != null) _splash.AplicationIcon = AppIcon;
            // A given uri replaces the background every time. The packaged default image loads
            // only when no background has been set yet.
            if(uri != null)
            {
                _splash.BackgroundImage = BitmapFrame.Create(new Uri(uri, UriKind.RelativeOrAbsolute));
            } else if (_splash.BackgroundImage == null)
            {
                _splash.BackgroundImage = BitmapFrame.Create(new Uri("pack://application:,,,/DranoVan;component/Windows/Resources/splesh.png", UriKind.RelativeOrAbsolute));
            }
            
            return _splash;
        }
    }
}
