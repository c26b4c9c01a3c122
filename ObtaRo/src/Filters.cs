/*
 * Holds the current filter choice as a Mode and an untyped Setting; the constructor and Reset both
 * restore Mode.None and a null setting.
 */
namespace ObtaRo {

    public class Filters {


        public Filters() {
            CurrentMode = Mode.None;
            Setting = null;
        }
        public void Reset() {
            CurrentMode = Mode.None;
            Setting = null;
        }
        public enum Mode {
            Classification,
            Group,
            Period,
            Block,
            None
        };

        public Mode CurrentMode {
            get;
            set;
        }
        public object Setting {
            get;
            set;
        }
    }
}
