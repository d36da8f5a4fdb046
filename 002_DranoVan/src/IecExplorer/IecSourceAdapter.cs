/*
 * Disposable contract for an IEC source that exposes a title, an IP string, a model explorer and a
 * SourceChanged event.
 */
using System;
//
using Dynamics.Frameworks.MMS.ModelExplorer;

namespace DranoVan.IecExplorer
{

    public interface IecSourceAdapter : IDisposable
    {
        #region Public

        string AdapterTitle { get; }
        string IP { get; }
        IecModelExplorer ModelExplorer { get;}
        event EventHandler SourceChanged;
        #endregion
    }
}
