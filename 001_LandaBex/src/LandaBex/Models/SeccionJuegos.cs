/*
 * Groups manual games under a section name and keeps the EstaVacia flag live for bindings by
 * listening to the current collection's CollectionChanged. The Juegos setter moves that
 * subscription from the old collection to the new one. Additions, removals and replacements all
 * raise a change for EstaVacia.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LandaBex.Models
{
    public class SeccionJuegos : INotifyPropertyChanged
    {
        private ObservableCollection<JuegoIndividual> _juegos = new();

        /// <summary>
        /// Plain property; changing it raises no notification.
        /// </summary>
        public string Nombre { get; set; }
        public ObservableCollection<JuegoIndividual> Juegos
        {
            get => _juegos;
            set
            {
                // Assigning the same instance does nothing, which avoids subscribing the handler
                // twice.
                if (_juegos == value) return;

                // Detaching first stops a replaced collection from still raising EstaVacia changes
                // for this section.
                if (_juegos != null)
                    _juegos.CollectionChanged -= Juegos_CollectionChanged;

                // Null is swapped for an empty collection, so Juegos stays non-null and EstaVacia
                // reads true.
                _juegos = value ?? new ObservableCollection<JuegoIndividual>();

                _juegos.CollectionChanged += Juegos_CollectionChanged;

                OnPropertyChanged(nameof(Juegos));
                OnPropertyChanged(nameof(EstaVacia));
            }
        }


        public bool EstaVacia => Juegos == null || Juegos.Count == 0;

        /// <summary>
        /// The field initializer bypasses the setter, so the initial collection must be subscribed
        /// here.
        /// </summary>
        public SeccionJuegos()
        {
            _juegos.CollectionChanged += Juegos_CollectionChanged;
        }

        private void Juegos_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(EstaVacia));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
