/*
 * Wraps a string for display; the value is set by the constructor and can only be changed from
 * inside the class.
 */
using System;
using System.Windows;
using Dynamics.Frameworks.Relay.Globalization;
using Window = System.Windows.Window;

namespace Dynamics.Frameworks.Relay.ComponentModel
{
    /// <summary>
    /// Обертка над строкой для отображения
    /// </summary>
    public class DisplayString
    {

        public DisplayString(String data)
        {
            Data = data;
        }

        public string Data { get; private set; }

    }
}
