/*
 * Holds one bond record as plain settable properties: two float values, a bond string, a float
 * value with a string form of it, and the compound used.
 */
using GC_XamarinLib;
using Newtonsoft.Json;
using System.Linq.Expressions;

namespace ObtaRo
{
    // Bond type
    public class Bond
    {
        public Bond()
        {
        }
        public float element1 { get; set; }
        public float element2 { get; set; }
        public string bond { get; set; }
        public float e_x_y { get; set; }
        public string e_x_y_pres { get; set; }
        public string compound_used { get; set; }
    }
}
