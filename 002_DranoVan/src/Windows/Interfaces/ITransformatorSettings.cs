/*
 * Read-only transformer parameters: source type, identifier, primary and secondary values, a phase
 * factor, the unit view mode and a zero-sequence flag.
 */
using System;
using RetDriver.Info.Base;

namespace DranoVan.Windows.Interfaces
{
    /// <summary>
    /// Параметры трансформатора
    /// </summary>
    public interface ITransformatorSettings
    {
        SourceTypeEnum SourceType { get; }
        Guid GUID { get; }
        double Primary { get; }
        double Secondary { get; }
        double PhaseKValue { get; }
        Enums.UnitsViewCommandEnum UnitsView { get; }
        bool IsZeroSequence { get; }
    }

}
