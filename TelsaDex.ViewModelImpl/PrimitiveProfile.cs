/*
 * Draws a profile by passing its Points list to the inherited DrawCurve each time OnDraw runs.
 */
using TelsaDex.Model;
using System.Collections.Generic;
using System.Drawing;

namespace TelsaDex.ViewModelImpl
{
    class PrimitiveProfile : TelsaDex.ViewModelImpl.Controler.Main.PrimitiveBase
    {

        public List<PointF> Points { get; set; }

        protected override void OnDraw(Graphics graphic)
        {
            DrawCurve(graphic, Points);
        }
    }
}
