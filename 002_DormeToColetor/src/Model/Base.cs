using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SQLite;

namespace DormeTo.Coletor.Model
{
    /// <summary>
    /// Base of the stored models: the string Identifier is the table's primary key, and Removed
    /// marks a row as deleted without deleting it.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class Base : INotifyPropertyChanged
    {
        [PrimaryKey]
        public string Identifier { get; set; }

        public bool Removed { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
