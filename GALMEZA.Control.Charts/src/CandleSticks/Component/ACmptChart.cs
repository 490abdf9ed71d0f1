/*
 * Abstract base module for chart components, with protected slots for a title module and left and
 * right Y-axis modules.
 */
using GALMEZA.Control.Charts.CandleSticks.Model;
namespace GALMEZA.Control.Charts.CandleSticks.Component
{
    abstract class ACmptChart : AModule
        {
      
            //子模块
            protected ModChartTitle modChartTitle;
            protected ModYAxis modYAxisLeft;
            protected ModYAxis modYAxisRight;
        
        protected ACmptChart()
        {
           
        }
    }
}
