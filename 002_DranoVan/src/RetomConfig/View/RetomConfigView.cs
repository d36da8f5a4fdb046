/*
 * One command value and a flags set of tab contents, with one bit per tab.
 */
using System;

namespace DranoVan.RetomConfig.View
{
    public enum RetomConfigCommand
    {
        ReplaceRetom
    }

    [Flags]
    public enum RetomConfigTabContent
    {
        RetomFinder = 1,
        RetomConfig = 2,
        AnalogOutputsConfig = 4,
        AnalogInputsConfig = 8,
        DigitalOutputsConfig = 16,
        DigitalInputsConfig = 32,
        AuxDCConfig = 64,
        IEC61850Config = 128,
        /// <summary>
        /// 255 sets all eight bits from 1 to 128, so All contains every tab.
        /// </summary>
        All = 255
    }
}
