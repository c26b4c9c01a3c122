/*
 * Holds the trend selection: minimum and maximum values, a field name and a Trends.Trend setting.
 * The constructor and Reset both restore zeros, a null field and density.
 */
using GC_XamarinLib;
using Xamarin.Forms;

namespace ObtaRo {

    public class Trend {
        public Trend() {
            MaxValue = 0;
            MinValue = 0;
            Field = null;
            Setting = Trends.Trend.density;
        }
        public void Reset() {
            Field = null;
            MaxValue = 0;
            MinValue = 0;
            Setting = Trends.Trend.density;
        }

        public float MaxValue {get; set;}
        public float MinValue {get; set;}
        public string Field {get; set;}
        public Trends.Trend Setting { get; set; }
    }
}
