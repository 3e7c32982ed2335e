/*
 * Tracks one type's search progress as a percentage of a fixed step total and raises
 * PropertyChanged when that percentage changes.
 */
using System.ComponentModel;

namespace EVLAFEN.DejaVu
{
    public class MatchSearcherProgressItem : INotifyPropertyChanged
    {
        int _progress;
        int _total;
        int _currentNum;

        public MatchSearcherProgressItem(string name, int total)
        {
            _total = total;
            Name = name;
        }
        public void IncreaseCurrentNum()
        {
            // The count before this step is reported, so the first call yields 0; with a total of
            // 7, the fourth call gives 3*100/7 = 42.
            var prov = _currentNum;
            _currentNum++;
            SetCurrentNum(prov);
        }

        void SetCurrentNum(int current)
        {
            // A zero total leaves Progress unchanged instead of dividing by zero.
            if (_total == 0) return;
            Progress = current * 100 / _total;
        }

        public string Name { get; private set; }
        
        public int Progress 
        {
            get { return _progress; }
            set {

                if (_progress == value) return;
                _progress = value;
                if (PropertyChanged == null) return;
                PropertyChanged(this,new PropertyChangedEventArgs("Progress"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
