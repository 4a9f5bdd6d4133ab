/*
 * Bindable holder for a temperature monitor's values: areas, id, maximum, offset and shutdown.
 * Each setter stores the value and raises PropertyChanged only when it differs from the current
 * one, so assigning the same value again sends bindings no notification. It has no logic or
 * messaging of its own and depends on callers to set its values.
 */
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace Discover.Ui.ViewModel
{
    public class TemperatureMonitorViewModel : ObservableObject
    {
        private string areas;
        private string id;
        private decimal max;
        private int offset;
        private int shutdown;

        public string Areas
        {
            get { return areas; }
            set
            {
                // String == compares by content, so a new string with the same text counts as
                // unchanged.
                if (value != areas)
                {
                    areas = value;
                    RaisePropertyChanged("Areas");
                }
            }
        }

        public string Id
        {
            get { return id; }
            set
            {
                if (value != id)
                {
                    id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }

        public decimal Max
        {
            get { return max; }
            set
            {
                // Decimal equality ignores scale: 1.0m == 1.00m, so changing only trailing zeros
                // does not update the stored value or notify bindings.
                if (value != max)
                {
                    max = value;
                    RaisePropertyChanged("Max");
                }
            }
        }

        public int Offset
        {
            get { return offset; }
            set
            {
                if (value != offset)
                {
                    offset = value;
                    RaisePropertyChanged("Offset");
                }
            }
        }

        public int Shutdown
        {
            get { return shutdown; }
            set
            {
                if (value != shutdown)
                {
                    shutdown = value;
                    RaisePropertyChanged("Shutdown");
                }
            }
        }
}
}
