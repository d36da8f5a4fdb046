/*
 * A measuring node whose Measure is π/180, one degree in radians.
 */
using System;

namespace DranoVan.Windows.Controls
{
    public class DegriMeasuringNode : MeasuringNode
    {
        public DegriMeasuringNode()
        {
            Measure = Math.PI / 180;  //градусы
        }
    }
}
