/*
 * Base of the view models: bound properties raise PropertyChanged through SetProperty, the page
 * title and busy flag live here, the app's localized texts are read by key, and InitializeAsync
 * completes at once unless a subclass overrides it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Resources;

namespace DormeTo.Coletor.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged, IInitialize
    {
        private string _pageName;
        public string PageName
        {
            get { return _pageName; }
            set { SetProperty(ref _pageName, value, nameof(PageName)); }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value, nameof(IsBusy)); }
        }

        /// <summary>
        /// The app's texts by key, for bindings such as {Binding Resources[LblDate]}.
        /// </summary>
        public TextResources Resources { get; } = new TextResources();

        /// <summary>
        /// Pages call it when they appear; view models with work to do on appearing override it.
        /// </summary>
        public virtual Task InitializeAsync()
        {
            return Task.CompletedTask;
        }

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            // Equal values return false and raise nothing, so assigning a property its current
            // value causes no rebinding.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The null-conditional call means that with no subscribers nothing happens.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public class TextResources
        {
            /// <summary>
            /// Each read looks the text up anew in the resource manager's current UI culture; an
            /// unknown key yields null.
            /// </summary>
            public string this[string key] => AppResources.ResourceManager.GetString(key);
        }
    }
}
