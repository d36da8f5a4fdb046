/*
 * A list of Interactivity triggers, so XAML can supply several as one collection value.
 */
using System.Collections.Generic;
using System.Windows.Interactivity;

namespace DranoVan.Windows
{
    public class Triggers : List<TriggerBase>
    {
    }
}
